// Stand-in for Xbim's STEP (ISO 10303-21) text format (not served): the writer puts each entity
// with its attributes in the order its class declares them; the reader makes them back from the
// schema's metadata.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xbim.Common.Exceptions;
using Xbim.Common.Metadata;

namespace Xbim.Common.Step21
{
	public static class StepWriter
	{
		public static void Write(IModel model, TextWriter w)
		{
			var h = model.Header;
			w.WriteLine("ISO-10303-21;");
			w.WriteLine("HEADER;");
			w.WriteLine("FILE_DESCRIPTION(({0}),{1});", Strs(h.FileDescription.Description), Str(h.FileDescription.ImplementationLevel));
			var n = h.FileName;
			w.WriteLine("FILE_NAME({0},{1},({2}),({3}),{4},{5},{6});", Str(n.Name), Str(n.TimeStamp), Strs(n.AuthorName),
				Strs(n.Organization), Str(n.PreprocessorVersion), Str(n.OriginatingSystem), Str(n.AuthorizationName));
			w.WriteLine("FILE_SCHEMA(({0}));", string.Join(",", h.FileSchema.Schemas.Select(Str)));
			w.WriteLine("ENDSEC;");
			w.WriteLine("DATA;");
			foreach (var e in model.Instances.OrderBy(e => e.EntityLabel))
			{
				var type = e.ExpressType;
				var count = type.Properties.Count == 0 ? 0 : type.Properties.Keys.Max();
				var values = new List<string>();
				for (var i = 1; i <= count; i++)
				{
					if (type.DerivedOrders.Contains(i)) values.Add("*");
					else if (type.Properties.TryGetValue(i, out var p))
					{
						var value = Value(p.PropertyInfo.GetValue(e), p.PropertyInfo.PropertyType);
						// an optional list with no items is not given
						values.Add(p.EntityAttribute.IsOptional && value == "()" ? "$" : value);
					}
					else values.Add("$");
				}
				w.WriteLine("#{0}={1}({2});", e.EntityLabel, type.ExpressNameUpper, string.Join(",", values));
			}
			w.WriteLine("ENDSEC;");
			w.WriteLine("END-ISO-10303-21;");
		}

		/// <summary>A value as STEP text; a defined type in a place of another type is written with its type name.</summary>
		static string Value(object v, Type declared)
		{
			if (v == null) return "$";
			if (v is IPersistEntity e) return "#" + e.EntityLabel;
			var t = v.GetType();
			var plain = Nullable.GetUnderlyingType(declared) ?? declared;
			if (v is IExpressValueType ev)
			{
				var inner = ev is IExpressComplexType ct ? "(" + string.Join(",", ct.Properties.Select(x => Value(x, x.GetType()))) + ")" : Value(ev.Value, ev.UnderlyingSystemType);
				return plain == t ? inner : ExpressName(t) + "(" + inner + ")";
			}
			if (t.IsEnum) return "." + v + ".";
			if (v is bool b) return b ? ".T." : ".F.";
			if (v is string s) return Str(s);
			if (v is double d) return Real(d);
			if (v is long || v is int) return Convert.ToString(v, CultureInfo.InvariantCulture);
			if (v is IEnumerable list)
			{
				var item = declared.IsGenericType ? declared.GetGenericArguments()[0] : typeof(object);
				return "(" + string.Join(",", list.Cast<object>().Select(x => Value(x, item))) + ")";
			}
			throw new XbimException("Value of type " + t.Name + " can not be written");
		}

		/// <summary>A list of the header: it holds at least one string, an empty one where none is given.</summary>
		static string Strs(IList<string> list) => list.Count == 0 ? Str("") : string.Join(",", list.Select(Str));

		static string ExpressName(Type t) => (t.GetCustomAttributes(typeof(ExpressTypeAttribute), false).FirstOrDefault() as ExpressTypeAttribute)?.Name.ToUpperInvariant() ?? t.Name.ToUpperInvariant();

		static string Real(double d)
		{
			var s = d.ToString("R", CultureInfo.InvariantCulture);
			if (s.Contains("E")) { var i = s.IndexOf('E'); if (!s.Substring(0, i).Contains(".")) s = s.Insert(i, "."); }
			else if (!s.Contains(".") && !s.Contains("N") && !s.Contains("I")) s += ".";
			return s;
		}

		internal static string Str(string s)
		{
			if (s == null) return "$";
			var b = new StringBuilder("'");
			foreach (var c in s)
			{
				if (c == '\'') b.Append("''");
				else if (c == '\\') b.Append("\\\\");
				else if (c < 32 || c > 126) b.AppendFormat("\\X2\\{0:X4}\\X0\\", (int)c);
				else b.Append(c);
			}
			return b.Append('\'').ToString();
		}
	}

	public class StepReadResult
	{
		public StepFileHeader Header;
		public Dictionary<int, IPersistEntity> Entities = new Dictionary<int, IPersistEntity>();
	}

	/// <summary>Reads STEP text: the header, then each entity of the data section by its schema name.</summary>
	public static class StepReader
	{
		class Typed { public string Name; public List<object> Args; }
		class Ref { public int Label; }
		class Enum { public string Name; }
		static readonly object Derived = new object();

		public static StepReadResult Read(TextReader reader, ExpressMetaData schema, Func<string, bool> acceptsSchema)
		{
			var text = reader.ReadToEnd();
			if (!text.TrimStart().StartsWith("ISO-10303-21", StringComparison.OrdinalIgnoreCase))
				throw new XbimException("The file is not STEP text (ISO-10303-21)");
			var result = new StepReadResult();
			var p = new Parser(text);
			var records = new List<Tuple<int, Typed>>();
			string section = null;
			while (!p.End)
			{
				if (p.Peek == '#')
				{
					var label = p.Label();
					p.Expect('=');
					var typed = (Typed)p.Value();
					p.Expect(';');
					records.Add(Tuple.Create(label, typed));
					continue;
				}
				var word = p.Keyword();
				if (word == "HEADER" || word == "DATA" || word == "ENDSEC" || word == "ISO-10303-21" || word == "END-ISO-10303-21") { section = word; p.Expect(';'); continue; }
				var args = p.List();
				p.Expect(';');
				if (section == "HEADER" && word == "FILE_SCHEMA")
				{
					var schemas = ((List<object>)args[0]).Cast<string>().ToList();
					if (!schemas.Any() || !acceptsSchema(schemas[0])) throw new XbimException("Schema " + string.Join(",", schemas) + " is not supported");
					result.Header = new StepFileHeader(schemas[0]);
				}
			}
			if (result.Header == null || result.Header.Schemas.Count == 0 || result.Header.Schemas[0] == "")
				throw new XbimException("The file names no schema");
			foreach (var r in records)
			{
				var type = schema.ExpressType(r.Item2.Name);
				if (type == null) continue; // entities of other parts of the schema are not kept
				result.Entities[r.Item1] = (IPersistEntity)Activator.CreateInstance(type.Type);
			}
			foreach (var r in records)
			{
				if (!result.Entities.TryGetValue(r.Item1, out var entity)) continue;
				var type = entity.ExpressType;
				for (var i = 0; i < r.Item2.Args.Count; i++)
				{
					if (!type.Properties.TryGetValue(i + 1, out var prop) || r.Item2.Args[i] == null || r.Item2.Args[i] == Derived) continue;
					var pi = prop.PropertyInfo;
					if (typeof(IList).IsAssignableFrom(pi.PropertyType) || pi.PropertyType.IsGenericType && pi.PropertyType.GetGenericTypeDefinition().Name.StartsWith("IItemSet"))
					{
						var list = (IList)pi.GetValue(entity);
						var item = pi.PropertyType.GetGenericArguments()[0];
						foreach (var x in (List<object>)r.Item2.Args[i]) list.Add(Convert(x, item, schema, result));
					}
					else if (pi.CanWrite) pi.SetValue(entity, Convert(r.Item2.Args[i], pi.PropertyType, schema, result));
				}
			}
			return result;
		}

		static object Convert(object v, Type target, ExpressMetaData schema, StepReadResult read)
		{
			if (v == null || v == Derived) return null;
			var plain = Nullable.GetUnderlyingType(target) ?? target;
			switch (v)
			{
				case Ref r: return read.Entities.TryGetValue(r.Label, out var e) ? e : null;
				case Typed t:
					var vt = schema.ValueType(t.Name) ?? throw new XbimException("Unknown type " + t.Name);
					return Convert(t.Args.Count == 1 ? t.Args[0] : t.Args, vt, schema, read);
				case Enum en:
					if (plain == typeof(bool)) return en.Name == "T" ? true : en.Name == "F" ? (object)false : null;
					if (plain.IsEnum) return System.Enum.Parse(plain, en.Name, true);
					if (typeof(IExpressValueType).IsAssignableFrom(plain)) return Activator.CreateInstance(plain, Convert(v, typeof(bool?), schema, read));
					return null;
			}
			if (typeof(IExpressValueType).IsAssignableFrom(plain) && plain.IsValueType)
			{
				var ctor = plain.GetConstructors().First(c => c.GetParameters().Length == 1);
				var arg = ctor.GetParameters()[0].ParameterType;
				return ctor.Invoke(new[] { Convert(v, arg, schema, read) });
			}
			if (v is List<object> list)
			{
				var item = plain.IsArray ? plain.GetElementType() : plain.IsGenericType ? plain.GetGenericArguments()[0] : typeof(object);
				var items = list.Select(x => Convert(x, item, schema, read)).ToList();
				if (plain.IsArray) { var a = Array.CreateInstance(item, items.Count); for (var i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
				var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (var x in items) l.Add(x);
				return l;
			}
			if (plain == typeof(double)) return System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
			if (plain == typeof(long)) return System.Convert.ToInt64(v, CultureInfo.InvariantCulture);
			if (plain == typeof(int)) return System.Convert.ToInt32(v, CultureInfo.InvariantCulture);
			if (plain == typeof(string)) return v.ToString();
			return v;
		}

		class Parser
		{
			readonly string _s;
			int _i;
			public Parser(string s) { _s = s; Skip(); }
			public bool End => _i >= _s.Length;
			public char Peek => _s[_i];

			void Skip()
			{
				while (_i < _s.Length)
				{
					if (char.IsWhiteSpace(_s[_i])) _i++;
					else if (_s[_i] == '/' && _i + 1 < _s.Length && _s[_i + 1] == '*') { var j = _s.IndexOf("*/", _i + 2, StringComparison.Ordinal); _i = j < 0 ? _s.Length : j + 2; }
					else break;
				}
			}

			public void Expect(char c)
			{
				if (End || _s[_i] != c) throw new XbimException($"'{c}' expected at {_i}");
				_i++; Skip();
			}

			public int Label()
			{
				_i++;
				var start = _i;
				while (_i < _s.Length && char.IsDigit(_s[_i])) _i++;
				var label = int.Parse(_s.Substring(start, _i - start), CultureInfo.InvariantCulture);
				Skip();
				return label;
			}

			public string Keyword()
			{
				var start = _i;
				while (_i < _s.Length && (char.IsLetterOrDigit(_s[_i]) || _s[_i] == '_' || _s[_i] == '-')) _i++;
				if (start == _i) throw new XbimException($"Unexpected '{_s[_i]}' at {_i}");
				var word = _s.Substring(start, _i - start).ToUpperInvariant();
				Skip();
				return word;
			}

			public List<object> List()
			{
				Expect('(');
				var items = new List<object>();
				if (Peek == ')') { Expect(')'); return items; }
				while (true)
				{
					items.Add(Value());
					if (Peek == ',') { Expect(','); continue; }
					Expect(')');
					return items;
				}
			}

			public object Value()
			{
				var c = Peek;
				if (c == '$') { Expect('$'); return null; }
				if (c == '*') { Expect('*'); return Derived; }
				if (c == '#') return new Ref { Label = Label() };
				if (c == '(') return List();
				if (c == '\'') return String();
				if (c == '.')
				{
					var end = _s.IndexOf('.', _i + 1);
					var name = _s.Substring(_i + 1, end - _i - 1);
					_i = end + 1; Skip();
					return new Enum { Name = name };
				}
				if (c == '-' || c == '+' || char.IsDigit(c))
				{
					var start = _i;
					_i++;
					while (_i < _s.Length && (char.IsDigit(_s[_i]) || "+-.eE".IndexOf(_s[_i]) >= 0)) _i++;
					var num = _s.Substring(start, _i - start);
					Skip();
					if (num.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0) return double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
					return long.Parse(num, CultureInfo.InvariantCulture);
				}
				var word = Keyword();
				return new Typed { Name = word, Args = List() };
			}

			string String()
			{
				var b = new StringBuilder();
				_i++;
				while (true)
				{
					var c = _s[_i++];
					if (c == '\'')
					{
						if (_i < _s.Length && _s[_i] == '\'') { b.Append('\''); _i++; continue; }
						break;
					}
					// Only the \X\ and \X2\ escapes are decoded in this stub; \S\, \P\ and \X4\
					// stay in the string as written, while Xbim decodes them all.
					if (c == '\\' && _i < _s.Length)
					{
						if (_s[_i] == '\\') { b.Append('\\'); _i++; continue; }
						if (string.CompareOrdinal(_s, _i, "X2\\", 0, 3) == 0)
						{
							_i += 3;
							while (string.CompareOrdinal(_s, _i, "\\X0\\", 0, 4) != 0) { b.Append((char)System.Convert.ToInt32(_s.Substring(_i, 4), 16)); _i += 4; }
							_i += 4;
							continue;
						}
						if (string.CompareOrdinal(_s, _i, "X\\", 0, 2) == 0) { b.Append((char)System.Convert.ToInt32(_s.Substring(_i + 2, 2), 16)); _i += 4; continue; }
					}
					b.Append(c);
				}
				Skip();
				return b.ToString();
			}
		}
	}
}
