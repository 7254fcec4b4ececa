// Stand-in for the commercial Infragistics.Documents engine (not on any registry here): the types
// HTMLtoIGDocHelper builds a document from, with only the members it calls, and a plain Container
// that keeps what was added to it. Nothing is laid out or drawn.
using System.Collections.Generic;
using Infragistics.Documents.Graphics;
using Infragistics.Documents.Report.List;
using Infragistics.Documents.Report.Text;

namespace Infragistics.Documents
{
	public struct Size
	{
		public float Width;
		public float Height;

		public Size(float width, float height)
		{
			Width = width;
			Height = height;
		}
	}

	public class Margins
	{
		public float All;
	}
}

namespace Infragistics.Documents.Utils
{
	public static class Converter
	{
		public static float PixelsToPoints(float pixels)
		{
			return pixels * 72f / 96f;
		}
	}
}

namespace Infragistics.Documents.Graphics
{
	[System.Flags]
	public enum FontStyle
	{
		None = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4
	}

	public struct Color
	{
		public byte R;
		public byte G;
		public byte B;

		public Color(byte r, byte g, byte b)
		{
			R = r;
			G = g;
			B = b;
		}
	}

	public static class Colors
	{
		public static readonly Color Black = new Color(0, 0, 0);
	}

	public abstract class Brush
	{
	}

	public class SolidColorBrush : Brush
	{
		public Color Color;

		public SolidColorBrush(Color color)
		{
			Color = color;
		}
	}

	public static class Brushes
	{
		public static readonly Brush Red = new SolidColorBrush(new Color(255, 0, 0));
	}

	public class Font
	{
		public string Name;
		public float Size;
		public FontStyle Style;

		public Font(string name, float size, FontStyle style)
		{
			Name = name;
			Size = size;
			Style = style;
		}
	}

	public static class Fonts
	{
		public static readonly Font Arial = new Font("Arial", 12, FontStyle.None);
	}

	public enum ImageCompressors
	{
		None,
		JPEG
	}

	public class ImagePreferences
	{
		public ImageCompressors Compressor;
	}

	public class Image
	{
		public string Source;
		public int Width;
		public int Height;
		public ImagePreferences Preferences = new ImagePreferences();

		/// <summary>
		/// Reads the picture file to learn its size; a missing or unreadable file throws.
		/// </summary>
		public Image(string source)
		{
			using (System.Drawing.Image picture = System.Drawing.Image.FromFile(source)) {
				Width = picture.Width;
				Height = picture.Height;
			}
			Source = source;
		}
	}
}

namespace Infragistics.Documents.Report
{
	public class Style
	{
		public Font Font;
		public Brush Brush;

		public Style(Font font, Brush brush)
		{
			Font = font;
			Brush = brush;
		}
	}

	public class Hyperlink
	{
		public string Url;

		public Hyperlink(string url)
		{
			Url = url;
		}
	}

	public enum ImageAlignment
	{
		Top,
		Middle,
		Bottom,
		Left,
		Right
	}

	public interface IContainer
	{
		IText AddText();
		IList AddList();
	}

	/// <summary>
	/// Keeps every text and list added to it, in order.
	/// </summary>
	public class Container : IContainer
	{
		public List<object> Items = new List<object>();

		public IText AddText()
		{
			Text.Text text = new Text.Text();
			Items.Add(text);
			return text;
		}

		public IList AddList()
		{
			List.List list = new List.List();
			Items.Add(list);
			return list;
		}
	}
}

namespace Infragistics.Documents.Report.Text
{
	public interface IText
	{
		Margins Margins { get; }
		float Interval { get; set; }
		void AddContent(string text, Style style, Hyperlink link);
		void AddContent(char text, Style style, Hyperlink link);
		void AddContent(Image image, Size size, ImageAlignment alignment, Hyperlink link);
	}

	/// <summary>
	/// One piece of a text: a string or an image, with how it was added.
	/// </summary>
	public class Run
	{
		public object Content;
		public Style Style;
		public Hyperlink Link;
		public Size Size;
		public ImageAlignment Alignment;
	}

	public class Text : IText
	{
		public List<Run> Runs = new List<Run>();
		private Margins _margins = new Margins();

		public Margins Margins { get { return _margins; } }
		public float Interval { get; set; }

		public void AddContent(string text, Style style, Hyperlink link)
		{
			Runs.Add(new Run { Content = text, Style = style, Link = link });
		}

		public void AddContent(char text, Style style, Hyperlink link)
		{
			AddContent(text.ToString(), style, link);
		}

		public void AddContent(Image image, Size size, ImageAlignment alignment, Hyperlink link)
		{
			Runs.Add(new Run { Content = image, Size = size, Alignment = alignment, Link = link });
		}

		/// <summary>
		/// The text of the string runs, joined.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (Run run in Runs)
				if (run.Content is string)
					sb.Append(run.Content);
			return sb.ToString();
		}
	}

	public class TextPattern
	{
		public Margins Margins = new Margins();
		public float Interval;

		public void Apply(IText text)
		{
			text.Margins.All = Margins.All;
			text.Interval = Interval;
		}
	}
}

namespace Infragistics.Documents.Report.List
{
	public enum BulletType
	{
		Standart,
		Number
	}

	public class Bullets
	{
		public Style Style;
		public BulletType Type;
		public string Template;
	}

	public interface IListItem
	{
		IText AddText();
	}

	public interface IList
	{
		Margins Margins { get; }
		Bullets Bullets { get; }
		IListItem AddItem();
	}

	public class ListItem : IListItem
	{
		public List<IText> Texts = new List<IText>();

		public IText AddText()
		{
			Text.Text text = new Text.Text();
			Texts.Add(text);
			return text;
		}
	}

	public class List : IList
	{
		public List<ListItem> Items = new List<ListItem>();
		private Margins _margins = new Margins();
		private Bullets _bullets = new Bullets();

		public Margins Margins { get { return _margins; } }
		public Bullets Bullets { get { return _bullets; } }

		public IListItem AddItem()
		{
			ListItem item = new ListItem();
			Items.Add(item);
			return item;
		}
	}

	public class ListPattern
	{
		public Margins Margins = new Margins();
		public Bullets Bullets = new Bullets();

		public void Apply(IList list)
		{
			list.Margins.All = Margins.All;
			list.Bullets.Style = Bullets.Style;
		}
	}
}

namespace Infragistics.Documents.Report.Table
{
	// HTMLtoIGDocHelper imports this namespace but builds no table.
	public interface ITable
	{
	}
}
