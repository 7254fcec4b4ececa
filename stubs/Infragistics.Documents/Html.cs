// Stand-in for the commercial Infragistics.Documents engine (not on any registry here): the HTML
// tokenizer that HTMLtoIGDocHelper reads, with only the members it calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Infragistics.Documents.Graphics;

namespace Infragistics.Documents.HTML
{
	public enum ElementType
	{
		StartTag,
		EndTag,
		Comment,
		Content,
		Space
	}

	public class Element
	{
		public ElementType Type;

		public Element(ElementType type)
		{
			Type = type;
		}
	}

	public class StartTag : Element
	{
		public string Name;
		private Dictionary<string, string> _attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public StartTag(string name) : base(ElementType.StartTag)
		{
			Name = name;
		}

		internal void SetAttribute(string name, string value)
		{
			_attributes[name] = value;
		}

		public string GetAttribute(string name, string defaultValue)
		{
			string value;
			return _attributes.TryGetValue(name, out value) ? value : defaultValue;
		}

		public int GetAttribute(string name, int defaultValue)
		{
			int value;
			return int.TryParse(GetAttribute(name, string.Empty), out value) ? value : defaultValue;
		}

		public Color GetAttribute(string name, Color defaultValue)
		{
			string value = GetAttribute(name, string.Empty);
			if (value == string.Empty)
				return defaultValue;
			try {
				System.Drawing.Color c = System.Drawing.ColorTranslator.FromHtml(value);
				return new Color(c.R, c.G, c.B);
			} catch {
				return defaultValue;
			}
		}
	}

	public class EndTag : Element
	{
		public string Name;

		public EndTag(string name) : base(ElementType.EndTag)
		{
			Name = name;
		}
	}

	public class Content : Element
	{
		public string Text;

		public Content(ElementType type, string text) : base(type)
		{
			Text = text;
		}
	}

	/// <summary>
	/// Splits HTML into start tags, end tags, comments, words and runs of white space; entities in
	/// words and attribute values are decoded.
	/// </summary>
	public class Reader
	{
		private string _html;
		private int _pos;

		public Reader(TextReader reader)
		{
			_html = reader.ReadToEnd();
		}

		public Element Next()
		{
			if (_pos >= _html.Length)
				return null;
			char c = _html[_pos];
			if (c == '<') {
				if (string.CompareOrdinal(_html, _pos, "<!--", 0, 4) == 0)
					return ReadComment("-->");
				if (_pos + 1 < _html.Length && (_html[_pos + 1] == '!' || _html[_pos + 1] == '?'))
					return ReadComment(">");
				if (_pos + 1 < _html.Length && (_html[_pos + 1] == '/' || char.IsLetter(_html[_pos + 1])))
					return ReadTag();
			}
			int start = _pos;
			bool space = char.IsWhiteSpace(c);
			_pos++;
			while (_pos < _html.Length && char.IsWhiteSpace(_html[_pos]) == space && !(!space && _html[_pos] == '<'))
				_pos++;
			string text = _html.Substring(start, _pos - start);
			return space ? new Content(ElementType.Space, text) : new Content(ElementType.Content, WebUtility.HtmlDecode(text));
		}

		private Element ReadComment(string terminator)
		{
			int end = _html.IndexOf(terminator, _pos + 2, StringComparison.Ordinal);
			end = end < 0 ? _html.Length : end + terminator.Length;
			string text = _html.Substring(_pos, end - _pos);
			_pos = end;
			return new Content(ElementType.Comment, text);
		}

		private Element ReadTag()
		{
			_pos++;
			bool isEnd = _html[_pos] == '/';
			if (isEnd)
				_pos++;
			string name = ReadName();
			StartTag tag = new StartTag(name);
			while (_pos < _html.Length && _html[_pos] != '>') {
				if (char.IsWhiteSpace(_html[_pos]) || _html[_pos] == '/') {
					_pos++;
					continue;
				}
				string attrName = ReadName();
				if (attrName == string.Empty) {
					_pos++;
					continue;
				}
				string value = string.Empty;
				SkipSpace();
				if (_pos < _html.Length && _html[_pos] == '=') {
					_pos++;
					SkipSpace();
					value = ReadValue();
				}
				tag.SetAttribute(attrName, WebUtility.HtmlDecode(value));
			}
			_pos++;
			if (isEnd)
				return new EndTag(name);
			return tag;
		}

		private string ReadName()
		{
			int start = _pos;
			while (_pos < _html.Length && !char.IsWhiteSpace(_html[_pos]) && "/>=".IndexOf(_html[_pos]) < 0)
				_pos++;
			return _html.Substring(start, _pos - start);
		}

		private string ReadValue()
		{
			if (_pos < _html.Length && (_html[_pos] == '"' || _html[_pos] == '\'')) {
				char quote = _html[_pos];
				int end = _html.IndexOf(quote, _pos + 1);
				if (end < 0)
					end = _html.Length;
				string quoted = _html.Substring(_pos + 1, end - _pos - 1);
				_pos = Math.Min(end + 1, _html.Length);
				return quoted;
			}
			int start = _pos;
			while (_pos < _html.Length && !char.IsWhiteSpace(_html[_pos]) && _html[_pos] != '>')
				_pos++;
			return _html.Substring(start, _pos - start);
		}

		private void SkipSpace()
		{
			while (_pos < _html.Length && char.IsWhiteSpace(_html[_pos]))
				_pos++;
		}
	}
}
