/*
 * Holds the GOST limits for one welded grid: the allowed bar diameters and lengths, the offsets,
 * the steps and the additional intervals, each stored separately for horizontal and vertical bars.
 * The constructor fills all of them once from the grid's GridType through the switch in
 * InitializeRestrictions. The query methods then pick the horizontal or vertical set by direction
 * and either return it or snap a requested value to it. GetAvailableReinfStandards combines these
 * diameter limits with the grid's GOST record to list the usable bar standards. Subclasses supply
 * the grid group and the work/distribution bar role, and may override the offset and step rules.
 */
using System;
using System.Collections.Generic;

namespace McKM
{
    /// <summary>
    /// Родительский класс для классов содержащих основные ограничения для варок по ГОСТ
    /// </summary>
    public abstract class RfGridGostRestrictions
    {
        /// <summary>
        /// The grid whose type, standard and bars drive every query; subclasses read it directly to
        /// make type- and direction-dependent choices.
        /// </summary>
        public readonly RfGridInstance m_grid;

        /// <summary>
        /// Получить минимальный диаметр для горизонтальной арматуры
        /// </summary>
        public double HorzMinDiameter { private set; get; }

        /// <summary>
        /// Получить максимальный диаметр для горизонтальной арматуры
        /// </summary>
        public double HorzMaxDiameter { private set; get; }

        /// <summary>
        /// Получить минимальный диаметр для вертикальной арматуры
        /// </summary>
        public double VertMinDiameter { private set; get; }

        /// <summary>
        /// Получить максимальный диаметр для вертикальной арматуры
        /// </summary>
        public double VertMaxDiameter { private set; get; }

        /// <summary>
        /// Получить минимальную длину для горизонтальной арматуры
        /// </summary>
        public double HorzMinLength { private set; get; }

        /// <summary>
        /// Получить максимальную длину для горизонтальной арматуры
        /// </summary>
        public double HorzMaxLength { private set; get; }

        /// <summary>
        /// Получить минимальную длину для вертикальной арматуры
        /// </summary>
        public double VertMinLength { private set; get; }

        /// <summary>
        /// Получить максимальную длину для вертикальной арматуры
        /// </summary>
        public double VertMaxLength { private set; get; }

        /// <summary>
        /// Получить отступы для горизонтальной арматуры
        /// </summary>
        public double[] HorzIndents { private set; get; }

        /// <summary>
        /// Получить отступы для вертикальной арматуры
        /// </summary>
        public double[] VertIndents { private set; get; }

        /// <summary>
        /// Получить доступные горизонтальные шаги
        /// </summary>
        public double[] HorzSteps { private set; get; }

        /// <summary>
        /// Получить доступные вертикальные шаги
        /// </summary>
        public double[] VertSteps { private set; get; }

        /// <summary>
        /// Получить доступные горизонтальные дополнительные интервалы
        /// </summary>
        public double[] HorzReducedIntervals { private set; get; }

        /// <summary>
        /// Получить доступные вертикальные дополнительные интервалы
        /// </summary>
        public double[] VertReducedIntervals { private set; get; }

        /// <summary>
        /// Every limit is set once, from the grid type at construction; nothing in this class
        /// recomputes them later.
        /// </summary>
        public RfGridGostRestrictions(RfGridInstance grid)
        {
            m_grid = grid;

            // Runs before any derived constructor body, so the overrides can rely on the limits
            // being set, while the grid type that chose them is the one read here.
            InitializeRestrictions(grid.GridType);
        }

        /// <summary>
        /// Вернуть на основании чего сортируются варки
        /// </summary>
        public abstract RfGridGroup GetGridGroup();

        /// <summary>
        /// Определить тип арматуры - раскладка или рабочая
        /// </summary>
        public abstract RfReinfType GetReinforcementType(RfGridDistribDirection dir);

        /// <summary>
        /// Задать ограничения
        /// </summary>
        protected void InitializeRestrictions(double rVertMinDiameter, double rVertMaxDiameter,
            double rHorzMinDiameter, double rHorzMaxDiameter, double rVertMinLength,
            double rVertMaxLength, double rHorzMinLength, double rHorzMaxLength,
            double[] arrVertIndents, double[] arrHorzIndents, double[] arrVertIntervals,
            double[] arrHorzIntervals, double[] arrVertReducedIntervals,
            double[] arrHorzReducedIntervals)
        {
            // The parameters list vertical values before horizontal ones, and the property names
            // put Horz first, so a swapped argument silently gives the wrong direction its limits.
            VertMinDiameter = rVertMinDiameter;
            VertMaxDiameter = rVertMaxDiameter;

            HorzMinDiameter = rHorzMinDiameter;
            HorzMaxDiameter = rHorzMaxDiameter;

            VertMinLength = rVertMinLength;
            VertMaxLength = rVertMaxLength;

            HorzMinLength = rHorzMinLength;
            HorzMaxLength = rHorzMaxLength;

            VertIndents = arrVertIndents;
            HorzIndents = arrHorzIndents;

            VertSteps = arrVertIntervals;
            HorzSteps = arrHorzIntervals;

            VertReducedIntervals = arrVertReducedIntervals;
            HorzReducedIntervals = arrHorzReducedIntervals;
        }

        /// <summary>
        /// Инициализация ограничений для определенного типа арматуры
        /// </summary>
        /// <param name="gt"></param>
        protected void InitializeRestrictions(RfGridType gt)
        {
            // Each case passes, in order: vertical and horizontal min/max diameter, vertical and
            // horizontal min/max length, and then vertical/horizontal indents, steps and reduced
            // intervals. Every case passes null for the vertical indents.
            switch (gt)
            {
                case RfGridType.HeavyLenghtwiseWork:
                    {
                        // For example, this gives vertical bars 6–16 diameter and 850–11500
                        // length, horizontal bars 12–40 diameter and 650–3050 length, horizontal
                        // indent 25, vertical steps 300/600, horizontal steps 100/200/300, and
                        // vertical reduced intervals from −300 to 300 in steps of 100.
                        InitializeRestrictions(6, 16, 12, 40, 850, 11500, 650, 3050,
                            null, new[]
                            {
                            25.0
                            },
                            new[]
                            {
                                300.0, 600.0
                            },
                            new[]
                            {
                                100.0, 200.0, 300.0
                            },
                            new[]
                            {
                                -300.0, -200.0, -100.0, 0.0, 100.0, 200.0, 300.0
                            },
                            new[]
                            {
                                0.0
                            });
                        break;
                    }
                case RfGridType.HeavyBothWork:
                    {
                        InitializeRestrictions(6, 16, 12, 25, 850, 5950, 650, 3050,
                            null, null, new[]
                            {
                            200.0
                            },
                            new[]
                            {
                                200.0
                            },
                            new[]
                            {
                                0.0   
                            },
                            new[]
                            {
                                0.0
                            });
                        break;
                    }
                case RfGridType.HeavyCrosswiseWork:
                    {
                        InitializeRestrictions(12, 25, 6, 16, 850, 6250, 850, 3050,
                            null, null, new[]
                            {
                            100.0, 200.0, 300.0
                            },
                            new[]
                            {
                                200.0, 400.0
                            },
                            new[]
                            {
                                0.0
                            },
                            new[]
                            {
                                0.0
                            });
                        break;
                    }
                case RfGridType.Light:
                    {
                        // The light types pass null reduced intervals; RfLightGridRestrictions
                        // builds its additional steps from the grid's distribution instead of
                        // reading these fields.
                        InitializeRestrictions(3, 10, 3, 10, 850, 11500, 650, 3800,
                            null, new[]
                            {
                            15.0, 20.0, 25.0, 30.0, 50.0, 75.0, 100.0
                            },
                            new[]
                            {
                                75.0, 100.0, 125.0, 150.0, 175.0, 200.0, 250.0, 300.0, 400.0
                            },
                            new[]
                            {
                                100.0, 150.0, 200.0, 300.0, 400.0, 500.0
                            },
                            null,
                            null);
                        break;
                    }
                case RfGridType.LightOffset:
                    {
                        InitializeRestrictions(5, 10, 3, 5, 3950, 11500, 650, 3800,
                            null, new[]
                            {
                            25.0
                            },
                            new[]
                            {
                                75.0, 100.0, 125.0, 150.0, 175.0, 200.0, 250.0, 300.0, 400.0
                            },
                            new[]
                            {
                                100.0, 150.0, 200.0, 300.0, 400.0, 500.0
                            },
                            null,
                            null);
                        break;
                    }
                default:
                    {
                        // Unknown types get an unbounded range from 0 to double.MaxValue, so the
                        // diameter clamps below leave the GOST range unchanged, and every array is
                        // null.
                        var max = double.MaxValue;
                        var min = 0;

                        InitializeRestrictions(min, max, min, max, min, max, min, max,
                            null, null, null, null, null, null);
                        break;
                    }
            }
        }

        /// <summary>
        /// Получить доступные классы арматуры
        /// </summary>
        public virtual List<RfBarGost> GetAvailableReinfStandards(RfGridDistribDirection dir)
        {
            // A grid standard with no GOST record yields an empty list rather than null, so
            // callers can iterate without checking.
            if (!RfGridGost.TryGetGost(m_grid.Standard, out RfGridGost gostList))
                return new List<RfBarGost>(0);

            // Narrows the GOST record to the bar role for this direction, then to the subclass's
            // grid group and to this grid type, before the diameter range is taken from it.
            gostList.FilterByReinforcementType(GetReinforcementType(dir));
            gostList.FilterByGroup(GetGridGroup());
            gostList.FilterByGridType(m_grid.GridType);

            gostList.GetMinDiameter(out double min);
            gostList.GetMaxDiameter(out double max);

            // Intersects the GOST diameter range with this grid type's own limits. For example, a
            // GOST range of 10–32 and HeavyLenghtwiseWork horizontal limits of 12–40 give 12–32.
            min = Math.Max(min, dir == RfGridDistribDirection.Horizontal ? HorzMinDiameter : VertMinDiameter);
            max = Math.Min(max, dir == RfGridDistribDirection.Horizontal ? HorzMaxDiameter : VertMaxDiameter);

            // Each class allowed by the filtered record is expanded to its bar standard. Standards
            // with no diameters left inside the range are dropped.
            List<RfBarGost> list = RfBarGost.GetGostsByClasses(gostList.GetClasses());
            List<RfBarGost> resultList = new List<RfBarGost>();

            foreach (RfBarGost bg in list)
            {
                bg.FilterByMinDiameter(min);
                bg.FilterByMaxDiameter(max);
                if (!bg.IsEmply)
                    resultList.Add(bg);
            }

            return resultList;
        }

        /// <summary>
        /// Получить доступные шаги
        /// </summary>
        public double[] GetAvailableSteps(RfGridDistribDirection dir)
        {
            return dir == RfGridDistribDirection.Horizontal ? HorzSteps : VertSteps;
        }

        /// <summary>
        /// Получить ближайший к заданному шагу
        /// </summary>
        public double GetNearestStep(RfGridDistribDirection dir, double rStep)
        {
            // Reads the fields directly, unlike GetNearestAdditionalStep, so an override of
            // GetAvailableSteps would not affect it.
            return (dir == RfGridDistribDirection.Horizontal ? HorzSteps : VertSteps).GetNearestValue(rStep);
        }

        /// <summary>
        /// Получить доступные отступы
        /// </summary>
        public double[] GetAvailableOffsets(RfGridDistribDirection dir)
        {
            // Returns null for Vertical in every case, since no grid type sets vertical indents.
            return dir == RfGridDistribDirection.Horizontal ? HorzIndents : VertIndents;
        }

        /// <summary>
        /// Получить ближайший к заданному отступ
        /// </summary>
        public virtual double GetNearestOffset(RfGridDistribDirection dir, double rOffset)
        {
            // The default just rounds to a whole number. Math.Round uses banker's rounding, so 2.5
            // gives 2 and 3.5 gives 4.
            return Math.Round(rOffset);
        }

        /// <summary>
        /// Вадаибильные дополнительные шаги
        /// </summary>
        public virtual double[] GetAvailableAdditionalSteps(RfGridDistribDirection dir)
        {
            // Virtual so that a subclass can generate the values from the grid instead of using
            // the fixed arrays.
            return dir == RfGridDistribDirection.Horizontal ? HorzReducedIntervals : VertReducedIntervals;
        }

        /// <summary>
        /// Вадаибильные дополнительные шаги
        /// </summary>
        public double GetNearestAdditionalStep(RfGridDistribDirection dir, double rAddStep)
        {
            // Goes through the virtual getter, so a subclass's generated list is the one snapped
            // against.
            return GetAvailableAdditionalSteps(dir).GetNearestValue(rAddStep);
        }

        /// <summary>
        /// Получить ближайшее вертикальное смещение
        /// </summary>
        public virtual double GetNearestVerticalOffset(double rDistribOffset)
        {
            // Default of no vertical shift; RfLightGridRestrictions overrides it for offset light
            // grids.
            return 0;
        }
    }
}
