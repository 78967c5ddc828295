/*
 * Corner closure settings for three groups of corners: starting, middle and ending. Each group has
 * a process flag, a corner type, a bends type and a gap, all as getter and setter pairs. The
 * starting and ending groups also carry a closure angle, which the middle group lacks. The edge,
 * joint bend and jog feature interfaces inherit this contract.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Security;

namespace Pelvira.Mc3D
{
    public interface ISmCornerProcessing : ISmFeature
    {
        /// <summary>
        /// Starting group: process flag, then angle, corner type, bends type and gap.
        /// </summary>
        bool GetProcessStartingCornersClosure();

        void SetProcessStartingCornersClosure(bool value);

        double GetStartingCornersClosureAngle();

        void SetStartingCornersClosureAngle(double value);

        void SetStartingCornersClosureCornerType(SheetSolidCloseCornerType enumElement);

        SheetSolidCloseCornerType GetStartingCornersClosureCornerType();

        void SetStartingCornersClosureBendsType(SheetSolidCloseBendsType enumElement);

        SheetSolidCloseBendsType GetStartingCornersClosureBendsType();

        double GetStartingCornersClosureGap();

        void SetStartingCornersClosureGap(double value);

        /// <summary>
        /// Middle group: it has no angle pair, unlike the starting and ending groups.
        /// </summary>
        bool GetProcessMiddleCornersClosure();

        void SetProcessMiddleCornersClosure(bool value);

        void SetMiddleCornersClosureCornerType(SheetSolidCloseCornerType enumElement);

        SheetSolidCloseCornerType GetMiddleCornersClosureCornerType();

        void SetMiddleCornersClosureBendsType(SheetSolidCloseBendsType enumElement);

        SheetSolidCloseBendsType GetMiddleCornersClosureBendsType();

        double GetMiddleCornersClosureGap();

        void SetMiddleCornersClosureGap(double value);

        /// <summary>
        /// Ending group: it matches the starting group member for member.
        /// </summary>
        bool GetProcessEndingCornersClosure();

        void SetProcessEndingCornersClosure(bool value);

        double GetEndingCornersClosureAngle();

        void SetEndingCornersClosureAngle(double value);

        void SetEndingCornersClosureCornerType(SheetSolidCloseCornerType enumElement);

        SheetSolidCloseCornerType GetEndingCornersClosureCornerType();

        void SetEndingCornersClosureBendsType(SheetSolidCloseBendsType enumElement);

        SheetSolidCloseBendsType GetEndingCornersClosureBendsType();

        double GetEndingCornersClosureGap();

        void SetEndingCornersClosureGap(double value);
    }
}
