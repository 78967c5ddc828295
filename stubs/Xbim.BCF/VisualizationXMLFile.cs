// Stand-in for the Xbim.BCF library: a viewpoint file (.bcfv). Below 2.1 its components carry
// Selected, Visible and Color flags; from 2.1 they stand in visibility exceptions, a selection and
// colorings, with the view setup hints. Both forms have the cameras and the sheet name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xbim.BCF.XMLNodes;

namespace Xbim.BCF
{
	[JsonConverter(typeof(VisualizationJsonConverter))]
	public abstract class VisualizationXMLFile
	{
		[JsonProperty("OrthogonalCamera")] private BCFOrthogonalCamera m_orthogonalCamera;
		[JsonProperty("PerspectiveCamera")] private BCFPerspectiveCamera m_perspectiveCamera;
		[JsonProperty("Lines")] private List<BCFLine> m_lines;
		[JsonProperty("ClippingPlanes")] private List<BCFClippingPlane> m_clippingPlanes;
		[JsonProperty("Bitmaps")] private List<BCFBitmap> m_bitmaps;
		[JsonProperty("SheetName")] private string m_sheetName;

		public BCFOrthogonalCamera GetOrthogonalCamera() { return m_orthogonalCamera; }
		public void SetOrthogonalCamera(BCFOrthogonalCamera camera) { m_orthogonalCamera = camera; }
		public BCFPerspectiveCamera GetPerspectiveCamera() { return m_perspectiveCamera; }
		public void SetPerspectiveCamera(BCFPerspectiveCamera camera) { m_perspectiveCamera = camera; }
		public List<BCFLine> GetLines() { return m_lines; }
		public void SetLines(List<BCFLine> lines) { m_lines = lines; }
		public List<BCFClippingPlane> GetClippingPlanes() { return m_clippingPlanes; }
		public void SetClippingPlanes(List<BCFClippingPlane> clippingPlanes) { m_clippingPlanes = clippingPlanes; }
		public List<BCFBitmap> GetBitmaps() { return m_bitmaps; }
		public void SetBitmaps(List<BCFBitmap> bitmaps) { m_bitmaps = bitmaps; }
		public string GetSheetName() { return m_sheetName; }
		public void SetSheetName(string sheetName) { m_sheetName = sheetName; }

		/// <summary>
		/// Lines, clipping planes and bitmaps are kept in fields here but are never written by this
		/// method or read back by ReadCommon, so in this stub they are lost when a viewpoint is
		/// saved and loaded again; Xbim.BCF writes and reads the ones a viewpoint has.
		/// </summary>
		internal XElement Write()
		{
			var root = new XElement("VisualizationInfo", WriteComponents());

			if (m_orthogonalCamera != null)
				root.Add(m_orthogonalCamera.Write("OrthogonalCamera", "ViewToWorldScale", m_orthogonalCamera.ViewToWorldScale));
			if (m_perspectiveCamera != null)
				root.Add(m_perspectiveCamera.Write("PerspectiveCamera", "FieldOfView", m_perspectiveCamera.FieldOfView));

			XmlText.AddElement(root, "SheetName", m_sheetName);
			return root;
		}

		protected abstract XElement WriteComponents();

		protected void ReadCommon(XElement root)
		{
			var ortho = root.Element("OrthogonalCamera");
			if (ortho != null)
			{
				var vectors = BCFCamera.ReadVectors(ortho);
				m_orthogonalCamera = new BCFOrthogonalCamera(vectors[0], vectors[1], vectors[2], XmlText.Double(ortho, "ViewToWorldScale"));
			}

			var perspective = root.Element("PerspectiveCamera");
			if (perspective != null)
			{
				var vectors = BCFCamera.ReadVectors(perspective);
				m_perspectiveCamera = new BCFPerspectiveCamera(vectors[0], vectors[1], vectors[2], XmlText.Double(perspective, "FieldOfView"));
			}

			m_sheetName = XmlText.Text(root, "SheetName");
		}
	}

	/// <summary>
	/// The viewpoint form of versions 1.0 and 2.0.
	/// </summary>
	public class VisualizationXMLFile_lower_2_1 : VisualizationXMLFile
	{
		public List<BCFComponent> Components { get; set; } = new List<BCFComponent>();

		internal static VisualizationXMLFile_lower_2_1 Read(XElement root)
		{
			var visualization = new VisualizationXMLFile_lower_2_1();
			visualization.ReadCommon(root);

			var components = root.Element("Components");
			if (components != null)
				foreach (var element in components.Elements("Component"))
					visualization.Components.Add(new BCFComponent
					{
						IfcGuid = XmlText.Attr(element, "IfcGuid"),
						Selected = XmlText.Attr(element, "Selected"),
						Visible = XmlText.Attr(element, "Visible"),
						Color = XmlText.Attr(element, "Color"),
						OriginatingSystem = XmlText.Text(element, "OriginatingSystem"),
						AuthoringToolId = XmlText.Text(element, "AuthoringToolId")
					});

			return visualization;
		}

		protected override XElement WriteComponents()
		{
			return new XElement("Components", (Components ?? new List<BCFComponent>()).Select(component =>
			{
				var element = BCFComponent_2_1.Write(component.IfcGuid, component.OriginatingSystem, component.AuthoringToolId);
				XmlText.AddAttr(element, "Selected", component.Selected);
				XmlText.AddAttr(element, "Visible", component.Visible);
				XmlText.AddAttr(element, "Color", component.Color);
				return element;
			}));
		}
	}

	/// <summary>
	/// The viewpoint form of version 2.1.
	/// </summary>
	public class VisualizationXMLFile_2_1 : VisualizationXMLFile
	{
		public BCFComponents_2_1 Components_2_1 { get; set; } = new BCFComponents_2_1();

		internal static VisualizationXMLFile_2_1 Read(XElement root)
		{
			var visualization = new VisualizationXMLFile_2_1();
			visualization.ReadCommon(root);

			var components = root.Element("Components");
			if (components == null)
				return visualization;

			var target = visualization.Components_2_1;

			var hints = components.Element("ViewSetupHints");
			if (hints != null)
				target.ViewSetupHints = new BCFViewSetupHints
				{
					SpacesVisible = XmlText.Bool(XmlText.Attr(hints, "SpacesVisible"), false),
					SpaceBoundariesVisible = XmlText.Bool(XmlText.Attr(hints, "SpaceBoundariesVisible"), false),
					OpeningsVisible = XmlText.Bool(XmlText.Attr(hints, "OpeningsVisible"), false)
				};

			target.Selection.Components.AddRange(BCFComponent_2_1.ReadAll(components.Element("Selection")));

			var visibility = components.Element("Visibility");
			if (visibility != null)
			{
				target.Visibility.DefaultVisibility = XmlText.Bool(XmlText.Attr(visibility, "DefaultVisibility"), false);
				target.Visibility.Exceptions.AddRange(BCFComponent_2_1.ReadAll(visibility.Element("Exceptions")));
			}

			var coloring = components.Element("Coloring");
			if (coloring != null)
				foreach (var color in coloring.Elements("Color"))
				{
					var componentColoring = new BCFComponentColoringColor(XmlText.Attr(color, "Color"));
					componentColoring.Components.AddRange(BCFComponent_2_1.ReadAll(color));
					target.Colorings.Add(componentColoring);
				}

			return visualization;
		}

		protected override XElement WriteComponents()
		{
			var source = Components_2_1;
			var components = new XElement("Components");

			if (source.ViewSetupHints != null)
				components.Add(new XElement("ViewSetupHints",
					new XAttribute("SpacesVisible", XmlText.Format(source.ViewSetupHints.SpacesVisible)),
					new XAttribute("SpaceBoundariesVisible", XmlText.Format(source.ViewSetupHints.SpaceBoundariesVisible)),
					new XAttribute("OpeningsVisible", XmlText.Format(source.ViewSetupHints.OpeningsVisible))));

			if (source.Selection != null && source.Selection.Components != null && source.Selection.Components.Count != 0)
				components.Add(new XElement("Selection", source.Selection.Components.Select(BCFComponent_2_1.Write)));

			if (source.Visibility != null)
			{
				var visibility = new XElement("Visibility", new XAttribute("DefaultVisibility", XmlText.Format(source.Visibility.DefaultVisibility)));
				if (source.Visibility.Exceptions != null && source.Visibility.Exceptions.Count != 0)
					visibility.Add(new XElement("Exceptions", source.Visibility.Exceptions.Select(BCFComponent_2_1.Write)));
				components.Add(visibility);
			}

			if (source.Colorings != null && source.Colorings.Count != 0)
				components.Add(new XElement("Coloring", source.Colorings.Select(color =>
					new XElement("Color", new XAttribute("Color", color.Color ?? string.Empty), color.Components.Select(BCFComponent_2_1.Write)))));

			return components;
		}
	}

	/// <summary>
	/// Reads a viewpoint back from JSON in the form its members show: with Components_2_1 the 2.1
	/// form, else the form below 2.1. Writing is left to the serializer.
	/// </summary>
	internal class VisualizationJsonConverter : JsonConverter
	{
		public override bool CanWrite { get { return false; } }

		public override bool CanConvert(Type objectType)
		{
			return typeof(VisualizationXMLFile).IsAssignableFrom(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;

			var json = JObject.Load(reader);
			json.Remove("$type");

			VisualizationXMLFile visualization = json["Components_2_1"] != null
				? (VisualizationXMLFile)new VisualizationXMLFile_2_1()
				: new VisualizationXMLFile_lower_2_1();

			// The lists made by the constructors are replaced, not added to.
			var settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
			JsonSerializer.Create(settings).Populate(json.CreateReader(), visualization);
			return visualization;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
