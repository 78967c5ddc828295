using System;
using System.Collections.Generic;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.AplicationServices
{
    // The view of a document in the console host: it has no window, and shows the whole drawing
    // at scale 1 from the world origin.
    public partial class NativeView
    {
        /// <summary>The window of the view: the console host has none.</summary>
        public IntPtr Handle
        {
            get { return IntPtr.Zero; }
        }

        /// <summary>The device point of a world point: its x and y, rounded.</summary>
        public bool WorldToDc(Point3d point, out System.Drawing.Point dc)
        {
            dc = new System.Drawing.Point((int)Math.Round(point.X), (int)Math.Round(point.Y));
            return true;
        }

        /// <summary>Scrolls the view to show an object, zoomed by a factor around it: the console host's view shows them all.</summary>
        public bool MakeObjectVisible(McObjectId id, double zoomFactor = 1.0)
        {
            return !id.IsNull;
        }
    }
}

namespace Pelvira.DatabaseServices
{
    public partial class McDocument
    {
        /// <summary>
        /// Saves the document as a file, which it then stands for. The engine stand-in has no
        /// drawing format: the file lists the objects of the drawing (handle, class id, layer), one
        /// a line.
        /// </summary>
        public bool SaveAs(string path)
        {
            List<string> lines = new List<string>();
            foreach (DrawingObject obj in Drawing.Objects)
                lines.Add(obj.Handle.ToString("X") + " " + obj.TypeId + " " + obj.Layer);
            System.IO.File.WriteAllLines(path, lines);
            Drawing.Path = path;
            return true;
        }
    }
}
