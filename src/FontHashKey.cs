using System;
using Infragistics.Documents.Graphics;

namespace IxneFen.Classes {
	/// <summary>
	/// Dictionary key for a cached font: equal when family, point size and style are equal.
	/// </summary>
	public struct FontHashKey {
		public string Name;
		public float Size;
		public FontStyle Style;

		public FontHashKey(string name, float size, FontStyle style) {
			Name = name;
			Size = size;
			Style = style;
		}
	}
}
