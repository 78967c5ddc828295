/*
 * Synchronizes column node properties with McPTColumn entities: the template id, insertion point
 * and rotation in both directions, plus outline loops that are only read. Points and angles pass
 * through GetTfm() when written and through its inverse when read. template_id is placed first in
 * the synchronization order.
 */
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.Persistance
{
    internal class ColumnNodeAdapter : ProductNodeAdapterBase
    {
        public ColumnNodeAdapter(ColumnNode node)
            : base(node)
        {
        }

        protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
        {
            if (entity is McPTColumn columnEntity)
            {
                switch (propertyName)
                {
                    case "template_id":
                        // A value that is not a long is ignored but still counts as handled.
                        if (nodeValue is long templateId)
                        {
                            columnEntity.SetTemplate(templateId, true);
                        }
                        return true;
                    case "pPosition":
                        if (nodeValue is Pelvira.Geometry.Point3d insertPoint)
                        {
                            columnEntity.InsertPoint = insertPoint.TransformBy(GetTfm());
                        }
                        return true;
                    case "radianAngle":
                        if (nodeValue is double angle)
                        {
                            // The node holds radians, while TransformDegreeAngle works on
                            // column.Angle, so the value goes through RtoA first. The getter
                            // reverses this, applying AtoR after the inverse transform.
                            columnEntity.Angle = ArchitectureProjectAdapter.TransformDegreeAngle(Pelvira.Util.RtoA(angle), GetTfm());
                        }
                        return true;
                }
            }
            return base.SetObjectProperty(entity, propertyName, nodeValue);
        }

        protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
        {
            objectValue = null;
            if (entity is McPTColumn column)
            {
                switch (propertyName)
                {
                    case "template_id":
                        objectValue = column.TemplateID;
                        return true;
                    case "pPosition":
                        Point3d pPosition = column.InsertPoint;
                        objectValue = pPosition.TransformBy(GetTfm().Inverse());
                        return true;
                    case "radianAngle":
                        double angle = ArchitectureProjectAdapter.TransformDegreeAngle(column.Angle, GetTfm().Inverse());
                        objectValue = Pelvira.Util.AtoR(angle);
                        return true;

                    // "loops" is read-only here, since the setter has no case for it. It is
                    // produced only for a main owner product; otherwise it returns true with a
                    // null value.
                    case "loops":
                        if (_OwnerProduct != null && _OwnerProduct.IsMain)
                        {
                            var tfm = GetTfm().Inverse();
                            // Each contour becomes a LocationLoops moved by the inverse transform,
                            // and StoreLoops then turns the sequence into the stored value.
                            var colloops = column.GetContours().Select(contour => new LocationLoops(contour).TransformBy(tfm));
                            objectValue = ArchitectureProjectAdapter.StoreLoops(colloops);
                        }
                        return true;
                }
            }
            return base.GetObjectProperty(entity, propertyName, out objectValue);
        }

        public override List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySource)
        {
            var sync = base.GetPropertiesArrangedForSynchronization(propertySource);
            // Puts template_id first so the template is applied before the position and angle are
            // written.
            sync.MoveToFirstPosition("template_id");
            return sync;
        }
    }
}
