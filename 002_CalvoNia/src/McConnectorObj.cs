/*
 * Holds the saved state of an obsolete connector entity until ConvertToNewVersion moves it into a
 * McConnectorObj2. The constructor places the connector at the origin with world axes and sets
 * empty trace-template values. ConvertToNewVersion first transfers the base dynamic properties.
 * Only if that succeeds does it copy the placement, geometry parameters, association angles and
 * trace-template reference. The symbol-interface members keep no state and return fixed
 * placeholder values.
 */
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
	/// Соединитель
	/// </summary>
	/// Класс устарел
	[CustomEntity(625, "74924BCD-93F9-4CE3-962D-CAF0A145D91C", null, "CalvoNia.Properties.Resources.resources/IDS_CONNECTOR")]
	[ObsoleteEntity]
	[Serializable]
	public class McConnectorObj: McDynPropObject, IWizSymbol, IPointEntity, IMcConvertableToNewVersion
	{
		protected Point3d					m_ucsOrigin;
		protected Vector3d					m_ucsX;
		protected Vector3d					m_ucsY;
		protected Point3d					m_ptInsert;
		protected McGeomParam				m_geomParam;
        protected double                    m_AssocFreeXAngle;
        protected double                    m_AssocFreeNormalAngle;
        protected string                    m_sTraceTemplateName;
        protected long                      m_uidTraceTemplate;

		public static new System.Guid TypeID { get { return McCustomBase.GetTypeID(typeof(McConnectorObj)); } }

        protected int m_nMajorVerCon = 1;
        protected int m_nMinorVerCon = 1;

   		public McConnectorObj()
			: base(OverlayModeEnum.Overlayed)
	    {
	        // ZOrder 5001 and the Overlayed mode from the base call set how the connector is
	        // layered; the UCS starts as the world X and Y axes at the origin.
	        ZOrder                  = 5001;
			m_ucsOrigin				= Point3d.Origin;
			m_ucsX					= Vector3d.XAxis;
			m_ucsY					= Vector3d.YAxis;
			m_ptInsert				= Point3d.Origin;
			m_geomParam				= new McGeomParam();
            m_AssocFreeXAngle       = 0;
            m_AssocFreeNormalAngle  = 0;
            m_uidTraceTemplate      = 0;
            m_sTraceTemplateName    = string.Empty;
	    }


        /// <summary>
        /// Starts empty here and is handed as is to the converted object's TemplateGraphics.
        /// </summary>
        private List<EntityGeometry>    m_arrGraphics = new List<EntityGeometry>();
		//Multicad.DataServices.IWizSymbol

		public string getDataString()
		{
			// The IWizSymbol members store nothing: getters give an empty string, null or 0, and
			// setters report failure with false.
			return string.Empty;
		}

		public bool setDataString(string s)
		{
			return false;
		}

		public ICollection<Pelvira.Geometry.Point3d> getPoints()
		{
			return null;
		}

		public bool setPoints(ICollection<Pelvira.Geometry.Point3d> points)
		{
			return false;
		}

		public ICollection<string> getVariables()
		{
			return null;
		}

		public bool setVariables(ICollection<string> variables)
		{
			return false;
		}

		public ushort version()
		{
			return 0;
		}

		public bool checkVersion(ushort ver)
		{
			return false;
		}

		/// <summary>
		/// Точка привязки объекта
		/// </summary>
		///<returns>Точка привязки.</returns>
		public Pelvira.Geometry.Point3d GetEntityPoint()
		{
			// The anchor point is the UCS origin, not m_ptInsert.
			return m_ucsOrigin;
		}

        public McEntity ConvertToNewVersion()
        {
            McConnectorObj2 newCon = new McConnectorObj2(CreateObjectFlags.Loading);
            // If the base dynamic-property transfer fails, null is returned and none of the fields
            // below are set on the new object.
            if (!ConvertToDynPropObject2(newCon))
                return null;
            newCon.TemplateGraphics = m_arrGraphics;
            newCon.ucsOrigin = m_ucsOrigin;
            newCon.ucsX = m_ucsX;
            newCon.ucsY = m_ucsY;
            newCon.InsertPoint = m_ptInsert;
            newCon.Param = m_geomParam;

            newCon.AssocFreeXAngle = m_AssocFreeXAngle;
            newCon.AssocFreeNormalAngle = m_AssocFreeNormalAngle;
            newCon.TraceTemplateUId = m_uidTraceTemplate;
            newCon.TraceTemplateName = m_sTraceTemplateName;
            return newCon;
        }
    }

}
