using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace Pelvira.ReinforcementsObsolete
{
    /// <summary>
    /// Класс ConvertData предназначен для хранения данных команд конвертирования и конвертирования из устаревших элементов в обычные.
    /// </summary>
    public class ConvertData
    {
        #region Fields

        /// <summary>
        /// Список конвертированных стержней.
        /// </summary>
        private List<McOrfRod> _listRods;
        /// <summary>
        /// Список конвертированных точек.
        /// </summary>
        private List<McOrfDot> _listDots;
        /// <summary>
        /// Список конвертированных хомутов.
        /// </summary>
        private List<McOrfClamp> _listClamps;
        /// <summary>
        /// Список конвертированных сеток.
        /// </summary>
        private List<McOrfFrame> _listFrames;
        /// <summary>
        /// Список конвертированных распределений.
        /// </summary>
        private List<McOrfDistribution> _listDistributions;
        /// <summary>
        /// Список конвертированных зон.
        /// </summary>
        private List<McOrfZone> _listZones;
        /// <summary>
        /// Список конвертированных условных обозначений.
        /// </summary>
        private List<McOrfSchematicView> _listSchematicViews;
        /// <summary>
        /// Список конвертированных распределений.
        /// </summary>
        private List<McOrfDistributionZone> _listDistributionZones;
        /// <summary>
        /// Список конвертированных зон армирования.
        /// </summary>
        private List<McOrfReinforcedArea> _listReinforcedAreas;

        #endregion

        #region Property

        /// <summary>
        /// Список конвертированных стержней.
        /// </summary>
        public List<McOrfRod> Rods
        {
            get { return _listRods; }
            // Every list setter is internal and accepts null. TotalCount depends on none of them
            // being null.
            internal set { _listRods = value; }
        }

        /// <summary>
        /// Список конвертированных точек.
        /// </summary>
        public List<McOrfDot> Dots
        {
            get { return _listDots; }
            internal set { _listDots = value; }
        }

        /// <summary>
        /// Список конвертированных хомутов.
        /// </summary>
        public List<McOrfClamp> Clamps
        {
            get { return _listClamps; }
            internal set { _listClamps = value; }
        }

        /// <summary>
        /// Список конвертированных сеток.
        /// </summary>
        public List<McOrfFrame> Frames
        {
            get { return _listFrames; }
            internal set { _listFrames = value; }
        }

        /// <summary>
        /// Список конвертированных распределений.
        /// </summary>
        public List<McOrfDistribution> Distributions
        {
            get { return _listDistributions; }
            internal set { _listDistributions = value; }
        }

        /// <summary>
        /// Список конвертированных зон.
        /// </summary>
        public List<McOrfZone> Zones
        {
            get { return _listZones; }
            internal set { _listZones = value; }
        }

        /// <summary>
        /// Список конвертированных условных обозначений.
        /// </summary>
        public List<McOrfSchematicView> SchematicViews
        {
            get { return _listSchematicViews; }
            internal set { _listSchematicViews = value; }
        }

        /// <summary>
        /// Список конвертированных распределений.
        /// </summary>
        public List<McOrfDistributionZone> DistributionZones
        {
            get { return _listDistributionZones; }
            internal set { _listDistributionZones = value; }
        }

        /// <summary>
        /// Список конвертированных зон армирования.
        /// </summary>
        public List<McOrfReinforcedArea> ReinforcedAreas
        {
            get { return _listReinforcedAreas; }
            internal set { _listReinforcedAreas = value; }
        }


        /// <summary>
        /// Отдаёт общее число конвертированных объектов.
        /// </summary>
        public int TotalCount
        {
            // This sums all nine lists. It throws NullReferenceException if any list was set to
            // null. For example, 3 rods, 2 dots and 1 zone with the rest empty gives 6.
            get
            {
                int nRodsCount = Rods.Count;
                nRodsCount += Dots.Count;
                nRodsCount += Clamps.Count;
                nRodsCount += Frames.Count;
                nRodsCount += Distributions.Count;
                nRodsCount += Zones.Count;
                nRodsCount += SchematicViews.Count;
                nRodsCount += DistributionZones.Count;
                // DistributionZones and Distributions are counted separately, even though their
                // descriptions match, because they hold different types.
                nRodsCount += ReinforcedAreas.Count;

                return nRodsCount;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        internal ConvertData()
        {
            // Every list starts empty, so TotalCount is 0 right after construction.
            _listRods = new List<McOrfRod>();
            _listDots = new List<McOrfDot>();
            _listClamps = new List<McOrfClamp>();
            _listFrames = new List<McOrfFrame>();
            _listDistributions = new List<McOrfDistribution>();
            _listZones = new List<McOrfZone>();
            _listSchematicViews = new List<McOrfSchematicView>();
            _listDistributionZones = new List<McOrfDistributionZone>();
            _listReinforcedAreas = new List<McOrfReinforcedArea>();
        }
        #endregion
    }
}
