// Stand-in for the Xbim.BCF library: reading and writing of the plain values of BCF XML nodes
// (XML Schema forms: dates round-trip with their kind, numbers culture-invariant).
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace Xbim.BCF
{
	internal static class XmlText
	{
		public static string Text(XElement parent, string name)
		{
			return parent.Element(name)?.Value;
		}

		public static string Attr(XElement element, string name)
		{
			return element.Attribute(name)?.Value;
		}

		public static Guid Guid(XElement element)
		{
			var value = Attr(element, "Guid");
			return value == null ? System.Guid.Empty : new Guid(value);
		}

		public static DateTime? Date(string value)
		{
			return value == null ? (DateTime?)null : XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
		}

		public static int? Int(string value)
		{
			return value == null ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static double Double(XElement parent, string name)
		{
			var value = Text(parent, name);
			return value == null ? 0.0 : XmlConvert.ToDouble(value);
		}

		public static bool Bool(string value, bool defaultValue)
		{
			return value == null ? defaultValue : XmlConvert.ToBoolean(value.ToLowerInvariant());
		}

		/// <summary>
		/// The XML form of a value; null for null, so that absent values write nothing.
		/// </summary>
		public static string Format(object value)
		{
			if (value == null) return null;
			if (value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
			if (value is double) return XmlConvert.ToString((double)value);
			if (value is bool) return XmlConvert.ToString((bool)value);
			if (value is int) return XmlConvert.ToString((int)value);
			return value.ToString();
		}

		public static void AddElement(XElement parent, string name, object value)
		{
			var text = Format(value);
			if (text != null) parent.Add(new XElement(name, text));
		}

		public static void AddAttr(XElement element, string name, object value)
		{
			var text = Format(value);
			if (text != null) element.Add(new XAttribute(name, text));
		}
	}
}
