/*
 * Gathers the settings a property grid container exposes: its helper, container style, editor and
 * property definitions, and its categorizing, sorting, auto-generation and filter state.
 */
using System.Windows;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    #region interface IPropertyContainer

    interface IPropertyContainer
    {
        ContainerHelperBase ContainerHelper { get; }

        Style PropertyContainerStyle { get; }

        EditorDefinitionCollection EditorDefinitions { get; }

        PropertyDefinitionCollection PropertyDefinitions { get; }

        bool IsCategorized { get; }

        bool IsSortingEnabled { get; }

        bool AutoGenerateProperties { get; }

        FilterInfo FilterInfo { get; }
    }
	#endregion
}
