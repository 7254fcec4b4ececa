/*
 * Reads HTML from a file stream and builds report content inside an Infragistics container: text
 * blocks, bulleted and numbered lists, images and hyperlinks. Load walks the elements returned by
 * a Reader and keeps the current font family, size, style, color, link, text block and list as
 * local state. The static table turns recognized tag names into numeric codes for its switch
 * statements. Two stacks restore font settings and styles when font, paragraph and div tags close.
 * GetFont, GetBrush and GetStyle cache their objects per instance, so repeated formatting reuses
 * the same Font, Brush and Style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Documents.HTML;
using Infragistics.Documents.Report;
using Infragistics.Documents.Report.List;
using Infragistics.Documents.Report.Text;
using Infragistics.Documents.Report.Table;
using Infragistics.Documents.Graphics;
using Infragistics.Documents;
using Infragistics.Documents.Utils;


namespace IxneFen.Classes {
	/// <summary>
	/// Helps converting Html to Ig DOc object.
	/// </summary>
	public class HTMLtoIGDocHelper {

		#region Private Variables

		/// <summary>
		/// Maps lower-cased tag names to the codes used by the switch statements in Load; any tag
		/// not listed here is skipped.
		/// </summary>
		private static Dictionary<string, short> _symbols;
		private Dictionary<Color, Brush> _brushHash;
		private Dictionary<FontHashKey, Font> _fontHash;
		private Dictionary<ShortStyleHashKey, Style> _styleHash;
		/// <summary>
		/// Point sizes indexed by HTML font size; GetFont clamps the index to 0..7, so index 3
		/// gives 12 points.
		/// </summary>
		private static int[] _fontSizes = new int[8] { 6, 8, 10, 12, 14, 18, 24, 36 };
		/// <summary>
		/// Default HTML-style size index; relative sizes such as "+2" are counted from it.
		/// </summary>
		private int _baseFontSize;

		#endregion Private Variables

		#region Static Constructor

		static HTMLtoIGDocHelper() {
			_symbols = new Dictionary<string, short>(100);
			_symbols.Add("b", 1);
			_symbols.Add("i", 2);
			_symbols.Add("u", 3);
			_symbols.Add("font", 4);
			_symbols.Add("a", 5);
			_symbols.Add("br", 6);
			_symbols.Add("p", 7);
			_symbols.Add("div", 8);
			_symbols.Add("img", 9);
			_symbols.Add("ul", 10);
			_symbols.Add("ol", 11);
			_symbols.Add("li", 12);
		} 

		#endregion Static Constructor

		#region Public Method

		/// <summary>
		/// Converting Html to Plain Text
		/// </summary>
		public static string ConvertHTMLToPlainText( string StringToConvert ) {
			// Only these three exact sequences are replaced; other tags and entities stay in the
			// text, "<br>" without the slash is left as is, and a null argument throws.
			StringToConvert = StringToConvert.Replace( "&nbsp;", " " );
			StringToConvert = StringToConvert.Replace( "&edsp;", " " );
			StringToConvert = StringToConvert.Replace( "<br/>", System.Environment.NewLine );
			return StringToConvert;
		}

		#endregion Public Method

		#region Constructor

		///<summary>
		///Constructor
		///</summary>
		public HTMLtoIGDocHelper() {
			// The caches start empty for each instance, so objects are shared only within one
			// helper.
			_brushHash = new Dictionary<Color, Brush>(25);
			_fontHash = new Dictionary<FontHashKey, Font>(25);
			_styleHash = new Dictionary<ShortStyleHashKey, Style>(25);
			_baseFontSize = 3;
		} 

		#endregion Constructor

		#region Load Method

		///<summary>
		///Loads Html from the stream into the container
		///</summary>
		public void Load(IContainer container, System.IO.FileStream stream) {
			string currentFamily = "Arial";
			// Holds a size index, not points; GetFont turns it into a point size.
			float currentSize = _baseFontSize;
			FontStyle currentStyle = FontStyle.None;
			Color currentColor = Colors.Black;
			Style currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), GetBrush(currentColor));
			Hyperlink currentLink = null;
			IText currentText = null;
			IList currentList = null;
			// Applied to every text block and list that Load creates, giving them the same margins
			// and spacing.
			TextPattern textPatt = new TextPattern();
			textPatt.Margins.All = 5.0f;
			textPatt.Interval = 2.0f;
			ListPattern listPatt = new ListPattern();
			listPatt.Margins.All = 5.0f;
			listPatt.Bullets.Style = new Style(Fonts.Arial, Brushes.Red);
			
			// fontStack saves family, size and color at each font tag for the matching close tag;
			// formatStack saves the style at p and div.
			Stack<FontState> fontStack = new Stack<FontState>();
			Stack<FontStyle> formatStack = new Stack<FontStyle>();
			System.IO.StreamReader sr = new System.IO.StreamReader(stream);
			Reader reader = new Reader(sr);
			// True after whitespace or a block boundary; it collapses runs of whitespace into one
			// space and drops whitespace at the start of a block.
			bool spaced = true;
			while ( true ) {
				Element elem = reader.Next();
				if ( elem == null ) {
					sr.Close();
					break;
				}
				switch ( elem.Type ) {
					case ElementType.StartTag:
						StartTag startTag = (StartTag) elem;
						string name = startTag.Name.ToLower();
						// Inside the switch, continue moves on to the next element of the while
						// loop.
						if ( !_symbols.ContainsKey(name) )
							continue;
						int symbol = _symbols[name];
						switch ( symbol ) {
							case 1:
								currentStyle |= FontStyle.Bold;
								// Keeps the current brush so the text color does not change when
								// only the style flags change.
								currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), currentRunStyle.Brush);
								break;
							case 2:
								currentStyle |= FontStyle.Italic;
								currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), currentRunStyle.Brush);
								break;
							case 3:
								currentStyle |= FontStyle.Underline;
								currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), currentRunStyle.Brush);
								break;
							case 4:
								fontStack.Push(new FontState(currentFamily, currentSize, currentColor));
								currentFamily = startTag.GetAttribute("face", currentFamily);
								// A name attribute overrides face when both are present.
								currentFamily = startTag.GetAttribute("name", currentFamily);
								if ( currentFamily == "" || currentFamily == "Symbol" || currentFamily == "System" )
									currentFamily = "Arial";
								try {
									string size = startTag.GetAttribute("size", string.Empty);
									if (!string.IsNullOrEmpty(size)) {
										// With base 3, "+2" gives 5, which GetFont maps to 18 pt;
										// "-4" gives -1, clamped to 6 pt; an absolute "9" is
										// clamped to 36 pt.
										if (size[0] == '+') {
											if (size.Length > 1) {
												size = size.Substring(1, size.Length - 1);
												currentSize = _baseFontSize + Convert.ToInt32(size);
											}
										}
										else if (size[0] == '-') {
											if (size.Length > 1) {
												size = size.Substring(1, size.Length - 1);
												currentSize = _baseFontSize - Convert.ToInt32(size);
											}
										}
										else {
											currentSize = Convert.ToInt32(size);
										}
									}
								} catch {}
								currentColor = startTag.GetAttribute("color", currentColor);
								currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), GetBrush(currentColor));
								break;
							case 5:
								// The link applies to all following content until the closing a
								// tag or a paragraph or div boundary.
								currentLink = new Hyperlink(startTag.GetAttribute("href", string.Empty));
								break;
							case 6:
								// Text blocks are created only when something is written into
								// them, so empty paragraphs add nothing to the container.
								if ( currentText == null ) {
									currentText = container.AddText();
									textPatt.Apply(currentText);
								}
								currentText.AddContent("\n", currentRunStyle, currentLink);
								spaced = true;
								break;
							case 7:
							case 8:
								formatStack.Push(currentStyle);
								currentLink = null;
								// Dropping the current block makes the next content start a new
								// text block in the container.
								currentText = null;
								spaced = true;
								break;
							case 9:
								{
									try {
										// Any failure while loading or sizing the image is
										// swallowed and the image is skipped; width and height are
										// read as pixels and converted to points.
										Image image = new Image(startTag.GetAttribute("src",  string.Empty));
										float width = Converter.PixelsToPoints( startTag.GetAttribute("width", image.Width) );
										float height = Converter.PixelsToPoints( startTag.GetAttribute("height", image.Height) );
										ImageAlignment alignment = ImageAlignment.Bottom;
										// The comparisons are case-sensitive; an unrecognized
										// value leaves the alignment at Bottom.
										string attrAlignment = startTag.GetAttribute("align", "bottom").ToString();
										if ( attrAlignment == "top" )
											alignment = ImageAlignment.Top;
										if ( attrAlignment == "middle" )
											alignment = ImageAlignment.Middle;
										if ( attrAlignment == "bottom" )
											alignment = ImageAlignment.Bottom;
										if ( attrAlignment == "left" )
											alignment = ImageAlignment.Left;
										if ( attrAlignment == "right" )
											alignment = ImageAlignment.Right;
										image.Preferences.Compressor = ImageCompressors.JPEG;
										if ( currentText == null ) {
											currentText = container.AddText();
											textPatt.Apply(currentText);
										}
										currentText.AddContent(image, new Size(width, height), alignment, currentLink);
										// Cleared so whitespace after the image still produces a
										// space.
										spaced = false;
									} catch {}
								}
								break;
							case 10:
								// Each list is added straight to the container, so a list inside
								// another list is not nested, and it ends the current text block.
								currentList = container.AddList();
								listPatt.Apply(currentList);
								currentList.Bullets.Type = BulletType.Standart;
								currentText = null;
								spaced = true;
								break;
							case 11:
								currentList = container.AddList();
								listPatt.Apply(currentList);
								currentList.Bullets.Type = BulletType.Number;
								currentList.Bullets.Template = "{0}.";
								currentText = null;
								spaced = true;
								break;
							case 12:
								// List items outside a list are ignored.
								if ( currentList == null )
									continue;
								// Each item gets its own text block, so the content that follows
								// goes into that item.
								currentText = currentList.AddItem().AddText();
								textPatt.Apply(currentText);
								spaced = true;
								break;
						}
						break;
					case ElementType.EndTag:
						string name2 = ((EndTag) elem).Name.ToLower();
						if ( _symbols.ContainsKey(name2) ) {
							int symbol2 = _symbols[name2];
							switch ( symbol2 ) {
								case 1:
									// Clears the flag without counting, so in nested b tags the
									// first close already turns bold off.
									currentStyle &= ~FontStyle.Bold;
									currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), currentRunStyle.Brush);
									break;
								case 2:
									currentStyle &= ~FontStyle.Italic;
									currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), currentRunStyle.Brush);
									break;
								case 3:
									currentStyle &= ~FontStyle.Underline;
									currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), currentRunStyle.Brush);
									break;
								case 4:
									// A close tag with no matching open font tag is ignored.
									if ( fontStack.Count > 0 ) {
										FontState f = fontStack.Pop();
										currentFamily = f.Name;
										currentSize = f.Size;
										currentColor = f.Color;
										currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), GetBrush(currentColor));
									}
									break;
								case 5:
									currentLink = null;
									break;
								case 6:
									break;
								case 7:
								case 8:
									// Restores the style saved at the opening tag; an unmatched
									// close resets it to None, while family, size and color stay.
									if ( formatStack.Count > 0 )
										currentStyle = formatStack.Pop();
									else
										currentStyle = FontStyle.None;
									currentRunStyle = GetStyle(GetFont(currentFamily, currentSize, currentStyle), currentRunStyle.Brush);
									currentLink = null;
									currentText = null;
									spaced = true;
									break;
								case 9:
									break;
								case 10:
								case 11:
									// Content after the list goes into a new text block in the
									// container, not into the last item.
									currentList = null;
									currentText = null;
									spaced = true;
									break;
							}
						}
						break;
					case ElementType.Comment:
						continue;
					case ElementType.Content:
						string content = ((Content) elem).Text;
						if ( content == null || content == "" )
							continue;
						if ( currentText == null ) {
							currentText = container.AddText();
							textPatt.Apply(currentText);
						}
						currentText.AddContent(content, currentRunStyle, currentLink);
						spaced = false;
						break;
					case ElementType.Space:
						// Only the first whitespace after visible content is written, as a single
						// space.
						if ( !spaced ) {
							if ( currentText == null ) {
								currentText = container.AddText();
								textPatt.Apply(currentText);
							}
							currentText.AddContent(' ', currentRunStyle, currentLink);
							spaced = true;
						}
						break;
				}
			}
		} 

		#endregion Load Method

		#region Helper Class

		//usage GetStyle(GetFont(family,  size, style), GetBrush(color));
		private Style GetStyle(Font font, Brush brush) {
			// A Style already stored for an equal key is reused; otherwise a new one is created
			// and cached.
			ShortStyleHashKey s = new ShortStyleHashKey(font, brush);
			if ( _styleHash.ContainsKey(s) )
				return _styleHash[s];
			Style runStyle = new Style(font, brush);
			_styleHash.Add(s, runStyle);
			return runStyle;
		}

		//usage GetBrush(color)
		private Brush GetBrush(Color color) {
			if ( _brushHash.ContainsKey( color ) )
				return _brushHash[color];
			SolidColorBrush b = new SolidColorBrush( color );
			_brushHash.Add( color, b );
			return b;
		}

		//usage GetFont(family,  size, style)
		private Font GetFont(string name, float size, FontStyle style) {
			// The size is an index; a fractional value is truncated by the cast, so 2.9 becomes
			// index 2 and 10 points.
			if (size < 0) {
				size = 0;
			}
			if (size > 7) {
				size = 7;
			}
			size = _fontSizes[(int) size];
			// The key uses the point size after the lookup, not the index.
			FontHashKey hash = new FontHashKey(name, size, style);
			if ( _fontHash.ContainsKey(hash) )
				return _fontHash[hash];
			Font font = new Font(name, size, style);
			_fontHash.Add(hash, font);
			return font;
		}

		#endregion Helper Class
	}
}
