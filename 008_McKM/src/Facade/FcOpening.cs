/*
 * Defines a facade opening as a public custom overlapped entity, with enumerations for its outline
 * form and its kind (window, door, technical). It keeps no state of its own: both constructors
 * call an empty OnCreate hook, placement returns e_NotImplemented, the coordinate system is the
 * identity matrix and OnTransform ignores its matrix, so moving it changes nothing it stores.
 * Property setting goes through a public wrapper that turns exceptions into false around a worker
 * that returns false, and serialization writes and checks an empty version 1.0 block.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Constants;
using Pelvira.Runtime;

using System.Collections.Generic;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM.Facade
{
    [CustomEntity("{087FA8D3-4520-48D2-BEC4-854EF4CDD827}", "FcOpening", "McKM.Resources.Strings.resources/FacadeOpeningClsName")]
    public class FcOpening : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable
    {
        /// <summary>
        /// Values are pinned explicitly, so a stored or compared number keeps its meaning if
        /// members are reordered.
        /// </summary>
        public enum FormType
        {
            Custom = 0,
            Rectangle = 1,
        }
        public enum TypeOpenning
        {
            Window = 0,
            Door = 1,
            Technical = 2
        }
        public FcOpening() : base(ObjectOverlays.OverlayModeEnum.UnderlyingObjectDisplay)
        {
            OnCreate();
        }

        public FcOpening(CreateObjectFlags createFlags) : base(ObjectOverlays.OverlayModeEnum.UnderlyingObjectDisplay)
        {
            OnCreate();
        }

        public override hresult PlaceObject(PlaceFlags lInsertType)
        {
            return hresult.e_NotImplemented;
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            base.OnDraw(dc);
        }

        /// <summary>
        /// Reports the identity matrix wherever the entity lies, and true so the caller uses it.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = Matrix3d.Identity;
            return true;
        }

        public override void OnErase()
        {
            base.OnErase();
        }

        public override void OnTransform(Matrix3d tfm)
        {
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
        /// Returns true without adding any grip points to info.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            return true;
        }

        private void OnCreate() { }

        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            return new List<McDynamicProperty>();
        }
        public McDynamicProperty GetProperty(string name)
        {
            return null;
        }

        /// <summary>
        /// Any exception thrown by the worker is caught and reported as false; extStoredVal is
        /// passed on by reference as received.
        /// </summary>
        public bool SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            bool bRes = false;
            try
            {
                bRes = _SetPropertyValue(propName, value, ref extStoredVal);
            }
            catch
            {
                bRes = false;
            }
            return bRes;
        }

        public bool _SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            return false;
        }

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        public override hresult write(McStream stream)
        {
            stream.WriteVersionBlockStart(1, 0);
            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Same check as the grid: major version 1 only, minor read and ignored, and no data
        /// between header and end marker.
        /// </summary>
        public override hresult read(McStream stream)
        {
            short mj = 0, mn = 0;
            if (!stream.ReadVersionBlockStart(out mj, out mn)) return hresult.e_Fail;
            if (mj != 1) return hresult.e_Fail;
            if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;
            return hresult.s_Ok;
        }
    }
}
