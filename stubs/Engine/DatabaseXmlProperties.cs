// Stand-in for the engine's XML property source (the native source behind McXmlPropertySrc):
// the properties of an XML element are its <prop name="...">value</prop> children, the form in
// which the room forms and the floors' explication read the layers and finishing items that
// the source wrote. A value set is written to the element at once (the room forms save the
// element's document without asking the source), and values are read back as numbers where
// their text is one. Compiled into the core.
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Pelvira.Engine
{
	public abstract partial class EngineObject
	{
		/// <summary>Called after a property of a group was set through McProperties.</summary>
		internal virtual void OnPropertySet(int group, string name, object value)
		{
		}
	}

	public sealed partial class PropertySet
	{
		/// <summary>The XML element whose prop children are the properties, or null.</summary>
		public XmlElement Element { get; private set; }

		/// <summary>Binds the set to an element: its prop children become the object properties.</summary>
		public void Bind(XmlElement element, int group)
		{
			Element = element;
			Dictionary<string, object> properties = Properties(group);
			properties.Clear();
			if (element == null)
				return;
			foreach (XmlNode node in element.SelectNodes("prop"))
			{
				XmlElement prop = node as XmlElement;
				if (prop != null && prop.HasAttribute("name"))
					properties[prop.GetAttribute("name")] = ReadValue(prop.InnerText);
			}
		}

		private XmlElement FindProp(string name)
		{
			foreach (XmlNode node in Element.SelectNodes("prop"))
			{
				XmlElement prop = node as XmlElement;
				if (prop != null && string.Equals(prop.GetAttribute("name"), name, System.StringComparison.OrdinalIgnoreCase))
					return prop;
			}
			return null;
		}

		internal override void OnPropertySet(int group, string name, object value)
		{
			if (Element == null)
				return;
			XmlElement prop = FindProp(name);
			if (value == null)
			{
				if (prop != null)
					Element.RemoveChild(prop);
				return;
			}
			if (prop == null)
			{
				prop = Element.OwnerDocument.CreateElement("prop");
				prop.SetAttribute("name", name);
				Element.AppendChild(prop);
			}
			prop.InnerText = System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>The text of a prop as the engine kept it: a whole number, a number, or the text.</summary>
		private static object ReadValue(string text)
		{
			int whole;
			if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
				return whole;
			double number;
			if (text.IndexOf('.') >= 0 && double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out number))
				return number;
			return text;
		}
	}
}
