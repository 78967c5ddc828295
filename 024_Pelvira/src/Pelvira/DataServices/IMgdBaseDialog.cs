using System;

namespace Pelvira.DataServices
{
    /// <summary>
    /// Окно, встраиваемое в панели приложения: его описатель и события от приложения
    /// </summary>
    public interface IMgdBaseDialog
    {
        IntPtr GetHandle();

        bool OnEvent(int Event, object param1, object param2);
    }
}
