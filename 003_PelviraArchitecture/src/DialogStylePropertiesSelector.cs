/*
 * Lets the user pick style properties taken from a database entity. The entity comes from the
 * provider and is compared with the style's category. When they match, a modal selection dialog
 * owned by the main window is shown, and the chosen properties are returned only if the user
 * confirms.
 */
using System.Collections.Generic;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.ViewModels;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class DialogStylePropertiesSelector : IProvideProperties
    {
        private readonly IDbEntityProvider _dbEntityProvider;
        private readonly StyleNode _style;
        private readonly IDialogManager _dialogManager;

        public DialogStylePropertiesSelector(IDbEntityProvider dbEntityProvider, StyleNode style, IDialogManager dialogManager)
        {
            _dbEntityProvider = dbEntityProvider;
            _style = style;
            _dialogManager = dialogManager;
        }

        public IEnumerable<PropertySelectorViewModel> ProvideProperties()
        {
            var dbEntity = _dbEntityProvider.GetDbEntity();

            // An entity of another category gives an empty list without any dialog being shown.
            if (GetEntityCategory(dbEntity) != _style.Category)
                return new List<PropertySelectorViewModel>();

            var vm = new SelectPropertiesViewModel(dbEntity, _style);
            // A view model without a property list never opens the dialog. A cancelled dialog also
            // ends in the empty list below, so callers never receive null.
            if (vm.Properties != null && _dialogManager.ShowDialog<SelectStylePropertiesDialog>(McContext.MainWindow().Handle, vm))
                return vm.Properties;

            return new List<PropertySelectorViewModel>();
        }

        private static StyleCategory GetEntityCategory(McDbEntity dbEntity)
        {
            return StyledObject.GetCategory(dbEntity);
        }
    }
}
