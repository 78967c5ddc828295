/*
 * Declares the Gantt solving steps, each given a task id: duration, position, completion and the
 * branch below.
 */
using System.Windows;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    public interface IMcGanttScheduleResolver : IMcGanttScheduleBase
    {
        void SolveDuration(uint taskId);
        void SolvePosition(uint taskId);
        void SolveCompleted(uint taskId);
        void SolveBranchDown(uint tasklId);
    }
}
