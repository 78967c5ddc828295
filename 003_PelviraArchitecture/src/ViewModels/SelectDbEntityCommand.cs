/*
 * A command item whose Execute ignores its parameter and asks the injected object selector to
 * select the entity id given at construction.
 */
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
    internal class SelectDbEntityCommand : CommandItem
    {
        private readonly McObjectId _eneityId;
        private readonly IObjectSelector _objectSelector;

        public SelectDbEntityCommand(McObjectId eneityId, IObjectSelector objectSelector)
            : base(Properties.Resources.IfcViewer_ShowOnDrawing_CommandCaption, Images.IconEdit)
        {
            _eneityId = eneityId;
            _objectSelector = objectSelector;
        }

        public override void Execute(object parameter)
        {
            SelectObject();
        }

        private void SelectObject()
        {
            _objectSelector.SelectObject(_eneityId);
        }
    }
}
