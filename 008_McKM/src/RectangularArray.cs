using System.Collections.Generic;
using System.Windows;
using Pelvira.Geometry;

namespace McKM;

/// <summary>
/// Класс для расстановки точек по прямоугольной матрице
/// </summary>
internal class RectangularArray : IConnectionLocationArray, ICenterPoint, IShiftMatrices
{
    private double _stepDistanceHorizontal = 50;
    private int _numberOfConnectionsHorizontal = 2;
    private double _stepDistanceVertical = 30;
    private int _numberOfConnectionsVertical = 3;
        
    /// <summary>
    /// Расстояние между соседними горизонтальными точками
    /// </summary>
    /// <value>Значение типа double, значение по умолчанию 50</value>
    public double StepDistanceHorizontal
    {
        get => _stepDistanceHorizontal;
        // Steps that are zero or negative become 1. This also covers unset values.
        set => _stepDistanceHorizontal = value <= 0 ? 1 : value;
    }

    /// <summary>
    /// Количество горизонтально расставленных точек
    /// </summary>
    /// <value>значение типа int, значение по умолчанию 2</value>
    public int HorizontalQuantity
    {
        get => _numberOfConnectionsHorizontal;
        // At least one point is always present in each direction, so GetMatrices never returns an
        // empty result.
        set => _numberOfConnectionsHorizontal = value <= 0 ? 1 : value;
    }
        
    /// <summary>
    /// Расстояние между соседними вертикальными точками
    /// </summary>
    /// <value>Значение типа double, значение по умолчанию 30</value>
    public double StepDistanceVertical
    {
        get => _stepDistanceVertical;
        set => _stepDistanceVertical = value <= 0 ? 1 : value;
    }

    /// <summary>
    /// Количество вертикально расставленных точек
    /// </summary>
    /// <value>Значение типа int, значение по умолчанию 3</value>
    public int VerticalQuantity
    {
        get => _numberOfConnectionsVertical;
        set => _numberOfConnectionsVertical = value <= 0 ? 1 : value;
    }

    public Point GetCenter()
    {
        // This is half the span between the first and last point. Example: 3 points with step 50
        // give 50; a single point gives 0.
        var centerPointForX = ((HorizontalQuantity - 1) * StepDistanceHorizontal) / 2;
        var centerPointForY = ((VerticalQuantity - 1) * StepDistanceVertical) / 2;
        return new Point(centerPointForX, centerPointForY);
    }

    public IEnumerable<Matrix3d> GetMatrices()
    {
        for (var row = 0; row < VerticalQuantity; row++)
        {
            for (var col = 0; col < HorizontalQuantity; col++)
            {
                // Rows run along Y and columns along X, starting from the origin at (0,0).
                yield return Matrix3d.MakeTranslation(col * StepDistanceHorizontal, row * StepDistanceVertical, 0);
            }
        }
    }
}
