/*
 * Keeps the saved state of an obsolete trace entity and turns it into a McTraceObj2. The
 * constructor creates a McLongObjectAssistant and binds it back to this entity. After
 * deserialization that binding is restored if it is missing. ConvertToNewVersion sets the
 * direction and transfers the base dynamic properties. On success it rebinds the assistant to the
 * new trace and hands it over together with the attach parameters and offset data.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.NativeLineTypes;
using Pelvira.Constants.ObjectOverlays;
using Pelvira.DataServices;
using System.Runtime.Serialization;
using Pelvira.CustomObjectBase;

namespace CalvoNia
{
	/// <summary>
	/// Трасса
	/// </summary>
	[CustomEntity(626,"239F72E3-0BDF-466f-9A40-835D39FF14A0", null, "CalvoNia.Properties.Resources.resources/IDS_TRACE")]
	[ObsoleteEntity]
	[Serializable]
	public class McTraceObj: McDynPropObject, IPathEntity, IMcConvertableToNewVersion
	{
		/// <summary>
		/// Помощник изготовления по трассе
		/// </summary>
		private McLongObjectAssistant	m_assist;
		/// <summary>
		/// These values are copied one-to-one into McTraceObj2 during conversion.
		/// </summary>
		protected McGeomParam			m_paramStart;
		protected McGeomParam			m_paramEnd;
		protected double				m_rAttachAngleStart;
		protected double				m_rAttachAngleEnd;
		protected double				m_rAttachDistanceStart;
		protected double				m_rAttachDistanceEnd;
		protected double				m_rOffsetStep;
		protected List<int>				m_listSegmentOffsetCount;
        protected bool m_bDirectional;

		/// <summary>
		/// Идентификатор типа
		/// </summary>
		public static new System.Guid TypeID { get { return McCustomBase.GetTypeID(typeof(McTraceObj)); } }
		/// <summary>
		/// The parameterless form creates a directional trace.
		/// </summary>
		public McTraceObj()
			:this(true)
		{
		}

        protected int m_nMajorVerTrace = 1;
        protected int m_nMinorVerTrace = 1;
        /// <summary>
		/// Конструктор
		/// </summary>
		public McTraceObj(bool bDirectional)
			: base(OverlayModeEnum.Normal)
		{
		    ZOrder              = 5001;
			// The assistant is bound to this entity before its linetype is set; the chamfer angle
			// comes from McTraceObj2 and is set only when the assistant exposes a maker.
			m_assist = new McLongObjectAssistant();
			m_assist.SetLongObject(this.Cast<McCdEntity>());
			m_assist.Linetype = Pelvira.NativeLineTypes.LineTypes.BYOBJECT;
			if (m_assist.Maker != null)
				m_assist.Maker.ChamferAngle	= McTraceObj2.ChamferAngle;
			m_paramStart		= new McGeomParam();
			m_paramEnd			= new McGeomParam();
			m_rAttachAngleStart	= -1;
			m_rAttachAngleEnd	= -1;
			m_rAttachDistanceStart = -1;
			m_rAttachDistanceEnd = -1;
			m_rOffsetStep		= 1;
			m_listSegmentOffsetCount = new List<int>();
			m_bDirectional = bDirectional;
		}

		/// <summary>
		/// Дополнительные действия после десериализации объекта.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserializedTrace(StreamingContext context)
		{
			// Both checks are needed, because either the field itself may be null or the assistant
			// may exist without its back-reference to this entity.
			if (m_assist == null)
				m_assist = new McLongObjectAssistant();
			if(m_assist.GetLongObject()==null)
				m_assist.SetLongObject(this.Cast<McCdEntity>());//регенерим
		}

		/// <summary>
		/// Получить путь
		/// </summary>
		/// <returns></returns>
		public Pelvira.Geometry.Polyline3d GetEntityPath()
		{
			return null;
		}

        public McEntity ConvertToNewVersion()
        {
            McTraceObj2 newTrace = new McTraceObj2(CreateObjectFlags.Loading);
            // Directional is set before the base transfer; if that transfer fails, null is
            // returned and nothing after it is copied.
            newTrace.Directional = m_bDirectional;
            if (!ConvertToDynPropObject2(newTrace))
                return null;

            // The assistant is rebound to the new trace before it is handed over, so it becomes
            // tied to the new trace instead of this one.
            m_assist.SetLongObject(newTrace.Cast<McCdEntity>());
            newTrace.Assist = m_assist;
            newTrace.ParamStart = m_paramStart;
            newTrace.ParamEnd = m_paramEnd;
            newTrace.AttachAngleStart = m_rAttachAngleStart;
            newTrace.AttachAngleEnd = m_rAttachAngleEnd;
            newTrace.AttachDistanceStart = m_rAttachDistanceStart;
            newTrace.AttachDistanceEnd = m_rAttachDistanceEnd;
            newTrace.OffsetStep = m_rOffsetStep;
            newTrace.SegmentOffsetCountList = m_listSegmentOffsetCount;
            return newTrace;
        }
    }
}
