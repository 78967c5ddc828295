/*
 * Defines the facade grid as a custom overlapped entity registered under its own type GUID and
 * resource-named class. Placement returns e_NotImplemented, while drawing, transforms, erasure and
 * updates pass straight to the base class. It reports no dynamic properties and serializes only an
 * empty version block.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;
using Pelvira.Constants;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

using System.Collections.Generic;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM.Facade
{
    [CustomEntity("{5EB67E57-4431-4E2A-85A1-24DE7BB3B89B}", "FcGrid",
    "McKM.Resources.Strings.resources/FacadeGridClsName")]
    internal class FcGrid : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable
    {
        public FcGrid() : base(ObjectOverlays.OverlayModeEnum.UnderlyingObjectDisplay)
        {
        }

        public FcGrid(CreateObjectFlags createFlags) : base(ObjectOverlays.OverlayModeEnum.UnderlyingObjectDisplay)
        {
        }

        public override hresult PlaceObject(PlaceFlags lInsertType)
        {
            return hresult.e_NotImplemented;
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            base.OnDraw(dc);
        }

        public override bool GetECS(out Matrix3d tfm)
        {
            return base.GetECS(out tfm);
        }

        public override void OnErase()
        {
            base.OnErase();
        }

        public override void OnTransform(Matrix3d tfm)
        {
            base.OnTransform(tfm);
        }

        public override void TryModify(uint changesMask)
        {
            base.TryModify(changesMask);
        }

        public override hresult OnUpdate()
        {
            return base.OnUpdate();
        }

        /// <summary>
        /// Hands back a new empty list on every call, with exclusive set to true.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            return new List<McDynamicProperty>();
        }
        public McDynamicProperty GetProperty(string name)
        {
            return null;
        }

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Writes version 1.0 with no body; read accepts any minor version but rejects any major
        /// other than 1, so the two must change together.
        /// </summary>
        public override hresult write(McStream stream)
        {
            stream.WriteVersionBlockStart(1, 0);
            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        public override hresult read(McStream stream)
        {
            // Reads the block header, checks it and reads the end marker with nothing in between;
            // each failed step returns e_Fail at once.
            short mj = 0, mn = 0;
            if (!stream.ReadVersionBlockStart(out mj, out mn)) return hresult.e_Fail;
            if (mj != 1) return hresult.e_Fail;
            if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;
            return hresult.s_Ok;
        }
    }
}
