using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.ViewModels;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    /// T is covariant, so a provider of a derived node type can be used as a provider of
    /// ArchNodeBase.
    /// </summary>
    internal interface IArchNodesProvider<out T>
        where T: ArchNodeBase
    {
        IEnumerable<T> ProvideNodes();
    }

    internal interface IDbEntityProvider
    {
        McDbEntity GetDbEntity();
    }

    internal interface IHighlight
    {
        void Highlight(IEnumerable<ProductNodeBase> storeyObjects);
    }

    /// <summary>
    /// The work can be given as an action taking the transaction, or as the base's plain action or
    /// name of a platform command.
    /// </summary>
    internal interface IPlatformCommandExecutor : IPlatformCommandExecutorBase
    {
        void ExecuteCommand(Action<NodeStorageTransaction> commandAction);
    }

    internal interface IProjectEventMediator
    {
        void MaterialLayerCollectionChanged(StyleGroupNode interestedGroup,
            IMaterialLayerCollectionNode eventSource);
    }

    /// <summary>
    /// Используется для получения списка свойств для выполнения заполнения справочника свойств.
    /// </summary>
    internal interface IProvideProperties
    {
        IEnumerable<PropertySelectorViewModel> ProvideProperties();
    }
}
