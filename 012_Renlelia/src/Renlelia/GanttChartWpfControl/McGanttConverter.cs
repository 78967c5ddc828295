/*
 * Converts scheduling data both ways between the project's Gantt model (calendars, weeks, days,
 * time periods, tasks, variants, dependences) and the McNet types of the chart control, through
 * Convert overloads that walk from containers down to leaves. Every reference-type Convert
 * overload returns null for null input. The chart-to-model calendar path normalises its input: it
 * picks or creates a default week, sorts weeks and days by Index, and pads each week to seven
 * weekdays. Duration and delay helpers turn chart durations into "PT{h}H{m}M{s}S" text or
 * tenth-of-minute counts with integer unit codes, and back, going through hours from
 * McCalendarHelper. Bit-mask and day-in-month helpers cover weekday sets and month positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlelia.GanttChartWpfControl
{
	using Pelvira.GanttChart;
	using Pelvira.Wpf.Controls.McGanttChart;

	/// <summary>
    /// Конвертор
    /// </summary>
	public static class McGanttConverter
	{
		/// <summary>
		/// Конвертация типа DayOfWeek в тип int
		/// </summary>
		public static int Convert(DayOfWeek day)
		{
			// Numbers the week from Monday (1) to Sunday (7), unlike DayOfWeek where Sunday is 0;
			// any other value gives 0, which Convert(int) reads back as Monday.
			switch (day)
			{
				case DayOfWeek.Monday: return 1;
				case DayOfWeek.Tuesday: return 2;
				case DayOfWeek.Wednesday: return 3;
				case DayOfWeek.Thursday: return 4;
				case DayOfWeek.Friday: return 5;
				case DayOfWeek.Saturday: return 6;
				case DayOfWeek.Sunday: return 7;
				default: return 0;
			}
		}

		public static McNetScheduleCalendar Convert(Calendar calendar)
		{
			if (calendar != null)
			{
				List <McNetScheduleWeek > netWeeks = new List<McNetScheduleWeek>(calendar.Weeks.Count);
				foreach (Week week in calendar.Weeks)
				{
					netWeeks.Add(Convert(week));
				}

				// Indices are set only after the whole list is built, so each week's Index is its
				// list position, starting at 0 for the first week.
				foreach (var netWeek in netWeeks)
				{
					netWeek.Index = netWeeks.IndexOf(netWeek);
				}

				List<McNetScheduleWeekDay> netWeekDays = new List<McNetScheduleWeekDay>(calendar.Days.Count);
				foreach(Day day in calendar.Days)
                {
					netWeekDays.Add(Convert(day));
                }

				// Calendar days get their list positions as Index in the same way; the
				// chart-to-model path sorts them by this Index.
				foreach (var netWeekDay in netWeekDays)
				{
					netWeekDay.Index = netWeekDays.IndexOf(netWeekDay);
				}

				return new McNetScheduleCalendar(calendar.Name, netWeeks, netWeekDays, calendar.HoursInDay, calendar.DaysInWeek, calendar.DaysInMonth);
			}

			return null;
		}

		public static McNetScheduleWeek Convert(Week week)
		{
			if (week != null)
			{
				List<McNetScheduleWeekDay> netWeekDays = new List<McNetScheduleWeekDay>(week.Days.Count);
				foreach (Day day in week.Days)
					netWeekDays.Add(Convert(day));

				return new McNetScheduleWeek(week.Name, week.IsDefault, week.From, week.To, netWeekDays);
			}

			return null;
		}

		public static McNetScheduleWeekDay Convert(Day day)
		{
			if (day != null)
			{
				List<McNetSchedulePeriod> netPeriods = new List<McNetSchedulePeriod>(day.TimePeriods.Count);
				foreach (TimePeriod timePeriod in day.TimePeriods)
				{
					// Zero-length periods are skipped, so a day whose periods are all empty
					// reaches the chart with an empty period list.
					if (timePeriod.Duration != TimeSpan.Zero)
						netPeriods.Add(Convert(timePeriod));
				}

				return new McNetScheduleWeekDay(day.Name, Convert(day.DayOfWeek), day.Date, netPeriods);
			}

			return null;
		}

		public static McNetSchedulePeriod Convert(TimePeriod timePeriod)
		{
			if (timePeriod != null)
			{
				// The TimeSpan bounds become DateTimes offset from TimePeriod.StartUnixDateTime;
				// Convert(McNetSchedulePeriod) undoes this with Convert(DateTime).
				return new McNetSchedulePeriod(Convert(timePeriod.From), Convert(timePeriod.To));
			}

			return null;
		}

		public static McNetScheduleJob Convert(Task task)
		{
			if (task != null)
			{
				// The enum casts carry the numeric value only, so SchedulingType and DurationType
				// keep their meaning only while both enum pairs share numbering.
				McNetScheduleJob netJob = new McNetScheduleJob()
				{
					Id = task.Id,
					ParentId = task.ParentId,
					Name = task.Name,
					Start = task.Start,
					Finish = task.Finish,
					Completed = task.Completed,
					SchedulingType = (McNetGanttJobSchedulingType)task.SchedulingType,
					Index = task.Index,
					Duration = task.Duration,
					DurationType = (McNetGanttJobDurationType)task.DurationType
				};

				return netJob;
			}

			return null;
		}

		public static McNetScheduleVariant Convert(ScheduleVariant variant)
		{
			if (variant != null)
			{
				List<McNetScheduleDepend> netDepends = new List<McNetScheduleDepend>(variant.Depends.Count);
				foreach (Dependence dependence in variant.Depends)
					netDepends.Add(Convert(dependence));

				// The fourth constructor argument is passed empty, and the calendar name is set
				// through the initializer.
				return new McNetScheduleVariant(variant.Name, variant.Date, netDepends, string.Empty) { CalendarName = variant.CalendarName };
			}

			return null;
		}

		public static McNetScheduleDepend Convert(Dependence dependence)
		{
			if (dependence != null)
			{
				// Task ids, dependence type and delay are carried across, with the two enums cast
				// by numeric value.
				return new McNetScheduleDepend(dependence.From, dependence.To, (McNetGanttJobDependenceType)dependence.DependenceType, dependence.DelayDuration, (McNetGanttJobDurationType)dependence.DelayDurationUnit);
			}

			return null;
		}

		public static Task Convert(McNetScheduleJob job)
		{
			if (job != null)
			{
				// IsVisiable is always set to true, and ChildrenIds is taken from the job's
				// ChildIds.
				Task task = new Task()
				{
					Id = job.Id,
					ParentId = job.ParentId,
					ChildrenIds = job.ChildIds,
					Name = job.Name,
					Start = job.Start,
					Finish = job.Finish,
					Completed = job.Completed,
					SchedulingType = (TaskSchedulingType)job.SchedulingType,
					Index = job.Index,
					IsVisiable = true,
					Duration = job.Duration,
					DurationType = (TaskDurationType)job.DurationType
				};

				return task;
			}

			return null;
		}

		public static GanttChartSetTasksArgs Convert(McNetChartSetJobsArgs netArgs)
		{
			if (netArgs != null)
			{
				return new GanttChartSetTasksArgs()
				{
					ActionType = netArgs.TypeAction,
					ScheduleCalculate = netArgs.ScheduleCalculated,
					ActionId = netArgs.ActionTaskId,
					ParentId = netArgs.ParentId,
					GrandParentId = netArgs.GrandParentId,
					SelectedIds = netArgs.SelectedTaskIdList
				};
			}

			return null;
		}

		public static ScrollInfo Convert(McNetScrollInfo netScrollInfo)
		{
			if (netScrollInfo != null)
			{
				// Each of the seven scroll fields is copied unchanged.
				return new ScrollInfo()
				{
					cbSize = netScrollInfo.cbSize,
					fMask = netScrollInfo.fMask,
					nMin = netScrollInfo.nMin,
					nMax = netScrollInfo.nMax,
					nPage = netScrollInfo.nPage,
					nPos = netScrollInfo.nPos,
					nTrackPos = netScrollInfo.nTrackPos
				};
			}

			return null;
		}

		public static ScheduleVariant Convert(McNetScheduleVariant netScheduleVariant)
		{
			if (netScheduleVariant != null)
			{
				List<Dependence> depends = new List<Dependence>(netScheduleVariant.Depends.Count);
				foreach (McNetScheduleDepend netDependenc in netScheduleVariant.Depends)
				{
					depends.Add(new Dependence(netDependenc.IdFrom, netDependenc.IdTo, (DependenceType)netDependenc.Type, netDependenc.DelayDuration, (TaskDurationType)netDependenc.DelayDurationType));
				}

				// Date.Date drops the time of day, so the model variant always carries midnight of
				// the chart's date.
				return new ScheduleVariant(netScheduleVariant.Name, netScheduleVariant.Date.Date, depends, netScheduleVariant.CalendarName);
			}

			return null;
		}

		public static McGanttProjectData Convert(McNetScheduleProjectData netProjectData)
		{
			if (netProjectData != null)
			{
				List<ScheduleVariant> variants = new List<ScheduleVariant>(netProjectData.Variants.Count);
				foreach (McNetScheduleVariant netVariant in netProjectData.Variants)
				{
					variants.Add(Convert(netVariant));
				}


				List<Calendar> calendars = new List<Calendar>(netProjectData.Calendars.Count);
				foreach (McNetScheduleCalendar netCalendar in netProjectData.Calendars)
				{
					calendars.Add(Convert(netCalendar));
				}

				List<Calendar> defaultCalendars = new List<Calendar>(netProjectData.DefaultCalendars.Count);
				foreach (McNetScheduleCalendar netCalendar in netProjectData.DefaultCalendars)
				{
					defaultCalendars.Add(Convert(netCalendar));
				}

				// The scale type is cast by numeric value.
				ScaleType chartScaleType = (ScaleType)netProjectData.ChartScaleType;

				return new McGanttProjectData(variants, calendars, defaultCalendars, netProjectData.ActiveVariantName, chartScaleType);
			}

			return null;
		}

		public static Calendar Convert(McNetScheduleCalendar netCalendar)
		{
			if (netCalendar != null)
			{
				List<Week> weeks = new List<Week>();
				// The default week is the first week flagged IsDefault, otherwise the first week,
				// otherwise a new empty week named from resources that is appended to
				// netCalendar.Weeks, so the input calendar is changed.
				McNetScheduleWeek netDefaultWeek = netCalendar.Weeks.FirstOrDefault(item => item.IsDefault);
				if (netDefaultWeek == null)
					netDefaultWeek = netCalendar.Weeks.FirstOrDefault();                
                if (netDefaultWeek == null)
                { 
                    netDefaultWeek = new McNetScheduleWeek(Mapiwpf.Properties.Resources.WeekDefault, true, DateTime.MinValue, DateTime.MinValue, new List<McNetScheduleWeekDay>());
					netCalendar.Weeks.Add(netDefaultWeek);
				}
				netDefaultWeek.IsDefault = true;
				// Index -2 sorts the default week ahead of weeks indexed by list position (0 and
				// up) in Convert(Calendar); its date range is reset to DateTime.MinValue.
				netDefaultWeek.Index = -2;
				netDefaultWeek.DateFrom = DateTime.MinValue;
				netDefaultWeek.DateTo = DateTime.MinValue;


				// Sorts the input list in place by ascending Index; a pair with a null entry
				// compares as equal.
				netCalendar.Weeks.Sort
				(
					(firstNetWeek, secondNetWeek) =>
					{
						if (firstNetWeek != null && secondNetWeek != null)
							return firstNetWeek.Index - secondNetWeek.Index;

						return 0;
					}
				);

				foreach (McNetScheduleWeek netWeek in netCalendar.Weeks)
				{
					weeks.Add(Convert(netWeek));
				}

				// Days are sorted the same way and then converted with isSingleDay true, so each
				// keeps its name and date.
				netCalendar.Days.Sort
				(
					(firstNetDay, secondNetDay) =>
					{
						if (firstNetDay != null && secondNetDay != null)
							return firstNetDay.Index - secondNetDay.Index;

						return 0;
					}
				);

				List<Day> days = new List<Day>();
				foreach (McNetScheduleWeekDay netDay in netCalendar.Days)
				{
					days.Add(Convert(netDay, true));					
				}


				// Hours per day, days per week and days per month are copied after construction.
				return new Calendar(netCalendar.Name, weeks, days) { HoursInDay = netCalendar.HoursInDay, DaysInWeek = netCalendar.DaysInWeek, DaysInMonth = netCalendar.DaysInMonth };
			}

			return null;
		}

		public static Week Convert(McNetScheduleWeek netWeek)
		{
			if (netWeek != null)
			{
				List<Day> days = new List<Day>(7);
				foreach (McNetScheduleWeekDay netDay in netWeek.Days)
				{
					days.Add(Convert(netDay, false));					
				}

				// Days are ordered by Date before the week is built.
				Week week = new Week(netWeek.Name, netWeek.IsDefault, netWeek.DateFrom, netWeek.DateTo, days.OrderBy(day => day.Date));

				// A default week is rebuilt by MakeDefault into a new seven-day week; any other
				// week is padded in place by ExtendWeek.
				if (netWeek.IsDefault)
					week = MakeDefault(week);
				else
					ExtendWeek(week);

				return week;
			}

			return null;
		}

		public static Day Convert(McNetScheduleWeekDay netDay, bool isSingleDay)
		{
			if (netDay != null)
			{
				List<TimePeriod> netTimePeriods = new List<TimePeriod>(7);
				foreach (McNetSchedulePeriod netTimePeriod in netDay.Periods)
				{
					netTimePeriods.Add(Convert(netTimePeriod));
				}

				// False builds a weekday template keyed only by day of week; true builds a dated
				// day that keeps its name.
				if (!isSingleDay)
					return new Day(Convert(netDay.DayOfWeek), netTimePeriods);
				else
					return new Day(netDay.Name, netDay.Date, netTimePeriods);
			}

			return null;
		}


		public static TimePeriod Convert(McNetSchedulePeriod netTimePeriod)
		{
			if (netTimePeriod != null)
			{
				// TimeFrom and TimeTo become TimeSpans measured from TimePeriod.StartUnixDateTime.
				return new TimePeriod(Convert(netTimePeriod.TimeFrom), Convert(netTimePeriod.TimeTo));
			}

			return null;
		}

		public static DayOfWeek Convert(int netDayOfWeek)
		{
			// Unknown values fall back to Monday; for example 0, which Convert(DayOfWeek) gives
			// for an unknown day, comes back as Monday.
			switch (netDayOfWeek)
			{
				case 1: return DayOfWeek.Monday;
				case 2: return DayOfWeek.Tuesday;
				case 3: return DayOfWeek.Wednesday;
				case 4: return DayOfWeek.Thursday;
				case 5: return DayOfWeek.Friday;
				case 6: return DayOfWeek.Saturday;
				case 7: return DayOfWeek.Sunday;
				default: return DayOfWeek.Monday;
			}
		}

		private static Week MakeDefault(Week week)
		{
			if (week != null)
			{
				DayOfWeek[] dayOfWeeks = new DayOfWeek[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday };
				List<Day> days = new List<Day>(7);
				for (int i = 0; i < dayOfWeeks.Length; i++)
				{
					// For each weekday, the first matching day is reused and its Date is
					// overwritten on the input object; weekdays without a match get an empty day
					// with no periods, and further days with the same weekday are dropped.
					Day day = week.Days.FirstOrDefault(item => item.DayOfWeek == dayOfWeeks[i]);
					if (day != null)
					{
						// Dates are DateTime.MinValue plus i days, so Monday gets 0 added days and
						// Sunday gets 6, which fixes the order by date.
						day.Date = DateTime.MinValue.AddDays(i);
						days.Add(day);
					}
					else
					{
						days.Add(new Day(string.Empty, dayOfWeeks[i], DateTime.MinValue.AddDays(i), new List<TimePeriod>()));
					}
				}

				// The rebuilt week is always marked default and keeps the original name and date
				// range.
				return new Week(week.Name, true, week.From, week.To, days);
			}

			return null;
		}

		private static void ExtendWeek(Week week)
		{
			if (week != null)
			{
				HashSet<DayOfWeek> allDayOfWeeks = new HashSet<DayOfWeek>() { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday };
				HashSet<DayOfWeek> weekDayOfWeeks = new HashSet<DayOfWeek>();
				foreach (Day day in week.Days)
					weekDayOfWeeks.Add(day.DayOfWeek);

				// The set difference leaves only the weekdays the week lacks; for example a
				// Monday–Friday week gets Saturday and Sunday appended, with empty periods, after
				// its date-ordered days.
				allDayOfWeeks.ExceptWith(weekDayOfWeeks);
				foreach (DayOfWeek dayOfWeek in allDayOfWeeks)
					week.Days.Add(new Day(dayOfWeek, new List<TimePeriod>()));
			}
		}

		public static DateTime Convert(TimeSpan timeSpan)
		{
			// Treats the TimeSpan as an offset from TimePeriod.StartUnixDateTime;
			// Convert(DateTime) is the inverse.
			return TimePeriod.StartUnixDateTime + timeSpan;
		}

		public static TimeSpan Convert(DateTime dateTime)
		{
			return dateTime - TimePeriod.StartUnixDateTime;
		}

		/// <summary>
		/// Several PPR units collapse into one external code, so this mapping does not round-trip.
		/// For example, AstroSecond goes out as 4 and comes back as AstroMinute. Unknown units give
		/// 21, which the reverse conversion reads as AstroHour.
		/// </summary>
		public static int PPRToMSPrjDurationUnit(TaskDurationType durationType)
		{
			switch (durationType)
			{
				case TaskDurationType.AstroSecond:
				case TaskDurationType.AstroMinute:
					return 4;
				case TaskDurationType.NormaSecond:
				case TaskDurationType.NormaMinute:
					return 3;
				case TaskDurationType.AstroHour:
					return 6;
				case TaskDurationType.NormaHour:
					return 5;
				case TaskDurationType.AstroDay:
					return 8;
				case TaskDurationType.NormaDay:
					return 7;
				case TaskDurationType.AstroWeek:
					return 10;
				case TaskDurationType.NormaWeek:
					return 9;
				case TaskDurationType.NormaMonth:
				case TaskDurationType.NormaQuarter:
				case TaskDurationType.NormaYear:
					return 11;
				default: return 21;
			}
		}

		/// <summary>
		/// Codes not listed here, including 21, map to AstroHour.
		/// </summary>
		public static TaskDurationType MSPrjToPPRDurationType(int msPrjDurationType)
		{
			switch (msPrjDurationType)
			{
				case 3: return TaskDurationType.NormaMinute;
				case 4: return TaskDurationType.AstroMinute;
				case 5: return TaskDurationType.NormaHour;
				case 6: return TaskDurationType.AstroHour;
				case 7: return TaskDurationType.NormaDay;
				case 8: return TaskDurationType.AstroDay;
				case 9: return TaskDurationType.NormaWeek;
				case 10: return TaskDurationType.AstroWeek;
				case 11: return TaskDurationType.NormaMonth;
				default: return TaskDurationType.AstroHour;
			}
		}

		public static bool ToMSPrjDuration(Calendar calendar, double duration, McNetGanttJobDurationType netDurationType,out string msProjDuration, out int msProjDurationType)
		{
			// These defaults are what the caller gets, along with false, when the calendar is null
			// or the duration is negative.
			msProjDuration = "PT8H0M0S";
			msProjDurationType = 7;

			if (calendar != null && duration >= 0)
			{
				var ppjDurationType = (TaskDurationType) netDurationType;
				msProjDurationType = PPRToMSPrjDurationUnit(ppjDurationType);
				// McCalendarHelper turns the duration into hours using the calendar and the unit.
				var msProjHours = McCalendarHelper.DurationToHours(calendar, duration, ppjDurationType);
				// AddHours turns fractional hours into a TimeSpan; for example 36.5 hours becomes
				// 1 day, 12 hours and 30 minutes.
				var timeSpan = new DateTime(1, 1, 1).AddHours(msProjHours) - new DateTime(1, 1, 1);

				// Folding days into the hour field gives "PT36H30M0S" for that example, so hours
				// above 24 stay in H.
				msProjDuration = @"PT" + (timeSpan.Days*24 + timeSpan.Hours) //convert days to hours
								 + @"H" + timeSpan.Minutes
								 + @"M" + timeSpan.Seconds
								 + @"S";
				return true;
			}
			return false;
		}


		public static bool ToMSPrjDependenceDelay( McNetScheduleCalendar activeCalendar, double pprDuration,
			McNetGanttJobDurationType pprDurationType, out int msprjDelayDuration, out int msprjDelayDurationType)
		{
			msprjDelayDuration = 0;
			var ppjDurationType = (TaskDurationType) pprDurationType;
			// The unit code is set before the check, so it is filled in even when the method
			// returns false.
			msprjDelayDurationType = PPRToMSPrjDurationUnit(ppjDurationType);
			if (activeCalendar != null && pprDuration >= 0)
			{
				// Convert(activeCalendar) runs the chart-to-model calendar conversion, which sorts
				// the weeks and days of activeCalendar and marks its default week on every call.
				var hoursInDelay = McCalendarHelper.DurationToHours(Convert(activeCalendar), pprDuration,ppjDurationType);
				// The delay is stored at 600 per hour, that is tenths of a minute; for example 2.5
				// hours becomes 1500.
				msprjDelayDuration = (int)Math.Round(hoursInDelay * 600);
				return true;
			}
			return false;
		}

		public static bool ToPPRDuration(McNetScheduleCalendar netCalendar, string MSPrjDuration, int MSPrjDurationType, out string netPPRDuration, out double netDuration, out McNetGanttJobDurationType netDurationType)
		{
			// These defaults and their text are returned, with false, when the text does not match
			// the pattern or a part fails to parse.
			netDuration = 1.0;
			netDurationType = McNetGanttJobDurationType.Unset;

			netPPRDuration = GetDurationString(netDuration, netDurationType);
			var ppjDurationType = MSPrjToPPRDurationType(MSPrjDurationType);

			// The pattern is not anchored, so it matches anywhere in the text.
			var dur = new System.Text.RegularExpressions.Regex(@"PT\d+H\d+M\d+S");
			System.Text.RegularExpressions.Match ma = dur.Match(MSPrjDuration);
			if (ma.Success)
			{
				// The parts are cut between the first occurrences of "PT", "H", "M" and "S".
				var entryIdxPT = MSPrjDuration.IndexOf(@"PT");
				var entryIdxH = MSPrjDuration.IndexOf(@"H");
				var entryIdxM = MSPrjDuration.IndexOf(@"M");
				var entryIdxS = MSPrjDuration.IndexOf(@"S");

				int hour;
				int min;
				int sec;
				if (int.TryParse(MSPrjDuration.Substring(entryIdxPT + 2, entryIdxH - entryIdxPT - 2), out hour) && // 2 is length of "PT"
					int.TryParse(MSPrjDuration.Substring(entryIdxH + 1, entryIdxM - entryIdxH - 1), out min) && // 1 is length of "H"
					int.TryParse(MSPrjDuration.Substring(entryIdxM + 1, entryIdxS - entryIdxM - 1), out sec)) // 1 is length of "M"
				{
					// For example "PT36H30M0S" gives 36 + 30/60 + 0/3600 = 36.5 hours, which
					// HoursToDuration then expresses in the chart unit.
					var hours = hour + min/60.0 + sec/3600.0;
					netDurationType = (McNetGanttJobDurationType) ppjDurationType;
					netDuration = McCalendarHelper.HoursToDuration(Convert(netCalendar), hours, ppjDurationType);
					netPPRDuration = GetDurationString(netDuration, netDurationType);
					return true;
				}
			}
			 return false;
		}
		
		public static bool ToPPRDependenceDelay( McNetScheduleCalendar activeCalendar, int msPrjDuration,
			int msPrjDurationType, out string pprDurationStr, out double pprDuration,out McNetGanttJobDurationType pprDurationType)
		{
			pprDuration = 0.0;
			pprDurationType = McNetGanttJobDurationType.Unset;
			pprDurationStr = GetDurationString(pprDuration, pprDurationType);

			// A unit code of 0 or below fails here, even though MSPrjToPPRDurationType would map
			// it to AstroHour.
			if ((activeCalendar != null) && (msPrjDuration >= 0) && (msPrjDurationType > 0))
			{
				var ppjDurationType = MSPrjToPPRDurationType(msPrjDurationType);
				pprDurationType = (McNetGanttJobDurationType) ppjDurationType;
				// Undoes the tenths-of-minute scale; for example 4800 becomes 8 hours.
				var hoursInDelay = msPrjDuration/600.0;
				pprDuration = McCalendarHelper.HoursToDuration(Convert(activeCalendar), hoursInDelay, ppjDurationType);
				pprDurationStr = GetDurationString(pprDuration, pprDurationType);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The duration text of the chart for a duration in the host's unit.
		/// </summary>
		private static string GetDurationString(double duration, McNetGanttJobDurationType durationType)
		{
			return ScheduleDurationHelper.Instance.GetDurationString(duration, (TaskDurationType)durationType);
		}




		public static List<DayOfWeek> GetDaysOfWeek(int daysOfWeek)
		{
			List<DayOfWeek> dayOfWeeks = new List<DayOfWeek>();
			// Bit 0 is Sunday up to bit 6 for Saturday, and higher bits are ignored; for example
			// 62 (binary 0111110) gives Monday through Friday, in Sunday-first order.
			if ((daysOfWeek & (0x01 << 0)) > 0)
				dayOfWeeks.Add(DayOfWeek.Sunday);

			if ((daysOfWeek & (0x01 << 1)) > 0)
				dayOfWeeks.Add(DayOfWeek.Monday);

			if ((daysOfWeek & (0x01 << 2)) > 0)
				dayOfWeeks.Add(DayOfWeek.Tuesday);

			if ((daysOfWeek & (0x01 << 3)) > 0)
				dayOfWeeks.Add(DayOfWeek.Wednesday);

			if ((daysOfWeek & (0x01 << 4)) > 0)
				dayOfWeeks.Add(DayOfWeek.Thursday);
			
			if ((daysOfWeek & (0x01 << 5)) > 0)
				dayOfWeeks.Add(DayOfWeek.Friday);

			if ((daysOfWeek & (0x01 << 6)) > 0)
				dayOfWeeks.Add(DayOfWeek.Saturday);

			return dayOfWeeks;
		}

		public static bool IsEnterInDaysOfWeek(int daysOfWeek, DayOfWeek dayOfWeek)
		{	
			// Uses the same bit layout as GetDaysOfWeek; for example a mask of 62 with Saturday
			// gives false.
			switch (dayOfWeek)
			{				
				case DayOfWeek.Sunday: return (daysOfWeek & (0x01 << 0)) != 0;					
				case DayOfWeek.Monday: return (daysOfWeek & (0x01 << 1)) != 0;					
				case DayOfWeek.Tuesday: return (daysOfWeek & (0x01 << 2)) != 0;					
				case DayOfWeek.Wednesday: return (daysOfWeek & (0x01 << 3)) != 0;					
				case DayOfWeek.Thursday: return (daysOfWeek & (0x01 << 4)) != 0;					
				case DayOfWeek.Friday: return (daysOfWeek & (0x01 << 5)) != 0;					
				case DayOfWeek.Saturday: return (daysOfWeek & (0x01 << 6)) != 0;
				default: return false;
			}
		}

		public static int GetDayInMonth(DateTime firstDateInMonth, int monthItem, int monthPosition)
		{
			// Any date in the month is moved to its first day, so the search always starts on day
			// 1.
			if (firstDateInMonth.Day != 1)
				firstDateInMonth = new DateTime(firstDateInMonth.Year, firstDateInMonth.Month, 1);

			DayOfWeek dayOfWeek = DayOfWeek.Monday;           
            DateTime date = firstDateInMonth;
			// Codes 3 to 9 select Sunday to Saturday; any other code leaves Monday.
			switch (monthItem)
			{
				case 3: dayOfWeek = DayOfWeek.Sunday; break;
				case 4: dayOfWeek = DayOfWeek.Monday; break;
				case 5: dayOfWeek = DayOfWeek.Tuesday; break;
				case 6: dayOfWeek = DayOfWeek.Wednesday; break;
				case 7: dayOfWeek = DayOfWeek.Thursday; break;
				case 8: dayOfWeek = DayOfWeek.Friday; break;
				case 9: dayOfWeek = DayOfWeek.Saturday; break;
			}

			// Positions 0 to 3 pick the first to fourth occurrence, counted from day 1; for
			// example, in a month that starts on a Wednesday, code 4 with position 1 walks to the
			// second Monday, day 13.
			if (monthPosition < 4)
			{
				int num = 0;
				while (true)
				{
					if (date.DayOfWeek == dayOfWeek)
						num++;

					if (num == monthPosition + 1)
						break;

					date = date.AddDays(1);
				}
			}
			else
			{
				// Any position of 4 or more picks the last occurrence, stepping back from the
				// month's last day until the weekday matches.
				date = firstDateInMonth.AddMonths(1).AddDays(-1);

				while (date.DayOfWeek != dayOfWeek)
				{ 
					date = date.AddDays(-1); 
				}               
			}
			// Only the day of the month is returned, not the full date.
			return date.Day;
		}
	}
}
