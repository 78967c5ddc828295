namespace Pelvira.Architecture.Persistance
{
    /// <summary>
    /// Приспособленец конструктива кровли
    /// </summary>
    internal class RoofNodeAdapter : SlabBaseNodeAdapter
    {
        public RoofNodeAdapter(RoofNode roof)
            : base(roof)
        {
            // nothing to do here
        }
    }
}
