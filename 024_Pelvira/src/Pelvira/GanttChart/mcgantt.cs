/*
 * Plain data classes that describe a Gantt schedule: jobs, dependency links between jobs,
 * calculation variants that hold link lists, and calendars built from weeks, days and time
 * periods. They also include bags of action arguments, chart layout values and conversion
 * parameters. They nest by containment: project data holds variants and calendars, a calendar
 * holds weeks and named exception days, a week holds days, and a day holds periods. Jobs and links
 * refer to other jobs only by uint id, and every id field defaults to 0. Apart from the calendar's
 * quarter and year day counts, which are derived from days per month, no member computes or
 * validates anything.
 */
using System;

namespace Pelvira.GanttChart
{
    /// <summary>
    /// Описывает зависимость одной работы от другой
    /// </summary>
    public class McNetScheduleDepend
    {
        /// <summary>
        /// A link names both jobs only by id, so it can be built and kept even when no job with
        /// that id exists; nothing in these types resolves an id to a job object.
        /// </summary>
        uint           _idFrom;         //id зависимой работы
        uint           _idTo;           //id от которой зависят
        McNetGanttJobDependenceType  _type;           //тип зависимости
        /// <summary>
        /// The delay number has no unit of its own: its meaning depends on _delayDurationType, so
        /// the same value under two unit types describes two different delays.
        /// </summary>
        double         _delayDuration;  //задержка
        McNetGanttJobDurationType _delayDurationType;//тип единиц задержки

        #region Конструкторы
        /// <summary>
        /// All five values are stored as given, so equal ids, ids of absent jobs and negative or
        /// fractional delays are all accepted.
        /// </summary>
        public McNetScheduleDepend(uint indexFrom, uint indexTo, McNetGanttJobDependenceType type, double delayDuration, McNetGanttJobDurationType delayDurationType)
        {
            _idFrom = indexFrom;
            _idTo = indexTo;
            _type = type;
            _delayDuration = delayDuration;
            _delayDurationType = delayDurationType;
        }

        /// <summary>
        /// The defaults describe a finish-to-start link with zero delay in NormaDay units between
        /// ids 0 and 0; the ids stay 0 until they are set through IdFrom and IdTo.
        /// </summary>
        public McNetScheduleDepend()
        {
            _idFrom = 0;
            _idTo = 0;
            _type = McNetGanttJobDependenceType.FinishStart;
            _delayDuration = 0;
            _delayDurationType = McNetGanttJobDurationType.NormaDay;
        }
        #endregion

        /// <summary>
        /// id зависимой работы
        /// </summary>
        public uint IdFrom //id зависимой работы
        {
            get { return _idFrom; }
            set { _idFrom = value; }
        }

        /// <summary>
        /// id от которой зависит
        /// </summary>
        public uint IdTo
        {
            get { return _idTo; }
            set { _idTo = value; }
        }

        /// <summary>
        /// тип зависимости
        /// </summary>
        public McNetGanttJobDependenceType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// задержка зависимости
        /// </summary>
        public double DelayDuration  //задержка
        {
            get { return _delayDuration; }
            set { _delayDuration = value; }
        }

        /// <summary>
        /// тип единиц задержки
        /// </summary>
        public McNetGanttJobDurationType DelayDurationType //тип единиц задержки
        {
            get { return _delayDurationType; }
            set { _delayDurationType = value; }
        }
    }

    /// <summary>
    /// Описывает вариант работ
    /// </summary>
    public class McNetScheduleVariant
    {
        string _name;
        DateTime _date;
        System.Collections.Generic.List<McNetScheduleDepend> _depends;//зависимости между работами
        string _calendarName;

        #region Конструкторы
        /// <summary>
        /// The dependency list is kept by reference, not copied, so later changes through Depends
        /// also appear in the caller's list and the reverse. A null argument leaves Depends
        /// returning null, and Depends has no setter to replace it.
        /// </summary>
        public McNetScheduleVariant(string name, DateTime date, System.Collections.Generic.List<McNetScheduleDepend> depends, string calendarName)
        {
            _name = name;
            _date = date;
            _depends = depends;
            _calendarName = calendarName;
        }

        /// <summary>
        /// Starting with an empty dependency list keeps Depends non-null for objects made this way;
        /// the name and calendar name start null and Date starts at DateTime.MinValue.
        /// </summary>
        public McNetScheduleVariant()
        {
            _name = null;
            _date = DateTime.MinValue;
            _depends = new System.Collections.Generic.List<McNetScheduleDepend>();
            _calendarName = null;
        }
        #endregion

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        /// <summary>
        /// зависимости между работами
        /// </summary>
        public System.Collections.Generic.List<McNetScheduleDepend> Depends
        {
            // With no setter, the list can only be changed in place, for example through
            // Depends.Add; the list object itself is fixed once a constructor has run.
            get { return _depends; }
        }

        /// <summary>
        /// The calendar is referenced only by its name string; nothing in this class looks the name
        /// up among McNetScheduleCalendar objects or checks that it matches one.
        /// </summary>
        public string CalendarName
        {
            get { return _calendarName; }
            set { _calendarName = value; }
        }
    }

    /// <summary>
    /// Описывает период
    /// </summary>
    public class McNetSchedulePeriod
    {
        DateTime _timeFrom;
        DateTime _timeTo;

        #region Конструкторы
        /// <summary>
        /// Bounds are stored as given, so a period whose TimeFrom is later than TimeTo is accepted
        /// and kept unchanged.
        /// </summary>
        public McNetSchedulePeriod(DateTime timeFrom, DateTime timeTo)
        {
            _timeFrom = timeFrom;
            _timeTo = timeTo;
        }
        public McNetSchedulePeriod()
        {
            // Setting both bounds to DateTime.MinValue gives a zero-length period.
            _timeFrom = DateTime.MinValue;
            _timeTo = DateTime.MinValue;
        }
        #endregion

        public DateTime TimeFrom
        {
            get { return _timeFrom; }
            set { _timeFrom = value; }
        }

        public DateTime TimeTo
        {
            get { return _timeTo; }
            set { _timeTo = value; }
        }
    }

    /// <summary>
    /// Описывает день календаря
    /// </summary>
    public class McNetScheduleWeekDay
    {
        int _index;
        int _dayOfweek;
        string _name;
        DateTime _date;
        System.Collections.Generic.List<McNetSchedulePeriod> _periods;

        #region Конструкторы
        /// <summary>
        /// The periods argument is copied into a new list, so later changes to the caller's list do
        /// not show in Periods, while the McNetSchedulePeriod objects inside are shared. A null
        /// argument makes the List copy constructor throw ArgumentNullException. Index is not a
        /// parameter and starts at 0.
        /// </summary>
        public McNetScheduleWeekDay(string name, int dayOfWeek, DateTime date, System.Collections.Generic.List<McNetSchedulePeriod> periods)
        {
            _index = 0;
            _name = name;
            _dayOfweek = dayOfWeek;
            _date = date;
            _periods = new System.Collections.Generic.List<McNetSchedulePeriod>(periods);
        }
        /// <summary>
        /// Needs no list and starts Periods empty; DayOfWeek starts at 7 here, while Index starts
        /// at 0 as in the other constructor.
        /// </summary>
        public McNetScheduleWeekDay()
        {
            _index = 0;
            _dayOfweek = 7;
            _name = null;
            _date = DateTime.MinValue;
            _periods = new System.Collections.Generic.List<McNetSchedulePeriod>();
        }
        #endregion

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// DayOfWeek is a plain int with no range check, so any value, including the default 7, is
        /// stored and read back unchanged.
        /// </summary>
        public int DayOfWeek
        {
            get { return _dayOfweek; }
            set { _dayOfweek = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        /// <summary>
        /// Periods has no setter, so periods are added or removed on the returned list, which is
        /// always the one created by a constructor.
        /// </summary>
        public System.Collections.Generic.List<McNetSchedulePeriod> Periods
        {
            get { return _periods; }
        }
    }

    /// <summary>
    /// Описывает неделю календаря
    /// </summary>
    public class McNetScheduleWeek
    {
        int _index;
        string _name;
        bool _isDefault;
        DateTime _dateFrom;
        DateTime _dateTo;
        System.Collections.Generic.List<McNetScheduleWeekDay> _days;

        #region Контсруткуры
        /// <summary>
        /// Unlike McNetScheduleWeekDay, this constructor keeps the caller's day list by reference,
        /// so both sides see the same additions and removals; a null days argument leaves Days
        /// returning null.
        /// </summary>
        public McNetScheduleWeek(string name, bool isDefault, DateTime dateFrom, DateTime dateTo, System.Collections.Generic.List<McNetScheduleWeekDay> days)
        {
            _index = 0;
            _name = name;
            _isDefault = isDefault;
            _dateFrom = dateFrom;
            _dateTo = dateTo;
            _days = days;
        }
        /// <summary>
        /// Same as the previous constructor but with a fresh empty day list, so Days is non-null.
        /// </summary>
        public McNetScheduleWeek(string name, bool isDefault, DateTime dateFrom, DateTime dateTo)
        {
            _index = 0;
            _name = name;
            _isDefault = isDefault;
            _dateFrom = dateFrom;
            _dateTo = dateTo;
            _days = new System.Collections.Generic.List<McNetScheduleWeekDay>();
        }
        /// <summary>
        /// Defaults: null name, not marked default, both dates at DateTime.MinValue, and an empty
        /// day list.
        /// </summary>
        public McNetScheduleWeek()
        {
            _index = 0;
            _name = null;
            _isDefault = false;
            _dateFrom = DateTime.MinValue;
            _dateTo = DateTime.MinValue;
            _days = new System.Collections.Generic.List<McNetScheduleWeekDay>();
        }
        #endregion

        /// <summary>
        /// Every constructor sets Index to 0; only this setter changes it.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// IsDefault is a plain flag; nothing here keeps at most one week per calendar marked as
        /// default.
        /// </summary>
        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }

        /// <summary>
        /// DateFrom and DateTo have independent setters with no ordering check, so DateFrom may end
        /// up after DateTo.
        /// </summary>
        public DateTime DateFrom
        {
            get { return _dateFrom; }
            set { _dateFrom = value; }
        }

        public DateTime DateTo
        {
            get { return _dateTo; }
            set { _dateTo = value; }
        }

        /// <summary>
        /// Days has no setter; the list is the one passed to or created by the constructor, and it
        /// is edited in place.
        /// </summary>
        public System.Collections.Generic.List<McNetScheduleWeekDay> Days
        {
            get { return _days; }
        }
    }

    /// <summary>
    /// Описывает календарь
    /// </summary>
    public class McNetScheduleCalendar
    {
        string _name;
        System.Collections.Generic.List<McNetScheduleWeek> _weeks;
        System.Collections.Generic.List<McNetScheduleWeekDay> _days; //Named Exceptions (Именованных исключений)
        int _hoursInDay;
        int _daysInWeek;
        int _daysInMonth;

        #region Конструкторы
        /// <summary>
        /// Both lists are stored by reference without copying, and the three counts are stored
        /// without checks, so zero or negative values are kept and flow straight into DaysInQuarter
        /// and DaysInYear.
        /// </summary>
        public McNetScheduleCalendar(string name, System.Collections.Generic.List<McNetScheduleWeek> weeks,
            System.Collections.Generic.List<McNetScheduleWeekDay> days, int hoursInDay, int daysInWeek, int daysInMonth)
        {
            _name = name;
            _weeks = weeks;
            _days = days;
            _hoursInDay = hoursInDay;
            _daysInWeek = daysInWeek;
            _daysInMonth = daysInMonth;
        }
        /// <summary>
        /// All counts start at 0, so DaysInQuarter and DaysInYear read 0 until DaysInMonth is set;
        /// both lists start empty.
        /// </summary>
        public McNetScheduleCalendar()
        {
            _name = null;
            _weeks = new System.Collections.Generic.List<McNetScheduleWeek>();
            _days = new System.Collections.Generic.List<McNetScheduleWeekDay>();
            _hoursInDay = 0;
            _daysInWeek = 0;
            _daysInMonth = 0;
        }
        #endregion

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Weeks and Days return the stored lists and have no setters, so edits go through the
        /// returned lists.
        /// </summary>
        public System.Collections.Generic.List<McNetScheduleWeek> Weeks
        {
            get { return _weeks; }
        }

        public System.Collections.Generic.List<McNetScheduleWeekDay> Days
        {
            get { return _days; }
        }

        public int HoursInDay
        {
            get { return _hoursInDay; }
            set { _hoursInDay = value; }
        }

        public int DaysInWeek
        {
            get { return _daysInWeek; }
            set { _daysInWeek = value; }
        }

        public int DaysInMonth
        {
            get { return _daysInMonth; }
            set { _daysInMonth = value; }
        }

        /// <summary>
        /// Computed on each read from DaysInMonth, so it follows later changes: DaysInMonth = 20
        /// gives 20 * 3 = 60. Values of DaysInMonth above int.MaxValue / 3 wrap around in the
        /// default unchecked context.
        /// </summary>
        public int DaysInQuarter
        {
            get { return _daysInMonth * 3; }
        }

        /// <summary>
        /// Also derived only from DaysInMonth, as twelve months: DaysInMonth = 20 gives 240.
        /// DaysInWeek and the stored weeks play no part. Values above int.MaxValue / 12 wrap around
        /// in the default unchecked context.
        /// </summary>
        public int DaysInYear
        {
            get { return _daysInMonth * 12; }
        }
    }

    /// <summary>
    /// Описывает работу
    /// </summary>
    public class McNetScheduleJob
    {
        uint _id;                            //номер работы, по умолчанию задаётся программой
        uint _parentId;                      //номер родителя, по умолчанию задаётся программой
        System.Collections.Generic.List<uint> _childIds;      //номера дочерних работ, по умолчанию задаётся программой
        int _index;                          //индекс работы, по умолчанию задаётся программой. Может перевычислиться автоматически.
        string _name;                        //название работы
        DateTime _start;                     //дата старта работы
        DateTime _finish;                    //дата завершения работы
        double _completed;                   //процент выполнения
        McNetGanttJobSchedulingType _schedulingType; //Тип расчета работы (автоматический, ручной)
        string _path;                        //возвращает или задает путь к работе 
        bool _isComposite;                   //является ли работа обощающей.
        double _duration;                    //Реальная продолжительность
        McNetGanttJobDurationType _durationType;     //Тип единиц измерения времени

        /// <summary>
        /// Index starts at -1, while Id, ParentId, Completed and Duration start at 0. Both dates
        /// start at DateTime.MinValue, scheduling starts at Auto, the duration unit is NormaDay,
        /// and the child list starts empty.
        /// </summary>
        public McNetScheduleJob()
        {
            _id = 0;
            _parentId = 0;
            _childIds = new System.Collections.Generic.List<uint>();
            _index = -1;
            _name = null;
            _start = DateTime.MinValue;
            _finish = DateTime.MinValue;
            _completed = 0;
            _schedulingType = McNetGanttJobSchedulingType.Auto;
            _duration = 0;
            _durationType = McNetGanttJobDurationType.NormaDay;
        }

        /// <summary>
        /// номер работы, по умолчанию задаётся программой
        /// </summary>
        public uint Id
        {
            set
            {
                _id = value;
            }
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// номер родителя, по умолчанию задаётся программой
        /// </summary>
        public uint ParentId
        {
            set
            {
                _parentId = value;
            }
            get
            {
                return _parentId;
            }
        }

        /// <summary>
        /// номера дочерних работ, по умолчанию задаётся программой
        /// </summary>
        public System.Collections.Generic.List<uint> ChildIds
        {
            // The setter replaces the whole list, so a null value makes ChildIds return null;
            // nothing here ties these ids to the ParentId of other jobs.
            set
            {
                _childIds = value;
            }
            get
            {
                return _childIds;
            }
        }

        /// <summary>
        /// индекс работы, по умолчанию задаётся программой. Может перевычислиться автоматически.
        /// </summary>
        public int Index
        {
            // Index is stored as given; this class does not recompute it.
            set
            {
                _index = value;
            }
            get
            {
                return _index;
            }
        }

        /// <summary>
        /// название работы
        /// </summary>
        public string Name
        {
            set
            {
                _name = value;
            }
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// дата старта работы
        /// </summary>
        public DateTime Start
        {
            // Start, Finish and Duration are stored independently, so setting one leaves the other
            // two unchanged and they can disagree.
            set
            {
                _start = value;
            }
            get
            {
                return _start;
            }
        }

        /// <summary>
        /// дата завершения работы
        /// </summary>
        public DateTime Finish
        {
            set
            {
                _finish = value;
            }
            get
            {
                return _finish;
            }
        }

        /// <summary>
        /// процент выполнения
        /// </summary>
        public double Completed
        {
            // Completed accepts any double; nothing here limits it to the range 0 through 100.
            set
            {
                _completed = value;
            }
            get
            {
                return _completed;
            }
        }

        /// <summary>
        /// Тип расчета работы (автоматический, ручной)
        /// </summary>
        public McNetGanttJobSchedulingType SchedulingType
        {
            // SchedulingType is only stored; no member of this class behaves differently for its
            // values.
            set
            {
                _schedulingType = value;
            }
            get
            {
                return _schedulingType;
            }
        }

        /// <summary>
        /// Реальная продолжительность
        /// </summary>
        public double Duration
        {
            set
            {
                _duration = value;
            }
            get
            {
                return _duration;
            }
        }

        /// <summary>
        /// Тип единиц измерения времени
        /// </summary>
        public McNetGanttJobDurationType DurationType
        {
            set
            {
                _durationType = value;
            }
            get
            {
                return _durationType;
            }
        }
    }

    /// <summary>
    /// Carries one user action on jobs: the action kind, whether the schedule was calculated, the
    /// job acted on, its parent and grandparent ids, and the selected job ids. The constructor
    /// starts with Reset, false, ids of 0 and an empty list.
    /// </summary>
    public class McNetChartSetJobsArgs
    {
        McNetGanttSetJobsAction _typeAction;
        bool _scheduleCalculated;
        uint _actionTaskId;
        /// <summary>
        /// Parent and grandparent ids default to 0 like ActionTaskId and are set separately from
        /// it; nothing here derives them from a job.
        /// </summary>
        uint _parentId;
        uint _grandParentId;
        System.Collections.Generic.List<uint> _selectedTaskIdList;

        public McNetChartSetJobsArgs()
        {
            _typeAction = McNetGanttSetJobsAction.Reset;
            _scheduleCalculated = false;
            _actionTaskId = 0;
            _selectedTaskIdList = new System.Collections.Generic.List<uint>();
            _parentId = 0;
            _grandParentId = 0;
        }

        public McNetGanttSetJobsAction TypeAction//вид действия пользоваиеля по отношению к работам
        {
            set { _typeAction = value; }
            get { return _typeAction; }
        }

        public bool ScheduleCalculated
        {
            set { _scheduleCalculated = value; }
            get { return _scheduleCalculated; }
        }

        public uint ActionTaskId//Id работы над которой производят действие. Задаётся если _actionTaskId == 0
        {
            set { _actionTaskId = value; }
            get { return _actionTaskId; }
        }

        public uint ParentId
        {
            set { _parentId = value; }
            get { return _parentId; }
        }

        public uint GrandParentId
        {
            set { _grandParentId = value; }
            get { return _grandParentId; }
        }

        public System.Collections.Generic.List<uint> SelectedTaskIdList//список Id работ созданий на основе выделенных, заполняется если _actionTaskId == 0
        {
            // The setter replaces the list, so null may be stored; the getter returns the stored
            // object itself, so callers edit it in place.
            set { _selectedTaskIdList = value; }
            get { return _selectedTaskIdList; }
        }
    }

    public class McNetVisualChartParameters
    {
        double _headerHeight;
        double _rowHeight;
        double _toolBarHeight;
        bool _bVisiableSelectTask;
        bool _bVisiableRowScrolling;

        /// <summary>
        /// Default sizes are 23 for the header, 16 for rows and 22 for the toolbar, in units not
        /// fixed here; the first flag starts off and the second starts on.
        /// </summary>
        public McNetVisualChartParameters()
        {
            _headerHeight = 23;
            _rowHeight = 16;
            _toolBarHeight = 22;
            _bVisiableSelectTask = false;
            _bVisiableRowScrolling = true;
        }

        public double HeaderHeight//высота области заголовков
        {
            set { _headerHeight = value; }
            get { return _headerHeight; }
        }

        public double RowHeight// высота области построения графика
        {
            set { _rowHeight = value; }
            get { return _rowHeight; }
        }

        public double ToolBarHeight//высота области быстрого доступа
        {
            set { _toolBarHeight = value; }
            get { return _toolBarHeight; }
        }


        public bool bVisiableSelectTask//признак выделения работ при наведении
        {
            set 
            { 
                _bVisiableSelectTask = value; 
            }
            get 
            {
                return _bVisiableSelectTask;
            }
        }

        public bool bVisiableRowScrolling// признак отображения кнопок прокрутки строк
        {
            set
            {
                _bVisiableRowScrolling = value;
            }
            get
            {
                return _bVisiableRowScrolling;
            }
        }

    }

    /// <summary>
    /// Дает доступ к параметрам проекта ганта
    /// </summary>
    public class McNetScheduleProjectData
    {
        System.Collections.Generic.List<McNetScheduleVariant> _variants;
        System.Collections.Generic.List<McNetScheduleCalendar> _calendars;
        System.Collections.Generic.List<McNetScheduleCalendar> _defaultCalendars;
        McNetGanttChartScaleType _chartScaleType;
        string _activeVariantName;

        /// <summary>
        /// Every list starts empty and non-null, the scale starts at DaysWeeks, and the active
        /// variant name starts at string.Empty rather than null.
        /// </summary>
        public McNetScheduleProjectData()
        {
            _variants = new System.Collections.Generic.List<McNetScheduleVariant>();
            _calendars = new System.Collections.Generic.List<McNetScheduleCalendar>();
            _defaultCalendars = new System.Collections.Generic.List<McNetScheduleCalendar>();
            _chartScaleType = McNetGanttChartScaleType.DaysWeeks;
            _activeVariantName = string.Empty;
        }

        /// <summary>
        /// варианты расчета
        /// </summary>
        public System.Collections.Generic.List<McNetScheduleVariant> Variants
        {
            // The setters of Variants, Calendars and DefaultCalendars replace the whole list, so a
            // null assignment makes the matching getter return null.
            set { _variants = value; }
            get { return _variants; }
        }

        /// <summary>
        /// календари графика проекта
        /// </summary>
        public System.Collections.Generic.List<McNetScheduleCalendar> Calendars
        {
            set { _calendars = value; }
            get { return _calendars; }
        }

        /// <summary>
        /// календари по умолчанию для подстановки
        /// </summary>
        public System.Collections.Generic.List<McNetScheduleCalendar> DefaultCalendars
        {
            set { _defaultCalendars = value; }
            get { return _defaultCalendars; }
        }

        public McNetGanttChartScaleType ChartScaleType
        {
            set
            {
                _chartScaleType = value;
            }
            get
            {
                return _chartScaleType;
            }
        }

        /// <summary>
        /// ActiveVariantName is a plain string; nothing here checks that it matches the Name of an
        /// entry in Variants.
        /// </summary>
        public string ActiveVariantName
        {
            set { _activeVariantName = value; }
            get { return _activeVariantName; }
        }
    }

    /// <summary>
    /// Параметры брусков (используется для экспорта из проекта(тип параметра)  в блок)
    /// </summary>
    public class McNetScheduleConvertDayParameters
    {
        string _name;
        DateTime _fromDate;
        DateTime _toDate;
        int _type;
        System.Collections.Generic.List<McNetSchedulePeriod> _periods;

        /// <summary>
        /// The eight int fields from here on have no range checks; each is stored and returned
        /// unchanged by its property.
        /// </summary>
        int _enteredByOccurrencs;
        int _occurrences;
        int _period;
        int _daysOfWeek;
        int _monthItem;
        int _monthPosition;
        int _month;
        int _monthDay;

        /// <summary>
        /// Name is not set here, so it starts null, and FromDate and ToDate start at
        /// default(DateTime), which equals DateTime.MinValue; Periods starts as an empty list.
        /// </summary>
        public McNetScheduleConvertDayParameters()
        {
            // Type alone starts at 1; each of the eight int fields below is set to 0, the value it
            // would have had anyway.
            _type = 1;
            _enteredByOccurrencs = 0;
            _occurrences = 0;
            _period = 0;
            _daysOfWeek = 0;
            _monthItem = 0;
            _monthPosition = 0;
            _month = 0;
            _monthDay = 0;
            _periods = new System.Collections.Generic.List<McNetSchedulePeriod>();
        }

        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        public DateTime FromDate
        {
            set { _fromDate = value; }
            get { return _fromDate; }
        }

        public DateTime ToDate
        {
            set { _toDate = value; }
            get { return _toDate; }
        }

        public System.Collections.Generic.List<McNetSchedulePeriod> Periods
        {
            // The setter replaces the list, so null may be stored and then returned by the getter.
            set { _periods = value; }
            get { return _periods; }
        }

        /// <summary>
        /// Type is a plain int, and any value is accepted and returned unchanged.
        /// </summary>
        public int Type
        {
            set { _type = value; }
            get { return _type; }
        }

        public int EnteredByOccurrencs
        {
            set { _enteredByOccurrencs = value; }
            get { return _enteredByOccurrencs; }
        }

        public int Occurrences
        {
            set { _occurrences = value; }
            get { return _occurrences; }
        }

        public int Period
        {
            set { _period = value; }
            get { return _period; }
        }

        public int DaysOfWeek
        {
            set { _daysOfWeek = value; }
            get { return _daysOfWeek; }
        }

        public int MonthItem
        {
            set { _monthItem = value; }
            get { return _monthItem; }
        }

        public int MonthPosition
        {
            set { _monthPosition = value; }
            get { return _monthPosition; }
        }

        public int Month
        {
            set { _month = value; }
            get { return _month; }
        }

        public int MonthDay
        {
            set { _monthDay = value; }
            get { return _monthDay; }
        }
    }//end of class McNetScheduleConvertDayParameters
}
