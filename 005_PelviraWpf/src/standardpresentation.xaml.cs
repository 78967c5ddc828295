/*
 * Holds a shared resource dictionary whose contents are defined in its markup and loaded by
 * InitializeComponent.
 */
namespace Pelvira.Wpf
{
    using System.Windows;

    //- Стандартные параметры
    //- http://www.codeproject.com/Articles/62215/Application-Styling-and-Design-Guidelines.aspx
    public partial class StandardPresentation : ResourceDictionary
    {
        public StandardPresentation()
        {
            InitializeComponent();
        }
    }
}
