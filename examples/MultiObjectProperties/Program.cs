// Example of the multi-object property set of the WPF library (005, mapiwpf), which runs without
// WPF: two position notes are made and selected in a drawing of the host stand-in, the properties
// common to the selected objects are shown, and one value is set on both.
using System;
using System.ComponentModel;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.Wpf.Controls.PropertyGrid;

internal static class Program
{
	private static void Main()
	{
		Pelvira.Engine.NativeHost.Start();
		McDocumentsManager.CreateDocument();
		McNotePosition first = new McNotePosition { FirstLine = "1", SecondLine = "wall" };
		McNotePosition second = new McNotePosition { FirstLine = "2", SecondLine = "wall" };
		first.DbEntity.AddToCurrentDocument();
		second.DbEntity.AddToCurrentDocument();
		McObjectManager.SelectionSet.SetSelection(new[] { first.ID, second.ID });

		// The property set of the selected objects, as the property grid shows a selection.
		var selection = new SelectedObjectsTypeDescriptor(McObjectManager.SelectionSet.CurrentSelection.ConvertAll(id => (object)id.GetObjectOfType<McDbEntity>().ObjectProperties).ToArray());
		foreach (PropertyDescriptor property in selection.GetProperties())
			Console.WriteLine(property.Name + ": " + (((IDifferentValuesPropertyDescriptor)property).IsValuesDifferent() ? "(different)" : property.GetValue(null)));
		selection.GetProperties()["FirstLine"].SetValue(null, "3");
		Console.WriteLine("FirstLine set to 3; in the drawing: " + first.ID.GetObjectOfType<McNotePosition>().FirstLine + ", " + second.ID.GetObjectOfType<McNotePosition>().FirstLine);
	}
}
