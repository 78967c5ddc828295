/*
 * IFC entity in a viewer tree: Parent, AddChild, GetChildren and ClearChildren link entities,
 * named properties and attributes hold its data, and AddMesh adds colored geometry with a
 * transparency. Selected is an event, and Id is a Guid kept apart from the integer IfcId.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira.Geometry;
using System.Runtime.InteropServices;

namespace Pelvira.Ifc.IfcViewer
{
	public interface IMcIfcEntity : IVisible
	{
		string Layer { get; set; }
		bool IsVisible { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

		string IfcType { get; set; }
		Matrix3d TransformationMatrix { get; set; }
		IEnumerable<IMcIfcEntity> GetChildren();
		IEnumerable<McProperty> GetProperties();
		void AddProperty(string stName, string stCategory, int iIfcCategoryIndex, object value);
		object GetAttributeProperty(string stName);
		void SetAttributeProperty(string stName, object value);
		void AddMesh(Mesh mesh, Color color, double transparency);
		event EventHandler Selected;
		void AddChild(IMcIfcEntity mcObject);
		void ClearChildren();
		Guid Id { get; }
		int IfcId { get; set; }
		IMcIfcEntity Parent { get; set; }
		[return: MarshalAs(UnmanagedType.U1)]
		bool Erase();
	}
}
