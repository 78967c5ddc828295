/*
 * The root node of the IFC spatial hierarchy, created without a parent. It stores the source
 * file's name and last modification time as string properties through GetPropertyValue and
 * SetPropertyValue.
 */
using System;
using Pelvira.Architecture;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf.Controls.TreeDataGrid;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;

namespace Pelvira.Ifc.IfcViewer
{
    internal class IfcProjectNode : IfcSpatialHierarhyNodeBase, IProjectNode
    {
        public IfcProjectNode(IMcIfcEntity spatialHieraryObject, LorreVanProjectAdapter adapter) :
            base(spatialHieraryObject, null, adapter)
        {
        }

        public string IfcFileName
        {
            get
            {
                // A missing value or a non-string value reads as null.
                return GetPropertyValue("FileName") as string;
            }
            set { SetPropertyValue("FileName", value); }
        }

        public DateTime IfcFileLastModificationUtcTime
        {
            get
            {
                // The time is stored as a round-trip "O" string. RoundtripKind restores the Kind
                // that was written, so a UTC value comes back as UTC. A missing or unparsable
                // string reads as DateTime.MinValue.
                string property = GetPropertyValue("IfcFileLastModificationUtcTime") as string;
                DateTime result;
                if (!DateTime.TryParse(property, null, System.Globalization.DateTimeStyles.RoundtripKind, out result))
                    result = DateTime.MinValue;
                return result;
            }
            set
            {
                string text = value.ToString("O");
                SetPropertyValue("IfcFileLastModificationUtcTime", text);
            }
        }

        protected override string GenerateName(out bool isFallbackName)
        {
            // Passes the base name and fallback flag through unchanged.
            var result = base.GenerateName(out isFallbackName);
            return result;
        }
    }
}
