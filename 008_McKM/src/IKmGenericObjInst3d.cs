/*
 * Declares the members a 3D object instance offers for building, getting and dropping its
 * SolidBody, and for attaching to, detaching from and listing joints by McObjectId.
 */
namespace McKM
{
    using Pelvira;
    using Pelvira.Mc3D;

    using System.Collections.Generic;

    public interface IKmGenericObjInst3d
    {
        bool BuildSolidBody(
            SolidBody solidBody);

        SolidBody GetSolidBody(
            bool bAlsoBuildIt);

        void DropSolidBody();

        bool AttachToJoint(
            McObjectId jointId);

        bool DetachFromJoint(
            McObjectId jointId);

        List<McObjectId> GetJointIds();

        int GetJointIdsCount();
    }
}
