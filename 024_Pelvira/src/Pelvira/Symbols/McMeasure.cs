/*
 * Holds measurement data in two types. MeasureInformation is a plain record naming a property
 * object, its value, the property name, the scheme kind and the property type. McMeasure wraps the
 * native measure interface with the same lazy pointer cache and reset used by the other symbol
 * wrappers.
 */
namespace Pelvira.Symbols
{
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using Pelvira;
	using Pelvira.CommonServices;
	using Pelvira.Geometry;
	using Pelvira.DatabaseServices;


    /// <summary>
    /// Contains information about measure.
    /// </summary>
    public class MeasureInformation
    {
        /// <summary>
        /// Maps each listed MeasureShema member to the MeasureShemaEnum member of the same name.
        /// Any value not listed in the switch falls through to MeasureShemaEnum.MeasureEmpty
        /// instead of throwing.
        /// </summary>
        internal MeasureShemaEnum convertToMeasureShemaEnum(MeasureShema ms)
        {
            switch (ms)
            {
                case MeasureShema.MeasureEmpty:
                    return MeasureShemaEnum.MeasureEmpty;

                case MeasureShema.MeasureProperty:
                    return MeasureShemaEnum.MeasureProperty;

                case MeasureShema.MeasureDistance:
                    return MeasureShemaEnum.MeasureDistance;

                case MeasureShema.MeasureAngle:
                    return MeasureShemaEnum.MeasureAngle;

                case MeasureShema.MeasurePerimeter:
                    return MeasureShemaEnum.MeasurePerimeter;

                case MeasureShema.MeasureArea:
                    return MeasureShemaEnum.MeasureArea;

                case MeasureShema.MeasureText:
                    return MeasureShemaEnum.MeasureText;

                case MeasureShema.MeasureCalc:
                    return MeasureShemaEnum.MeasureCalc;

                case MeasureShema.MeasureNotes:
                    return MeasureShemaEnum.MeasureNotes;

                case MeasureShema.MeasureAreaCpx:
                    return MeasureShemaEnum.MeasureAreaCpx;

            }

            return MeasureShemaEnum.MeasureEmpty;
        }

        /// <summary>
        /// _uShema and _propType have no public accessor in this class, so only internal code can
        /// set or read them.
        /// </summary>
        internal MeasureShemaEnum   _uShema;   // Расчетные размеры
        internal McObjectId         _idObject;  // Объект-свойство
        internal object             _value;     // Значение свойства
        internal string             _msProperty;    // Имя характеристики в схеме расчета размера   
        internal mcsPropertyType    _propType;   // Тип характеристики
        /// <summary>
        /// Default constructor.
        /// </summary>
        public MeasureInformation() { }
        /// <summary>
        /// Id property object.
        /// </summary>
        public McObjectId IdObject 
        {
            get { return _idObject; }
            set { _idObject = value; }
        }
        /// <summary>
        /// Property value.
        /// </summary>
        public object Value 
        {
            get { return _value; }
            set { _value = value; }
        }
        /// <summary>
        /// Property name.
        /// </summary>
        public string MSProperty 
        {
            get { return _msProperty; }
            set { _msProperty = value; }
        }
    }
    /// <summary>
    /// Measurement.
    /// </summary>
    public class McMeasure : McObject
    {
        [NonSerialized]
        unsafe internal IMcMeasure* m_pClass;

        /// <summary>
        /// The first call, or a call after mcs_reset, obtains the IMcMeasure pointer through a
        /// temporary NativeMeasureHandle and caches it; later calls return the cache.
        /// </summary>
        unsafe internal IMcMeasure* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (NativeMeasureHandle auto = new NativeMeasureHandle((IUnknown*)GetIntPtr()))
                {
                    m_pClass = (IMcMeasure*)auto;
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        unsafe public override void mcs_reset(bool bCallFromDispose)
        {
            // The cache is cleared before the base reset, so the next GetImpObj rebuilds it from
            // the current GetIntPtr().
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

    }
}
