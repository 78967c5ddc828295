namespace Pelvira.Units
{
    /// <summary>
    /// The unit formatter that the application uses: the core sets it when it starts
    /// (Module1.alternateGates puts a McUnitFormater in the private field).
    /// </summary>
    public static class DefaultUnitFormater
    {
        private static IUnitFormater implementation;

        public static IUnitFormater Implementation
        {
            get { return implementation; }
        }
    }
}
