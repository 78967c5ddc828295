/*
 * Shared settings for edge-based sheet features, on top of corner processing and bend release.
 * They cover the edge ids, the bend location and width, the left and right distances, the
 * direction and the coefficient. Length, radius, angle and displacement values are exposed only as
 * read-only variable ids, while their types can be set. The left and right sides each carry a bend
 * extension flag, bend slope and slope variable ids, and a widening value.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Collections.Generic;
using System.Security;

namespace Pelvira.Mc3D
{
    public interface ISmEdgeCommon : ISmCornerProcessing, ISmBendRelease, ISmFeature
    {
        ICollection<McObjectId> GetEdgesIds();

        void SetEdgesIds(ICollection<McObjectId> EdgesIds);

        SheetSolidBendLocationType BendLocationType { get; set; }

        double BendWidth { get; set; }

        double GetLeftDistance();

        void SetLeftDistance(double value);

        double GetRightDistance();

        void SetRightDistance(double value);

        bool IsReversedDirection { get; set; }

        double Coefficient { get; set; }

        SheetSolidLengthType LengthType { get; set; }

        McObjectId LengthVarID { get; }

        /// <summary>
        /// The radius and angle types use method pairs rather than properties, unlike the length
        /// and displacement types.
        /// </summary>
        void SetRadiusType(SheetSolidRadiusType enumElement);

        SheetSolidRadiusType GetRadiusType();

        McObjectId RadiusVarID { get; }

        void SetAngleType(SheetSolidAngleType enumElement);

        SheetSolidAngleType GetAngleType();

        McObjectId AngleVarID { get; }

        SheetSolidDisplacementEdgeType DisplacementType { get; set; }

        McObjectId DisplacementVarID { get; }

        /// <summary>
        /// Left side group; the right side group below matches it member for member.
        /// </summary>
        bool GetLeftBendExtension();

        void SetLeftBendExtension(bool value);

        McObjectId BendSlopeLeftVarID { get; }

        McObjectId SlopeLeftVarID { get; }

        double GetLeftWidening();

        void SetLeftWidening(double value);

        bool GetRightBendExtension();

        void SetRightBendExtension(bool value);

        McObjectId BendSlopeRightVarID { get; }

        McObjectId SlopeRightVarID { get; }

        double GetRightWidening();

        void SetRightWidening(double value);
    }
}
