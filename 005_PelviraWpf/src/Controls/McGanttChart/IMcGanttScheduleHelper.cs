/*
 * Declares the Gantt scheduling helper on top of IMcGanttScheduleBase, keyed by uint task ids:
 * parent lookup, dependence checks and limits, and date and duration arithmetic in a
 * TaskDurationType unit. Paired methods go from a start and a duration to an end, or from an end
 * and a duration back to a start. CalcTaskDuration turns two dates into a duration.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    public interface IMcGanttScheduleHelper : IMcGanttScheduleBase
    {
        uint GetTopParenTask(uint taskId);
        /// <summary>
        /// The bool result says whether the dependence may be created, and errorMessage carries the
        /// reason.
        /// </summary>
        bool CheckCreateDependence(uint fromId, uint toId, DependenceType dependenceType, out string errorMessage);
        void CheckSchedulingError(uint taskId, bool isCheckParent, bool isCheckChild);
        bool DependenceExists(uint fromId, uint toId, bool isExtend);
        Dependence GetLimitDependence(uint taskId, bool isFinish, bool isIncludeParentTask);
        DateTime CalcLimitDateTime(Dependence dependence);
        DateTime CalcLimitDateTime(Dependence dependence, DateTime startVariantDate);
        DateTime AdjustmentStartDateTime(DateTime startDateTime);
        DateTime AdjustmentFinishDateTime(DateTime finishDateTime);
        DateTime CalculationEndDateTime(DateTime startDateTime, double duration, TaskDurationType durationType);
        DateTime CalculationStartDateTime(DateTime endDateTime, double duration, TaskDurationType durationType);
        double CalcTaskDuration(DateTime startDateTime, DateTime finishDateTime, TaskDurationType durationType);
        double RoundTaskDuration(double duration, TaskDurationType durationType);
        List<DateTime> GetNonWorkingDays(DateTime start, DateTime finish, TaskDurationType durationType);
    }
}
