using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>What a room's marker shows: the room's standard markers (its number, name, areas) and the other kinds.</summary>
    public enum McRoomDrawType
    {
        MarkerNone,
        NameAndArea,
        Number,
        StdNameArea,
        Area,
        FinishedArea,
        NameAndFinishedArea,
        RoomNumber,
        SquareWithAreaAndHeight,
        AtLeftUp,
        PLAN,
        Type_1,
        /// <summary>A marker of the data service (a McAnnotation), not one of the room's own.</summary>
        Custom
    }

    /// <summary>A standard marker of a room: its kind and the point it is inserted at.</summary>
    [Serializable]
    public class McRoomStdMarkerInfo
    {
        public McRoomDrawType markerType;
        public Point3d location;
    }

    // A room's markers: its standard markers, which the room draws itself, and the markers of the
    // data service (annotations) tied to it, each with the id of its element; and a room made of a
    // contour.
    public partial class McRoom
    {
        /// <summary>The standard markers of the room.</summary>
        public List<McRoomStdMarkerInfo> StandardMarkers
        {
            get { return new List<McRoomStdMarkerInfo>(NativeGet("StandardMarkers", new McRoomStdMarkerInfo[0])); }
        }

        public bool HasStandardMarker(McRoomDrawType markerType)
        {
            return StandardMarkers.Exists(m => m.markerType == markerType);
        }

        /// <summary>Adds a standard marker, or moves the room's marker of that kind, to a point.</summary>
        public void AddStandardMarkerAtLocation(McRoomDrawType markerType, Point3d location)
        {
            List<McRoomStdMarkerInfo> markers = StandardMarkers;
            markers.RemoveAll(m => m.markerType == markerType);
            markers.Add(new McRoomStdMarkerInfo { markerType = markerType, location = location });
            NativeSet("StandardMarkers", markers.ToArray());
        }

        public void RemoveStandardMarker(McRoomDrawType markerType)
        {
            List<McRoomStdMarkerInfo> markers = StandardMarkers;
            markers.RemoveAll(m => m.markerType == markerType);
            NativeSet("StandardMarkers", markers.ToArray());
        }

        /// <summary>The lines of a standard marker: the room's number, name and area as its kind shows them.</summary>
        private List<string> MarkerLines(McRoomDrawType markerType)
        {
            string area = Area.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            switch (markerType)
            {
                case McRoomDrawType.Number:
                case McRoomDrawType.RoomNumber:
                    return new List<string> { Number };
                case McRoomDrawType.Area:
                case McRoomDrawType.FinishedArea:
                    return new List<string> { area };
                case McRoomDrawType.NameAndArea:
                case McRoomDrawType.NameAndFinishedArea:
                    return new List<string> { Description, area };
                case McRoomDrawType.SquareWithAreaAndHeight:
                    return new List<string> { area, Height.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                default:
                    return new List<string> { Number, Description, area };
            }
        }

        /// <summary>
        /// The box of a standard marker from its insertion point: its lines go right and down from
        /// it, 2.5 drawing units high at the room's scale, a character as wide as a line is high.
        /// </summary>
        public BoundBlock MarkerBoundBlock(McRoomDrawType markerType)
        {
            List<string> lines = MarkerLines(markerType);
            double height = 2.5 * DbEntity.Scale;
            int width = 1;
            foreach (string line in lines)
                width = Math.Max(width, (line ?? "").Length);
            return new BoundBlock(new Point3d(0, -lines.Count * height, 0), new Point3d(width * height, 0, 0));
        }

        /// <summary>A picture of a standard marker: its lines on a white ground.</summary>
        public Bitmap GetMarkerImage(McRoomDrawType markerType, int width, int height)
        {
            Bitmap image = new Bitmap(width, height);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(1, height / 8f), GraphicsUnit.Pixel))
            {
                graphics.Clear(Color.White);
                graphics.DrawString(string.Join(Environment.NewLine, MarkerLines(markerType)), font, Brushes.Black, 0, 0);
            }
            return image;
        }

        /// <summary>The markers of the data service tied to the room, in the order of MarkersUIDS.</summary>
        public List<McObjectId> MarkersFromBase
        {
            get { return new List<McObjectId>(NativeGet("MarkersFromBase", new McObjectId[0])); }
        }

        /// <summary>The ids of the elements of the data service that the markers of MarkersFromBase were made from.</summary>
        public List<long> MarkersUIDS
        {
            get { return new List<long>(NativeGet("MarkersUIDS", new long[0])); }
        }

        /// <summary>Replaces the room's markers of the data service (the ids of the markers and of their elements, in the same order).</summary>
        public void SetMarkersFromBase(IEnumerable<McObjectId> markers, IEnumerable<long> uids)
        {
            NativeSet("MarkersFromBase", new List<McObjectId>(markers).ToArray());
            NativeSet("MarkersUIDS", new List<long>(uids).ToArray());
        }

        /// <summary>Drops the room's markers of the data service whose objects are no longer in the drawing.</summary>
        public void VerificationIncludedMarkers()
        {
            List<McObjectId> markers = MarkersFromBase;
            List<long> uids = MarkersUIDS;
            for (int i = markers.Count - 1; i >= 0; i--)
            {
                if (markers[i].GetObject() == null)
                {
                    markers.RemoveAt(i);
                    if (i < uids.Count)
                        uids.RemoveAt(i);
                }
            }
            SetMarkersFromBase(markers, uids);
        }

        /// <summary>A new room (in no document) on the contour of an object: a closed curve of a standard object; null for other objects.</summary>
        public static McRoom ConvertToRoom(McObjectId contourId)
        {
            Pelvira.DatabaseServices.StandardObjects.DbGeometry contour = contourId.GetObject() as Pelvira.DatabaseServices.StandardObjects.DbGeometry;
            Curve3d curve = contour == null || (object)contour.Geometry == null ? null : contour.Geometry.AsCurve();
            if ((object)curve == null || !curve.IsClosed())
                return null;
            Polyline3d outline = curve as Polyline3d ?? new Polyline3d(curve);
            McRoom room = new McRoom();
            room.Loops.Add(new LocationLoops(outline));
            room.DbEntity.Layer = contour.DbEntity.Layer;
            return room;
        }
    }
}
