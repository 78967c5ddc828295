/*
 * Axis shapes; Axis_type_unknown is 0, so a default-valued field reads as unknown.
 */
namespace Pelvira.Architecture
{
    /// <summary>
    /// Тип оси.
    /// </summary>
    public enum Axis_type
    {
        Axis_type_unknown = 0,
        Axis_type_linear = 1,
        Axis_type_arc = 2,
        Axis_type_circ = 3
    }
}
