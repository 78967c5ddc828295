using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Constants.ObjectOverlays;
using Pelvira.DataServices;
using Pelvira.Objects;
using Pelvira.CustomObjectBase;

namespace CalvoNia
{
	/// <summary>
	/// оборудование
	/// </summary>
    [CustomEntity(624, "585BE51F-FEA9-4485-99B6-46A60BE67450", null, "CalvoNia.Properties.Resources.resources/IDS_EQUIPMENT")]
	[ObsoleteEntity]
	[Serializable]
	public class McEquipmentObj: McDynPropObject, IAreaObject, IPointEntity, IMcConvertableToNewVersion
	{
		protected Point3d					m_ucsOrigin;
		protected Vector3d					m_ucsX;
		protected Vector3d					m_ucsY;
		protected Point3d					m_ptInsert;
		protected McGeomParam				m_geomParam;
        protected string                    m_sTraceTemplateName;
        protected long                      m_uidTraceTemplate;

		/// <summary>
		/// Идентификтор типа объекта
		/// </summary>
		public static new System.Guid TypeID { get { return McCustomBase.GetTypeID(typeof(McEquipmentObj)); } }

        protected int m_nMajorVerEquip = 1;
        protected int m_nMinorVerEquip = 1;
        /// <summary>
        /// Passed as is to the converted equipment as its template graphics.
        /// </summary>
        private List<EntityGeometry> m_arrGraphics = new List<EntityGeometry>();
   
        /// <summary>
		///  Конструктор. 
		/// </summary>
		public McEquipmentObj()

			: base(OverlayModeEnum.Overlapped)
		{
		    ZOrder              = 5001;
			m_ucsOrigin			= Point3d.Origin;
			m_ucsX				= Vector3d.XAxis;
			m_ucsY				= Vector3d.YAxis;
			m_ptInsert			= Point3d.Origin;
			m_geomParam			= new McGeomParam();
            m_uidTraceTemplate  = 0;
            m_sTraceTemplateName = string.Empty;
		}

	    //меткод: IAreaObject

		/// <summary>
		/// Получить контур зоны.
		/// </summary>
		/// <returns>Список обвязывающих полилиний.</returns>
		public List<Pelvira.Geometry.Polyline3d> GetArea()
		{
			return null;
		}
		
        /// <summary>
		/// Получить список объектов, которые попадают внутрь зоны.
		/// </summary>
		/// <returns>Список объектов.</returns>
		public List<McObjectId> GetInsideObjects()
		{
            return null;
		}

		/// <summary>
		/// Выполнить обрезку объекта контуром.
		/// </summary>
		/// <param name="contour">Полилиния, которой следует выполнить обрезку (может быть незамкнутой).</param>
		/// <param name="bInside"> Если false (по умолчанию), то обрезка выполняется снаружи контура.</param>
		/// <returns>Истина обрезка выполнена, и ложь обратном случае.</returns>
		public bool Cut(Pelvira.Geometry.Polyline3d contour, bool bInside)
		{
			return false;
		}

		/// <summary>
		/// Точка привязки объекта
		/// </summary>
		///<returns>Точка привязки.</returns>
		public Pelvira.Geometry.Point3d GetEntityPoint()
		{
			return m_ucsOrigin;
		}


        /// <summary>
        /// Builds the current equipment; returns null if the dynamic-property transfer fails,
        /// otherwise copies placement, parameters, graphics and routing template.
        /// </summary>
        public McEntity ConvertToNewVersion()
        {
            McEquipmentObj2 newEquip = new McEquipmentObj2(CreateObjectFlags.Loading);
            if (!ConvertToDynPropObject2(newEquip))
                return null;

            newEquip.TemplateGraphics = m_arrGraphics;
            newEquip.ucsOrigin = m_ucsOrigin;
            newEquip.ucsX = m_ucsX;
            newEquip.ucsY = m_ucsY;
            newEquip.InsertPoint = m_ptInsert;
            // Shared reference: the old object's parameter instance becomes the new one's.
            newEquip.Param = m_geomParam;
            newEquip.TraceTemplateUId = m_uidTraceTemplate;
            newEquip.TraceTemplateName = m_sTraceTemplateName;
            return newEquip;
        }
    }
}
