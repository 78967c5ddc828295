/*
 * Joint bend settings along a sketch and an edge sequence, with corner processing and bend
 * release. They include the coefficient, the radius variable id and radius type, the direction
 * build and construction types, and the begin and end distances.
 */
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Collections.Generic;

namespace Pelvira.Mc3D
{
    public interface ISmJointBend : ISmCornerProcessing, ISmBendRelease, ISmFeature
    {
        McObjectId SketchID { get; set; }

        List<McObjectId> SequenceEdgesIDs { get; set; }

        double Coefficient { get; set; }

        McObjectId RadiusVarID { get; }

        void SetRadiusType(SheetSolidRadiusType enumElement);

        SheetSolidRadiusType GetRadiusType();

        SheetSolidJointDirectionBuildType DirectionBuildType { get; set; }

        SheetSolidJointConstructionType ConstructionType { get; set; }

        double DistanceBegin { get; set; }

        double DistanceEnd { get; set; }
    }
}
