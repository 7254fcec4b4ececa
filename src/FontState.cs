using System;
using Infragistics.Documents.Graphics;

namespace IxneFen.Classes {
	/// <summary>
	/// The family, size index and color that a font tag replaces, kept so its end tag can restore them.
	/// </summary>
	public struct FontState {
		public string Name;
		public float Size;
		public Color Color;

		public FontState(string name, float size, Color color) {
			Name = name;
			Size = size;
			Color = color;
		}
	}
}
