/*
 * Plain data: four public doubles with no checks between them.
 */
namespace Pelvira.Dimensions
{
    public class McFitData
    {
        public double MinimumValue;

        public double MaximumValue;

        public double LowerDeviation;

        public double UpperDeviation;
    }
}
