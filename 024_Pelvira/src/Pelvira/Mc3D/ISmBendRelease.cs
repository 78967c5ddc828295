/*
 * Bend release settings: the release and rounded fold flags, the slot width and depth, and the
 * bend width inclusion flag. Each of these is a separate getter and setter pair, while the release
 * type is a property.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Security;

namespace Pelvira.Mc3D
{
    public interface ISmBendRelease : ISmFeature
    {
        bool GetBendRelease();

        void SetBendRelease(bool value);

        bool GetRoundedFoldRelease();

        void SetRoundedFoldRelease(bool value);

        double GetWidthSlot();

        void SetWidthSlot(double value);

        double GetDepthSlot();

        void SetDepthSlot(double value);

        bool GetIncludeBendWidth();

        void SetIncludeBendWidth(bool value);

        SheetSolidReleaseType ReleaseType { get; set; }
    }
}
