namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Astro units count plain clock time; Norma units count only working intervals of the
    /// calendar.
    /// </summary>
    public enum TaskDurationType
    {
        /// <summary>
        /// Астрономичческая секунда
        /// </summary>
        AstroSecond,
        /// <summary>
        /// Астрономичческая минута
        /// </summary>
        AstroMinute,
        /// <summary>
        /// Астрономичческий час
        /// </summary>
        AstroHour,
        /// <summary>
        /// Астрономическая сутки
        /// </summary>
        AstroDay,
        /// <summary>
        /// Астрономическая неделя
        /// </summary>
        AstroWeek,
        /// <summary>
        /// Рабочая секунда - только в рабочие интервалы
        /// </summary>
        NormaSecond,
        /// <summary>
        /// Рабочая минута - только в рабочие интервалы
        /// </summary>
        NormaMinute,
        /// <summary>
        /// Рабочий час - только в рабочие интервалы
        /// </summary>
        NormaHour,
        /// <summary>
        /// Рабочий день - только в рабочие дни и рабочие часы
        /// </summary>
        NormaDay,
        /// <summary>
        /// Рабочая неделя - только в рабочие интервалы
        /// </summary>
        NormaWeek,
        /// <summary>
        /// Норма месяц - только в рабочие интервалы
        /// </summary>
        NormaMonth,
        /// <summary>
        /// Норма квартал - только в рабочие интервалы
        /// </summary>
        NormaQuarter,
        /// <summary>
        /// Норма год - только в рабочие интервалы
        /// </summary>
        NormaYear
    }
}
