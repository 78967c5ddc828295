/*
 * Exposes one shared Theme, created at type initialization and never replaced.
 */
namespace LorraLix
{
    public static class ThemeProvider
    {
        #region Members

        private static Theme m_theme = new Theme();

        #endregion Members

        public static Theme Theme
        {
            get { return m_theme; }
        }
    }
}
