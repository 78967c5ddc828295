/*
 * Node view model that starts with order 100 and whose CommitEdit does nothing.
 */
namespace McKM.UI.ViewModels
{
    public class ElSpecNewNodeViewModel : ElSpecBaseNodeViewModel
    {
        public ElSpecNewNodeViewModel()
        {
            m_Order = 100;
        }


        public override void CommitEdit() { }
    }
}
