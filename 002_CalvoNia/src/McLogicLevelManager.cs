namespace CalvoNia
{
    using Pelvira;
    using Pelvira.DatabaseServices;


    // Виртуальный класс - логика, обеспечивающая сетевые зоны и классы - 2 под-класса на один уровень "Service разных классов"
    public class McLogicLevelManager : McVirtualLevelManager
    {
        //----------------------------------------------------------------------
        public McLogicLevelManager(McTopManager TopMgr)
            : base(TopMgr)
        { }

        //----------------------------------------------------------------------
        public override bool IsReady()
        {
            // Readiness depends only on the base manager; this level adds no condition of its own.
            if (!base.IsReady())
                return false;
            return true;
        }

        public override bool Init()
        {
            // A failure in the base init stops initialization here; this level has nothing of its
            // own to set up.
            if (!base.Init())
                return false;

            return true;
        }
    }
}
