using System;

namespace Pelvira.Text
{
    /// <summary>
    /// Serializable with fixed int values; Center shares the number 1 with horizontal centring.
    /// </summary>
    [Serializable]
    public enum VerticalAlignment : int
    {
        Top = 0,  // По верхнему краю
        Center = 1,  // По центру
        Bottom = 2,  // По нижнему краю
    }
}
