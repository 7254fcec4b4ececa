using System;
using Infragistics.Documents.Graphics;

namespace IxneFen.Classes {
	/// <summary>
	/// Dictionary key for a cached style: equal when it holds the same font and brush objects.
	/// </summary>
	public struct ShortStyleHashKey {
		public Font Font;
		public Brush Brush;

		public ShortStyleHashKey(Font font, Brush brush) {
			Font = font;
			Brush = brush;
		}
	}
}
