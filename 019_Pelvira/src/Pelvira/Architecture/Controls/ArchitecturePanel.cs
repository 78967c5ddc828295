using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.ViewModels;
using Application = System.Windows.Forms.Application;
using Brush = System.Windows.Media.Brush;
using Clipboard = System.Windows.Clipboard;
using UserControl = System.Windows.Controls.UserControl;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Класс предоставляет панель приложения для разных систем. 
    /// Для AC2007 используется отдельные для 07 и 08, так как вылезают проблемы с WPF. 
    /// </summary>
    internal abstract class ArchWpfControlHostBase : System.Windows.Forms.UserControl 
    {
        /// <summary>
        /// The base host has no panel. Only overriding hosts return one.
        /// </summary>
        public virtual ArchWPFControl GetArchAppPanel()
        {
            return null; 
        }
    }

    /// <summary>
    /// Класс создает контрол архитектурной панели. 
    /// </summary>
    internal class ArchitecturePanelProvider
    {
        private ArchWpfControlHostBase _panel;

        /// <summary>
        /// Создаем панель
        /// </summary>
        /// <returns></returns>
        public ArchWpfControlHostBase GetArchWpfControlHost()
        {
            // Created on the first call and reused after that, so every caller gets the same host.
            if (_panel == null)
            {
                if (IsAutocad2007())
                {
                    _panel = new Autocad2007_ArchWpfHostControl();
                }
                else
                {
                    _panel = new ArchWpfHostControl();
                }
            }

            return _panel; 
        }

        private bool IsAutocad2007()
        {
            // Both the platform id and the "R17." product version prefix must match. Any other
            // combination gets the regular host.
            return (McContext.PlatformID == ApplicationPlatformPlatform.AutoCad17X) && 
                Application.ProductVersion.StartsWith("R17.");
        }
    }
}
