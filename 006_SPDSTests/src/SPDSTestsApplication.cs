using Pelvira.AplicationServices;

namespace SPDSTests
{
    /// <summary>
    /// The plug-in's start-up, moved out of its copy of Common (left out: 018's TestTool.Common is
    /// the one kept).
    /// </summary>
    [Pelvira.Runtime.ContainsCommands]
    class SPDSTestsApplication : Pelvira.Runtime.IExtensionApplication
    {
        public void Initialize()
        {
            McContext.ShowNotification("\rSPDSTests INITIALIZED\r\n");
        }

        public void Terminate() { }
    }
}
