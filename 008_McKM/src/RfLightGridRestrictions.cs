/*
 * Specialises the GOST restrictions for light grids: horizontal bars count as working bars and
 * vertical bars as distribution bars. It clamps the vertical shift of offset grids to a fraction
 * of the grid width and snaps offsets to allowed values. It also builds the additional-step list
 * from the grid's current distribution instead of from the fixed tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
    /// <summary>
    /// Класс низкоуглеродистых соток
    /// </summary>
    public class RfLightGridRestrictions : RfGridGostRestrictions
    {
        public RfLightGridRestrictions(RfGridInstance grid) : base(grid)
        {
        }

        /// <summary>
        /// Вернуть на основании чего сортируются варки
        /// </summary>
        public override RfGridGroup GetGridGroup()
        {
            return RfGridGroup.Light;
        }

        /// <summary>
        /// Определить тип арматуры - раскладка или рабочая
        /// </summary>
        public override RfReinfType GetReinforcementType(RfGridDistribDirection dir)
        {
            if (dir == RfGridDistribDirection.Horizontal)
                return RfReinfType.Work;
            return RfReinfType.Distrib;
        }

        /// <summary>
        /// Получить ближайшее вертикальное смещение
        /// </summary>
        public override double GetNearestVerticalOffset(double rDistribOffset)
        {

            
            // Plain Light grids have no shift; only the other type handled here, LightOffset,
            // reaches the clamp below.
            if (m_grid.GridType == RfGridType.Light)
            {
                return 0;
            }

            // The magnitude is held between 5% and 7.5% of the width. For example, with width 2000
            // an input of −80 becomes −100 and an input of 200 becomes 150.
            double width = m_grid.Width;
            double min = 0.05 * width;
            double max = 0.075 * width;

            double offset = Math.Abs(rDistribOffset);

            if (Pelvira.Util.FLT(offset, min))
                offset = min;

            if (Pelvira.Util.FGT(offset, max))
                offset = max;

            // The sign of the input is kept; a zero input is treated as positive, so with width
            // 2000 it returns +100.
            if (Pelvira.Util.FLT(rDistribOffset, 0))
                return -offset;

            return offset;
        }

        /// <summary>
        /// Получить ближайший к заданному отступ
        /// </summary>
        public override double GetNearestOffset(RfGridDistribDirection dir, double rOffset)
        {
            // Vertical offsets are clamped to 25–200 and then rounded to a multiple of 5. For
            // example, 63 gives 65, and 62.5 gives 60 because Math.Round rounds 12.5 to even.
            if (dir == RfGridDistribDirection.Vertical)
            {
                if (Pelvira.Util.FLT(rOffset, 25)) return 25;
                if (Pelvira.Util.FGT(rOffset, 200)) return 200;
                return Math.Round(rOffset / 5) * 5;
            }
            // вообще это фигня, нужна эта функция из-за индентов
            return HorzIndents.GetNearestValue(rOffset);
        }
 
        /// <summary>
        /// Вадаибильные дополнительные шаги
        /// </summary>
        public override double[] GetAvailableAdditionalSteps(RfGridDistribDirection dir)
        {
            // Without a distribution in this direction there are no additional steps, and null is
            // returned instead of an empty array.
            RfGridInstance.InnerDistribution distr = m_grid.GetDistribution(dir);
            if (distr == null)
                return null;
            List<double> arr = new List<double>();

            int startStep = 50;
            int maxStep = 250;
            // Horizontal steps stop below the distribution's step length, truncated to an int. A
            // step of 150 gives ±50 to ±140, and a step of 50 or less leaves only 0.
            if (dir == RfGridDistribDirection.Horizontal)
                maxStep = (int) distr.StepLength;

            arr.Add(0);

            // Builds the values 0 and ±50, ±60, … below maxStep. Vertically that is ±50 to ±240,
            // 41 values in all.
            for (int i = startStep; i < maxStep; i += 10)
            {
                arr.Add(i);
                arr.Add(-i);
            }
            // The list is built as 0, 50, −50, 60, −60, …, so it is sorted into ascending order
            // before being returned.
            return arr.OrderBy(s => s).ToArray();
        }
    }
}
