using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.ReinforcementsObsolete
{
    /// <summary>
    /// Описывает данные распределения стержней армирования.
    /// </summary>
    public class DistributionData
    {
        #region Fields

        /// <summary>
        /// Признак включения распределения стержней армирования.
        /// </summary>
        private bool _bEnabled;
        /// <summary>
        /// Точка расположения чертежа стержня в условном обозначении.
        /// </summary>
        private Point3d _ptSketchRodPosition;
        /// <summary>
        /// Интервал распределения стержней армирования.
        /// </summary>
        private double _rInterval;
        /// <summary>
        /// Число стержней в распределении.
        /// </summary>
        private int _nRodsCount;
        /// <summary>
        /// Сортамент стержней.
        /// </summary>
        private string _sStandardName;
        /// <summary>
        /// Класс стержней.
        /// </summary>
        private string _sClassName;
        /// <summary>
        /// Диаметр стержней.
        /// </summary>
        private double _rDiameter;
        /// <summary>
        /// Направление распределения стержней в команде "распределение стержней ARM".
        /// </summary>
        private Vector3d _vDirection;
        /// <summary>
        /// Длины стержней в распределении.
        /// </summary>
        private List<double> _arrRodLengths;

        #endregion

        #region Properties

        /// <summary>
        /// Признак включения распределения стержней армирования.
        /// </summary>
        public bool IsEnabled
        {
            get { return _bEnabled; }
            // The setters are internal, so outside code only reads these values and the library
            // fills them.
            internal set { _bEnabled = value; }
        }
        /// <summary>
        /// Точка расположения чертежа стержня в условном обозначении.
        /// </summary>
        public Point3d SketchRodPosition
        {
            get { return _ptSketchRodPosition; }
            internal set { _ptSketchRodPosition = value; }
        }
        /// <summary>
        /// Интервал распределения стержней армирования.
        /// </summary>
        public double Interval
        {
            get { return _rInterval; }
            internal set { _rInterval = value; }
        }
        /// <summary>
        /// Число стержней в распределении.
        /// </summary>
        public int RodsCount
        {
            get { return _nRodsCount; }
            internal set { _nRodsCount = value; }
        }
        /// <summary>
        /// Сортамент стержней.
        /// </summary>
        public string StandardName
        {
            get { return _sStandardName; }
            internal set { _sStandardName = value; }
        }
        /// <summary>
        /// Класс стержней.
        /// </summary>
        public string ClassName
        {
            get { return _sClassName; }
            internal set { _sClassName = value; }
        }
        /// <summary>
        /// Диаметр стержней.
        /// </summary>
        public double Diameter
        {
            get { return _rDiameter; }
            internal set { _rDiameter = value; }
        }
        /// <summary>
        /// Направление распределения стержней при вставке команды "распределение стержней ARM".
        /// </summary>
        public Vector3d Direction
        {
            get { return _vDirection; }
            internal set { _vDirection = value; }
        }
        /// <summary>
        /// Длины стержней в распределении.
        /// </summary>
        public List<double> RodLengths
        {
            get { return _arrRodLengths; }
            // The setter can replace the list, and nothing here stops a null value. The getter
            // returns the live list, not a copy.
            internal set { _arrRodLengths = value; }
        }

        #endregion


        #region Constractor

        /// <summary>
        /// Конструктор инициализации: устанавливает пустое значение данным.
        /// </summary>
        public DistributionData()
        {
            // A new instance starts disabled with zero interval, count and diameter, empty names
            // and an empty length list. Callers must check IsEnabled before using the other
            // values.
            _bEnabled = false;

            string sEmpty = "";
            // The default direction is the X axis rather than a zero vector, so the direction is
            // never zero-length until something else is assigned.
            Vector3d vDefDir = Vector3d.XAxis;
            Point3d ptDefault = Point3d.Origin;
            _ptSketchRodPosition = ptDefault;
            _rInterval = 0.0;
            _nRodsCount = 0;
            _sStandardName = sEmpty;
            _sClassName = sEmpty;
            _rDiameter = 0.0;
            _vDirection = vDefDir;
            // The list is created here, so RodLengths is never null unless an internal setter
            // assigns null.
            _arrRodLengths = new List<double>();
        }

        #endregion
    }
}
