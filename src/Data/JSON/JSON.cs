using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ValviNia.Data.JSON
{
	/// <summary>
	/// A JSON object as a dictionary. Parsing gives string, bool, long, double, JSON for objects and
	/// List&lt;object&gt; for arrays. Writing takes those, other numbers, arrays and lists; any other
	/// value (DateTime, enum, Type) is written as a string.
	/// </summary>
	public class JSON : IEnumerable
	{
		#region Fields

		public Dictionary<string, object> fields = new Dictionary<string, object>();

		#endregion

		#region Constructors

		public JSON() { }

		/// <summary>
		/// Null or empty text gives an empty object.
		/// </summary>
		public JSON(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;

			var index = 0;
			fields = ((JSON)new Parser(text).Value(ref index)).fields;
		}

		#endregion

		#region Properties

		public object this[string name]
		{
			get { return fields[name]; }
			set { fields[name] = value; }
		}

		public string Serialized
		{
			get
			{
				var builder = new StringBuilder();
				Write(builder, this);
				return builder.ToString();
			}
		}

		#endregion

		#region Methods

		public void Add(string name, object value)
		{
			fields.Add(name, value);
		}

		public int ToInt(string name)
		{
			return Convert.ToInt32(fields[name], CultureInfo.InvariantCulture);
		}

		public bool ToBoolean(string name)
		{
			return Convert.ToBoolean(fields[name]);
		}

		public T[] ToArray<T>(string name)
		{
			return ((IEnumerable)fields[name]).Cast<T>().ToArray();
		}

		public IEnumerator GetEnumerator()
		{
			return fields.GetEnumerator();
		}

		private static void Write(StringBuilder builder, object value)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is JSON)
			{
				builder.Append('{');
				var first = true;
				foreach (var pair in ((JSON)value).fields)
				{
					if (!first)
						builder.Append(',');
					first = false;
					Write(builder, pair.Key);
					builder.Append(':');
					Write(builder, pair.Value);
				}
				builder.Append('}');
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is float || value is double)
			{
				builder.Append(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value.GetType().IsPrimitive || value is decimal)
			{
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is DateTime)
			{
				// No offset is written, so DateTime.Parse gives back the same ticks in any time zone.
				Write(builder, ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture));
			}
			else if (value is IEnumerable && !(value is string))
			{
				builder.Append('[');
				var first = true;
				foreach (var item in (IEnumerable)value)
				{
					if (!first)
						builder.Append(',');
					first = false;
					Write(builder, item);
				}
				builder.Append(']');
			}
			else
			{
				builder.Append('"');
				foreach (var c in value.ToString())
				{
					switch (c)
					{
						case '"': builder.Append("\\\""); break;
						case '\\': builder.Append("\\\\"); break;
						case '\n': builder.Append("\\n"); break;
						case '\r': builder.Append("\\r"); break;
						case '\t': builder.Append("\\t"); break;
						default:
							if (c < ' ')
								builder.Append("\\u").Append(((int)c).ToString("x4"));
							else
								builder.Append(c);
							break;
					}
				}
				builder.Append('"');
			}
		}

		#endregion

		private class Parser
		{
			private readonly string _text;

			public Parser(string text)
			{
				_text = text;
			}

			public object Value(ref int i)
			{
				SkipSpace(ref i);
				switch (_text[i])
				{
					case '{':
						var json = new JSON();
						i++;
						SkipSpace(ref i);
						while (_text[i] != '}')
						{
							var name = (string)Value(ref i);
							SkipSpace(ref i);
							i++; // ':'
							json.fields[name] = Value(ref i);
							SkipSpace(ref i);
							if (_text[i] == ',')
							{
								i++;
								SkipSpace(ref i);
							}
						}
						i++;
						return json;
					case '[':
						var list = new List<object>();
						i++;
						SkipSpace(ref i);
						while (_text[i] != ']')
						{
							list.Add(Value(ref i));
							SkipSpace(ref i);
							if (_text[i] == ',')
								i++;
						}
						i++;
						return list;
					case '"':
						return String(ref i);
					case 't':
						i += 4;
						return true;
					case 'f':
						i += 5;
						return false;
					case 'n':
						i += 4;
						return null;
					default:
						return Number(ref i);
				}
			}

			private string String(ref int i)
			{
				var builder = new StringBuilder();
				i++;
				while (_text[i] != '"')
				{
					var c = _text[i++];
					if (c != '\\')
					{
						builder.Append(c);
						continue;
					}
					c = _text[i++];
					switch (c)
					{
						case 'n': builder.Append('\n'); break;
						case 'r': builder.Append('\r'); break;
						case 't': builder.Append('\t'); break;
						case 'b': builder.Append('\b'); break;
						case 'f': builder.Append('\f'); break;
						case 'u':
							builder.Append((char)int.Parse(_text.Substring(i, 4), NumberStyles.HexNumber));
							i += 4;
							break;
						default: builder.Append(c); break;
					}
				}
				i++;
				return builder.ToString();
			}

			private object Number(ref int i)
			{
				var start = i;
				while (i < _text.Length && "+-0123456789.eE".IndexOf(_text[i]) >= 0)
					i++;
				var number = _text.Substring(start, i - start);
				long integer;
				if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
					return integer;
				return double.Parse(number, CultureInfo.InvariantCulture);
			}

			private void SkipSpace(ref int i)
			{
				while (char.IsWhiteSpace(_text[i]))
					i++;
			}
		}
	}
}
