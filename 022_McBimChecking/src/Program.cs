namespace McBimChecking
{
    static class Program {
        /// <summary>
        /// Main is empty, so running the program on its own does nothing.
        /// </summary>
        static void Main()
        {

        }
    }
}
