/*
 * Supplies the default behaviour of custom entities and overlapping custom entities, and ties them
 * to .NET serialization. Around a non-DWG serialize pass, OnSerializing creates a DBInfoSaver and
 * OnSerialized drops it, and IsTempObject treats an object with no saver as temporary. After
 * deserialization, the saver's loaded values supply the StreamingContext passed to
 * OnDeserializedInternalMethod and to the serialize event. Native interface pointers are fetched
 * lazily from GetIntPtr and cached until mcs_reset clears them. Most virtual members return a
 * neutral value such as null, false or e_NotImplemented, leaving real behaviour to subclasses.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System.ComponentModel;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase.Serialization;

namespace Pelvira.CustomObjectBase
{
    [Serializable]
    public partial class McCustomBase : McEntity, IDeserializationCallback
    {
        #region serialization  [OnDeserialization]

        /// <summary>
        /// Does nothing unless a saver exists and its loaded values hold a "context" entry. The
        /// unboxing cast fails on any value that is not a StreamingContext. The internal handler
        /// runs before the OnDeserialized event is fired.
        /// </summary>
        public virtual void OnDeserialization(object sender)
        {
            var loaded = m_saver?.m_loaded;

            if (loaded != null) if (loaded.ContainsKey("context"))
                {
                    var cntx     = (StreamingContext)m_saver.m_loaded["context"];

                    OnDeserializedInternalMethod(cntx);

                    McRealObjectHelper.FireSerializeEvent(this, cntx, typeof(OnDeserializedAttribute));
                }
        }

        #endregion

        #region saverMethodes

        /// <summary>
        /// Keeps an existing saver, so repeated calls during one serialize pass share the same
        /// DBInfoSaver.
        /// </summary>
        internal void CreateSaver()
        {
            if (m_saver == null)
            {
                m_saver = new DBInfoSaver(this);
            }
        }

        internal void ClearSaver()
        {
            m_saver = null;
        }


        /// <summary>
        /// Replaces any current saver with one built without an owner entity and hands it the
        /// object; the null cast picks the McCustomBase constructor overload.
        /// </summary>
        internal void SetRealObject(object obj)
        {
            m_saver = new DBInfoSaver((McCustomBase)null);
            m_saver.SetRealObject(obj);
        }

        #endregion

        #region serializationMethodes

        /// <summary>
        /// DWG serialization, as judged by McSerializationContext.IsDwgSerialize, gets no saver;
        /// any other context gets one before the object is written.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingInternalMethod(StreamingContext context)
        {
            if (!McSerializationContext.IsDwgSerialize(context))
                CreateSaver();
        }

        /// <summary>
        /// Drops the saver after a non-DWG pass, so IsTempObject reports true again unless a saver
        /// is set some other way.
        /// </summary>
        [OnSerialized]
        internal void OnSerializedInternalMethod(StreamingContext context)
        {
            if (!McSerializationContext.IsDwgSerialize(context))
                ClearSaver();
        }

        #endregion

        #region internal impl obj


        /// <summary>
        /// Clears the cached interface pointer before the base reset, so the next GetImpObj call
        /// looks it up again.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public override void mcs_reset()
        {
            unsafe{ m_pClass = (IMcNetMcEntity*)0L; }
            base.mcs_reset();
        }
        /// <summary>
        /// Hides the base GetImpObj with a typed pointer. On first use it wraps the native object
        /// from GetIntPtr as IUnknown in an EntityPtr, converts that to IMcNetMcEntity* and caches
        /// the result in m_pClass. The wrapper is disposed right after the conversion.
        /// </summary>
        internal unsafe new IMcNetMcEntity* GetImpObj()
        {
            unsafe
            {
                if (m_pClass == (IMcNetMcEntity*)0L)
                {
                    using (EntityPtr x = new EntityPtr((IUnknown*)(void*)GetIntPtr()))
                    {
                        m_pClass = (IMcNetMcEntity*)x;
                    }
                }
                return (IMcNetMcEntity*)m_pClass;
            }
        }

        #endregion


        #region IMcCustomObject  



        /// <summary>
        /// True when no saver exists, as between serialize passes; when a saver exists, the answer
        /// comes from DBInfoSaver.IsTempObject.
        /// </summary>
        [Browsable(false)]
        public bool IsTempObject
        {
            get
            {
                DBInfoSaver saver = m_saver;

                if (saver == null)
                {
                    return true;
                }

                return (saver.IsTempObject() ? (bool)true : false);
            }
        }
        #endregion

        #region static methods

        #region GetTypeID

		/// <summary>
		/// Reads only a McImplementationAttribute declared directly on the type, not an inherited
		/// one. With zero or several matches it returns McObjectId.Null converted to a Guid instead
		/// of a class ID.
		/// </summary>
		public static Guid GetTypeID (Type type)
        {
            object[] _att = type.GetCustomAttributes(typeof(McImplementationAttribute), false);

            if (_att.Length == 1)
            {
                return ((McImplementationAttribute)_att[0]).ClassID;
            }

            return (Guid)McObjectId.Null;
        }

        #endregion

        #endregion

        /// <summary>
        /// Resolved from the runtime type, so a subclass carrying its own McImplementationAttribute
        /// reports its own ID.
        /// </summary>
        public override Guid ClassID
        {
            get
            {
                return GetTypeID(this.GetType());
            }
        }

        #region override

        public override void OnDraw(GeometryBuilder dc)
        {

        }
		public virtual hresult OnUpdate()
		{
			return hresult.e_NotImplemented;
		}
        public virtual void OnTransform(Matrix3d tfm)
        {

        }

        // Обработка событий, возникающих в рамках объекта типа Customization  
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            return hresult.e_NotImplemented;
        }
        // Редактирование объекта  
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            return hresult.e_NotImplemented;
        }

        // Интерактивная вставка  
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            return hresult.e_NotImplemented;
        }

        // Уничтожить объект.  Позвать OnErase 
        public virtual void OnErase()
        {

        }

        // Реактор объекта  
        public virtual void OnPersistentReactor(McDbObject ent, bool Erased)
        {

        }

        /// <summary>
        /// Reports no entity coordinate system: the out matrix is set to its default value and
        /// false is returned.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = default(Matrix3d);
            return false;
        }
        #endregion

        #region Вместо Execute у объекта  

        public virtual string GetProperyNameByGSMarker(int iGSMarker)
        {
            return null;
        }

        public virtual BoundBlock GetBound()
        {
            return null;
        }

        // Функция преобразует объект в примитив 
        // и запихивает полученные идентификаторы в массив 
        public virtual bool SetAsPrimitive(EntityGeometry ent, List<McObjectId> idsOnPrimitive)
        {
            return false;
        }


        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            return false;
        }

        // делает объект Модели примитивом 
        public virtual EntityGeometry GetAsPrimitive()
        {
            return null;
        }

        public virtual List<McObjectId> GetObjectsOnPrimitive()
        {
            return null;
        }

        public virtual bool GetGripPoints(GripPointsInfo info)
        {
            return false;
        }


        #endregion


        #region GripPoints  
        public override List<Point3d> OnGetGripPoints()
        {
            return null;
        }

        public override void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool Stretch)
        {

        }

        public override List<ContextMenuItem> GetContextMenu()
        {
            return null;
        }
        #endregion

        #region param

        public virtual McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            return null;
        }
        public virtual hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            return hresult.e_NotImplemented;
        }

        #endregion

        #region graphic update logic

        /// <summary>
        /// Asks for the normal update level unless a subclass requests another.
        /// </summary>
        public virtual McCustomBase.UpdateLevel OnQueryUpdateLevel()
        {
            return McCustomBase.UpdateLevel.kNormal;
        }

        public virtual void Invalidate()
        {
        }

        #endregion

        #region connected objects
        public override bool OnMatchProperties (McEntity EntFrom, MatchPropEnum matchPropFlags)
        {
            return false;
        }
        #endregion
    }

    [Serializable]
    public partial class McOverlappedBase : McCustomBase, IMcOverlay
    {


        #region internal impl obj


        /// <summary>
        /// Clears this level's cached IMcNetMcCdEntity pointer, then calls the McCustomBase reset,
        /// which clears its own IMcNetMcEntity pointer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void mcs_reset()
        {
            unsafe { m_pClass = (IMcNetMcCdEntity*)0L; }
            base.mcs_reset();
        }
        /// <summary>
        /// Same lazy lookup as McCustomBase.GetImpObj, but through a CdEntityPtr, yielding
        /// IMcNetMcCdEntity*; the two cached pointers are held separately.
        /// </summary>
        internal unsafe new IMcNetMcCdEntity* GetImpObj()
        {
            unsafe
            {
                if (m_pClass == (IMcNetMcCdEntity*)0L)
                {
                    using (CdEntityPtr x = new CdEntityPtr((IUnknown*)(void*)GetIntPtr()))
                    {
                        m_pClass = (IMcNetMcCdEntity*)x;
                    }
                }
                return (IMcNetMcCdEntity*)m_pClass;
            }
        }
        #endregion


        #region IMcOverlay  
        /// <summary>
        /// Each read builds a new OverlayContoursList over this object with the argument 1, so
        /// callers get a fresh instance every time.
        /// </summary>
        [Browsable(false)]
        public virtual OverlayContoursList Contours
        {
            get
            {
                return new OverlayContoursList(this, 1);
            }
        }

        public virtual List<BoundBlock> GetSplitedBounds()
        {
            return null;
        }

        public virtual hresult CustomOverlap(McEntity pCrossed, ref List<Polyline3d> contours)
        {
            return hresult.e_NotImplemented;
        }

        #endregion
    }
}
