using System;
using System.Collections.Generic;

namespace McKM
{

    /// <summary>
    /// Класс варок по ГОСТ для СТ
    /// </summary>
    public class RfHardGridRestrictions : RfGridGostRestrictions
    {

        public RfHardGridRestrictions(RfGridInstance grid) : base(grid)
        {
        }

        /// <summary>
        /// Вернуть на основании чего сортируются варки
        /// </summary>
        public override RfGridGroup GetGridGroup()
        {
            return RfGridGroup.Hard;
        }

        /// <summary>
        /// Определить тип арматуры - раскладка или рабочая
        /// </summary>
        public override RfReinfType GetReinforcementType(RfGridDistribDirection dir)
        {
            RfGridType at = m_grid.GridType;

            // Only the heavy types are named. Any other type falls through to distribution in both
            // directions.
            if (at == RfGridType.HeavyBothWork)
                return RfReinfType.Work;
            else if (at == RfGridType.HeavyLenghtwiseWork &&
                dir == RfGridDistribDirection.Horizontal)
                return RfReinfType.Work;
            else if (at == RfGridType.HeavyCrosswiseWork &&
                dir == RfGridDistribDirection.Vertical)
                return RfReinfType.Work;
            return RfReinfType.Distrib;
        }

        /// <summary>
        /// Получить доступные классы арматуры
        /// </summary>
        public override List<RfBarGost> GetAvailableReinfStandards(RfGridDistribDirection dir)
        {
            List<RfBarGost> resultList = new List<RfBarGost>();

            // The base list is already narrowed by the standard and by the per-type diameter
            // range. The bounds below narrow it further against the diameter already chosen in the
            // other direction.
            List<RfBarGost> list = base.GetAvailableReinfStandards(dir);
            double min = GetMinDiameterBySecondDiameter(dir);
            double max = GetMaxDiameterBySecondDiameter(dir);

            foreach (RfBarGost gost in list)
            {
                gost.FilterByMinDiameter(min);
                gost.FilterByMaxDiameter(max);
                // A standard left with no diameters after both filters is dropped, so the result
                // may be empty.
                if (!gost.IsEmply)
                    resultList.Add(gost);
            }

            return resultList;
        }

        /// <summary>
        /// Получить минимальный диаметр арматуры
        /// в зависимости от диаметра в другом направлении
        /// </summary>
        private double GetMinDiameterBySecondDiameter(RfGridDistribDirection dir)
        {
            RfGridType gridType = m_grid.GridType;
            RfGridDistribDirection otherDir = dir == RfGridDistribDirection.Horizontal
                ? RfGridDistribDirection.Vertical : RfGridDistribDirection.Horizontal;
            double otherDiam = m_grid.GetBarDiameter(otherDir);

            if (dir == RfGridDistribDirection.Horizontal)
            {
                // Horizontal bars on these types may not be thinner than the vertical ones. On the
                // crosswise type they may go down to a quarter of the vertical diameter, e.g. a
                // vertical bar of 20 allows 5.
                if (gridType == RfGridType.HeavyLenghtwiseWork ||
                    gridType == RfGridType.HeavyBothWork)
                    return otherDiam;
                else if (gridType == RfGridType.HeavyCrosswiseWork)
                    return otherDiam * 0.25;
            }
            else if (dir == RfGridDistribDirection.Vertical)
            {
                if (gridType == RfGridType.HeavyLenghtwiseWork ||
                    gridType == RfGridType.HeavyBothWork)
                    return otherDiam * 0.25;
                else if (gridType == RfGridType.HeavyCrosswiseWork)
                    return otherDiam;
            }
            // A direction or type not listed sets no lower bound.
            return 0;
        }

        /// <summary>
        /// Получить максимальный диаметр арматуры
        /// в зависимости от диаметра в другом направлении
        /// </summary>
        private double GetMaxDiameterBySecondDiameter(RfGridDistribDirection dir)
        {
            RfGridType gridType = m_grid.GridType;
            RfGridDistribDirection otherDir = dir == RfGridDistribDirection.Horizontal
                ? RfGridDistribDirection.Vertical : RfGridDistribDirection.Horizontal;
            double otherDiam = m_grid.GetBarDiameter(otherDir);

            if (dir == RfGridDistribDirection.Horizontal)
            {
                // This mirrors the minimum rule: the diameter ratio between the directions is held
                // between 1 and 4.
                if (gridType == RfGridType.HeavyLenghtwiseWork ||
                    gridType == RfGridType.HeavyBothWork)
                    return otherDiam * 4;
                else if (gridType == RfGridType.HeavyCrosswiseWork)
                    return otherDiam;
            }
            else if (dir == RfGridDistribDirection.Vertical)
            {
                if (gridType == RfGridType.HeavyLenghtwiseWork ||
                    gridType == RfGridType.HeavyBothWork)
                    return otherDiam;
                else if (gridType == RfGridType.HeavyCrosswiseWork)
                    return otherDiam * 4;
            }
            // With no rule for the type there is no upper bound, so the max filter removes
            // nothing.
            return double.MaxValue;
        }

        /// <summary>
        /// Получить ближайший к заданному отступ
        /// </summary>
        public override double GetNearestOffset(RfGridDistribDirection dir, double rOffset)
        {
            //для сварных сеток шаг кратен 25
            // ммм дело в том, что шаг кратен 25 и в вертикальной и гориз для всех
            // кроме вариантов варок установленных стандартом.
            // для них верикальный шаг кратен 25 а гориз может быть и не кратен

          

            if (Pelvira.Util.FLT(rOffset, 25))
                return 25;
            // For this type the horizontal offset is kept as entered, unlike the
            // other heavy types, which snap to a multiple of 25.
            if (m_grid.GridType == RfGridType.HeavyLenghtwiseWork && dir == RfGridDistribDirection.Horizontal)
            {
                return rOffset;
            }

            // Rounds to the nearest multiple of 25, e.g. 112 gives 4.48 and so 100, while 113
            // gives 4.52 and so 125. Values under 25 were already clamped to 25 above.
            return Math.Round(rOffset / 25) * 25;
        }
    }
}
