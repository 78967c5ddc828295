// Stand-in for the Xbim.BCF library: the nodes of a viewpoint file (components, colorings, view
// setup hints, cameras, vectors).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Xbim.BCF.XMLNodes
{
	/// <summary>
	/// A component of a viewpoint below 2.1, with its flags as written ("true", "false" or none).
	/// </summary>
	public class BCFComponent
	{
		public string IfcGuid { get; set; }
		public string OriginatingSystem { get; set; }
		public string AuthoringToolId { get; set; }
		public string Selected { get; set; }
		public string Visible { get; set; }
		public string Color { get; set; }
	}

	/// <summary>
	/// A component of a 2.1 viewpoint; its state is given by the list it stands in.
	/// </summary>
	public class BCFComponent_2_1
	{
		public string IfcGuid { get; set; }
		public string OriginatingSystem { get; set; }
		public string AuthoringToolId { get; set; }

		internal static IEnumerable<BCFComponent_2_1> ReadAll(XElement parent)
		{
			if (parent == null)
				return Enumerable.Empty<BCFComponent_2_1>();

			return parent.Elements("Component").Select(element => new BCFComponent_2_1
			{
				IfcGuid = XmlText.Attr(element, "IfcGuid"),
				OriginatingSystem = XmlText.Text(element, "OriginatingSystem"),
				AuthoringToolId = XmlText.Text(element, "AuthoringToolId")
			}).ToList();
		}

		internal static XElement Write(BCFComponent_2_1 component)
		{
			return Write(component.IfcGuid, component.OriginatingSystem, component.AuthoringToolId);
		}

		internal static XElement Write(string ifcGuid, string originatingSystem, string authoringToolId)
		{
			var element = new XElement("Component");
			XmlText.AddAttr(element, "IfcGuid", ifcGuid);
			XmlText.AddElement(element, "OriginatingSystem", originatingSystem);
			XmlText.AddElement(element, "AuthoringToolId", authoringToolId);
			return element;
		}
	}

	/// <summary>
	/// The components of a 2.1 viewpoint.
	/// </summary>
	public class BCFComponents_2_1
	{
		public BCFViewSetupHints ViewSetupHints { get; set; }
		public BCFComponentSelection Selection { get; set; } = new BCFComponentSelection();
		public BCFComponentVisibility Visibility { get; set; } = new BCFComponentVisibility();
		public List<BCFComponentColoringColor> Colorings { get; set; } = new List<BCFComponentColoringColor>();
	}

	public class BCFComponentSelection
	{
		public List<BCFComponent_2_1> Components { get; set; } = new List<BCFComponent_2_1>();
	}

	/// <summary>
	/// Components not listed have the default visibility; the exceptions have the opposite one.
	/// </summary>
	public class BCFComponentVisibility
	{
		public bool DefaultVisibility { get; set; }
		public List<BCFComponent_2_1> Exceptions { get; set; } = new List<BCFComponent_2_1>();
	}

	public class BCFComponentColoringColor
	{
		public string Color { get; set; }
		public List<BCFComponent_2_1> Components { get; set; } = new List<BCFComponent_2_1>();

		public BCFComponentColoringColor(string color)
		{
			Color = color;
		}
	}

	public class BCFViewSetupHints
	{
		public bool SpacesVisible { get; set; }
		public bool SpaceBoundariesVisible { get; set; }
		public bool OpeningsVisible { get; set; }
	}

	/// <summary>
	/// A camera: where it stands, where it looks and which way is up.
	/// </summary>
	public abstract class BCFCamera
	{
		public Vector CameraViewPoint { get; set; }
		public Vector CameraDirection { get; set; }
		public Vector CameraUpVector { get; set; }

		protected BCFCamera(Vector cameraViewPoint, Vector cameraDirection, Vector cameraUpVector)
		{
			CameraViewPoint = cameraViewPoint;
			CameraDirection = cameraDirection;
			CameraUpVector = cameraUpVector;
		}

		internal XElement Write(string name, string valueName, double value)
		{
			return new XElement(name, CameraViewPoint.Write("CameraViewPoint"), CameraDirection.Write("CameraDirection"),
				CameraUpVector.Write("CameraUpVector"), new XElement(valueName, XmlText.Format(value)));
		}

		internal static Vector[] ReadVectors(XElement element)
		{
			return new[] { Vector.Read(element.Element("CameraViewPoint")), Vector.Read(element.Element("CameraDirection")),
				Vector.Read(element.Element("CameraUpVector")) };
		}
	}

	public class BCFOrthogonalCamera : BCFCamera
	{
		public double ViewToWorldScale { get; set; }

		public BCFOrthogonalCamera(Vector cameraViewPoint, Vector cameraDirection, Vector cameraUpVector, double viewToWorldScale)
			: base(cameraViewPoint, cameraDirection, cameraUpVector)
		{
			ViewToWorldScale = viewToWorldScale;
		}
	}

	public class BCFPerspectiveCamera : BCFCamera
	{
		public double FieldOfView { get; set; }

		public BCFPerspectiveCamera(Vector cameraViewPoint, Vector cameraDirection, Vector cameraUpVector, double fieldOfView)
			: base(cameraViewPoint, cameraDirection, cameraUpVector)
		{
			FieldOfView = fieldOfView;
		}
	}

	public class Vector
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		public Vector(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		internal static Vector Read(XElement element)
		{
			if (element == null)
				return new Vector(0, 0, 0);
			return new Vector(XmlText.Double(element, "X"), XmlText.Double(element, "Y"), XmlText.Double(element, "Z"));
		}

		internal XElement Write(string name)
		{
			return new XElement(name, new XElement("X", XmlText.Format(X)), new XElement("Y", XmlText.Format(Y)),
				new XElement("Z", XmlText.Format(Z)));
		}
	}

	/// <summary>
	/// Lines, clipping planes and bitmaps of a viewpoint: the panel neither reads nor fills them.
	/// </summary>
	public class BCFLine
	{
	}

	public class BCFClippingPlane
	{
	}

	public class BCFBitmap
	{
	}
}
