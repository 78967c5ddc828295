/*
 * Checks McGanttConverter: delays go to MS Project as tenths of a minute with a unit code,
 * durations go out as PTnHnMnS hours, and both come back in the chart's units through the
 * calendar's working hours. Each call returns false for input it refuses.
 */
using System.Collections.Generic;
using Pelvira.GanttChart;
using Pelvira.Wpf.Controls.McGanttChart;
using Renlelia.GanttChartWpfControl;
using Xunit;

namespace Wpf.Tests
{
    /// <summary>
    /// Duration and delay conversions of the Gantt control between the chart's units and the
    /// MS Project codes (McsGanttBaseCtrl hands them to McGanttConverter).
    /// </summary>
    public class GanttDurationTests
    {
        // A working day of 8 hours, a week of 5 days, a month of 20 days.
        private static McNetScheduleCalendar NetCalendar()
        {
            return new McNetScheduleCalendar("Standard", new List<McNetScheduleWeek>(), new List<McNetScheduleWeekDay>(), 8, 5, 20);
        }

        [Fact]
        public void DelaysGoOutInTenthsOfAMinuteOfTheCalendarAndComeBack()
        {
            int delay, type;
            // 2 working days of 8 hours are 16 hours, and 16 × 600 = 9600 tenths of a minute, with
            // unit code 7.
            Assert.True(McGanttConverter.ToMSPrjDependenceDelay(NetCalendar(), 2.0, McNetGanttJobDurationType.NormaDay, out delay, out type));
            Assert.Equal(2 * 8 * 600, delay);
            Assert.Equal(7, type);

            // An astronomical day ignores the calendar: 24 hours, 14400 tenths, code 8.
            Assert.True(McGanttConverter.ToMSPrjDependenceDelay(NetCalendar(), 1.0, McNetGanttJobDurationType.AstroDay, out delay, out type));
            Assert.Equal(24 * 600, delay);
            Assert.Equal(8, type);

            string text;
            double duration;
            McNetGanttJobDurationType unit;
            // Code 9 reads the delay as weeks: 48000 tenths are 80 hours, and 80 / (8 × 5) = 2
            // weeks, written as "2 w".
            Assert.True(McGanttConverter.ToPPRDependenceDelay(NetCalendar(), 2 * 40 * 600, 9, out text, out duration, out unit));
            Assert.Equal(2.0, duration);
            Assert.Equal(McNetGanttJobDurationType.NormaWeek, unit);
            Assert.Equal("2 w", text);

            // A negative delay or a missing unit is refused.
            Assert.False(McGanttConverter.ToMSPrjDependenceDelay(NetCalendar(), -1.0, McNetGanttJobDurationType.NormaDay, out delay, out type));
            // Even a valid 600 tenths, which is one hour, fails with code 0.
            Assert.False(McGanttConverter.ToPPRDependenceDelay(NetCalendar(), 600, 0, out text, out duration, out unit));
            Assert.Equal(McNetGanttJobDurationType.Unset, unit);
        }

        [Fact]
        public void DurationsGoOutAsHoursOfTheCalendarAndComeBackInTheUnit()
        {
            string msProject;
            int type;
            Calendar calendar = McGanttConverter.Convert(NetCalendar());
            // 1.5 working weeks × 40 hours = 60 hours, written as PT60H0M0S with code 9.
            Assert.True(McGanttConverter.ToMSPrjDuration(calendar, 1.5, McNetGanttJobDurationType.NormaWeek, out msProject, out type));
            Assert.Equal("PT60H0M0S", msProject);
            Assert.Equal(9, type);

            string text;
            double duration;
            McNetGanttJobDurationType unit;
            // 16 hours at 8 hours a day, with code 7, give 2 working days.
            Assert.True(McGanttConverter.ToPPRDuration(NetCalendar(), "PT16H0M0S", 7, out text, out duration, out unit));
            Assert.Equal(2.0, duration);
            Assert.Equal(McNetGanttJobDurationType.NormaDay, unit);
            Assert.Equal("2 d", text);

            double parsed;
            TaskDurationType parsedUnit;
            // The text written back parses with the chart's own duration parser to the same day
            // unit.
            Assert.True(ScheduleDurationHelper.Instance.ParseDurationString(text, out parsed, out parsedUnit));
            Assert.Equal(TaskDurationType.NormaDay, parsedUnit);

            // A text that is not PTnHnMnS leaves one unset unit.
            Assert.False(McGanttConverter.ToPPRDuration(NetCalendar(), "16 hours", 7, out text, out duration, out unit));
            // A failed parse still reports a duration of 1.0.
            Assert.Equal(1.0, duration);
            Assert.Equal(McNetGanttJobDurationType.Unset, unit);
        }
    }
}
