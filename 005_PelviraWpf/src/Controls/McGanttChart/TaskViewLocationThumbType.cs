/*
 * Names which part of a task bar a drag moves: start, finish or position.
 */
namespace Pelvira.Wpf.Controls.McGanttChart
{
    public enum TaskViewLocationThumbType
    {
        Start,
        Finish,
        Position
    }
}
