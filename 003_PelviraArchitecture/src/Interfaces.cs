/*
 * Declares the internal contracts that the architecture module's types implement and consume. They
 * cover node identity and naming, owner and collection pairs for sites, buildings and storeys,
 * document lifecycle events, by-name access to entity properties, file persistence keyed by Guid,
 * progress and user notification, and object selection and placement. Only signatures are declared
 * here, so ordering, null handling and failure behaviour are decided by each implementer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.Gui;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal interface IAppPanelController
    {
        void RefreshWith(AppPanelViewModel panelViewModel);
    }

    /// <summary>
    /// DocumentClosed and CurrentDocumentClosed are separate events, so subscribing to one does not
    /// deliver the other.
    /// </summary>
    internal interface IArchAppBase
    {
        event EventHandler<ArchDocumentEventArgs> DocumentActivated;
        event EventHandler<ArchDocumentEventArgs> DocumentClosed;
        event EventHandler<ArchDocumentEventArgs> CurrentDocumentClosed;
    }

    /// <summary>
    /// ArchNodeComparer casts these to ArchNodeBase, so any other implementation always compares as
    /// equal there.
    /// </summary>
    internal interface IArchNode
    {
        Guid Id { get;}
        string Name {get; set;}
    }

    internal interface IArchNodeWithProperties: IArchNode
    {
        ICustomTypeDescriptor Properties{get;}
    }

    internal interface IBuildingCollection: IEnumerable<BuildingNode>
    {
        BuildingNode Create(string name);
    }

    internal interface IBuildingOwner
    {
        IBuildingCollection Buildings {get;}
    }

    /// <summary>
    /// The out parameter lets a collection of a derived element type be used where one of a base
    /// type is expected. Add takes only a category, so the collection creates the element itself.
    /// </summary>
    internal interface ICategoryCollection<out T> : IEnumerable<T>
    {
        T this[StoreyObjectCategory category] { get; }
        void Add(StoreyObjectCategory category);
    }

    internal interface IContainer
    {
        void Add(object item);
        void Remove(object item);
        Guid Id {get;}
        IEnumerable<object> Objects{get;}
        IMcIfcEntity GetMcIfcEntity(Guid id);
    }

    /// <summary>
    /// in and out variance let a converter from a base source to a derived result stand in for
    /// narrower or wider uses.
    /// </summary>
    internal interface IConverter<in TSource, out TResult>
    {
        TResult Convert(TSource value);
    }

    internal interface IDbEntity
    {
        McEntity Entity { get; }

        IEnumerable<PropertyDescriptor> ObjectProperties { get; }
        void SetObjProperty(string propertyName, Object propertyValue);
        Object GetObjProperty(string propertyName);
    }

    internal interface IEntityTypeNameProvider
    {
        string GetLocalizedTypeName(Type mcEntityType);
        string GetLocalizedTypeName<T>() where T : McEntity;
    }

    /// <summary>
    /// Both directions report success as a bool rather than throwing, and the Guid key selects
    /// which stored data is written or read.
    /// </summary>
    internal interface IFilePersister
    {
        bool PersistDataFromFile(string fullFileName, Guid key);
        bool ReadDataToFile(string fullFileName, Guid key);
    }

    internal interface ILongNameOwner
    {
        string LongName { get; set; }
    }

    /// <summary>
    /// Выполняет уведомление пользователя о состоянии работы приложения.
    /// </summary>
    internal interface INotifier
    {
        /// <summary>
        /// Выводит сообщение о состоянии работы приложения.
        /// </summary>
        /// <param name="message">Сообщение о состоянии работы приложения.</param>
        void Notify(string message);
    }

    internal interface IObjectPlacer
    {
        void StartObjectPlacement();
    }

    internal interface IObjectSelector
    {
        void SelectObject(McObjectId someEntityId);
    }

    /// <summary>
    /// The caller supplies the RepositoryTransaction, so selection reads happen inside the caller's
    /// transaction.
    /// </summary>
    internal interface IObjectsSelector<out T>
    {
        IEnumerable<T> SelectObjects(RepositoryTransaction transaction);
    }

    internal interface IParamManager
    {
        bool GetBoolParam(Int32 idParam);
        Int32 GetInt32Param(Int32 idParam);
        String GetStringParam(Int32 idParam);
    }

    internal interface IProgressListener : IDisposable
    {
        void SetProgress(Int32 progressPercentage);
        void SetMessage(String progressMessage);
    }

    internal interface IPropertyNameLocalizer
    {
        void SetPropertyDisplayName(string propertyName, string displayName);
        string GetPropertyDisplayName(string propertyName);
    }

    internal interface ISiteCollection : IEnumerable<SiteNode>
    {
        SiteNode Create(string name);
    }

    internal interface ISiteOwner
    {
        ISiteCollection Sites { get; }
    }

    /// <summary>
    /// The two overloads create a storey on one level or across several. ArchNodeComparer later
    /// orders storeys by their lowest-elevation level.
    /// </summary>
    internal interface IStoreyCollection : IEnumerable<StandardStoreyNode>
    {
        StandardStoreyNode Create(string name, LevelNode level);
        StandardStoreyNode Create(string name, IEnumerable<LevelNode> levels);
    }

    /// <summary>
    /// Levels is exposed next to Storeys so callers can pick the LevelNode values that the storey
    /// Create overloads need.
    /// </summary>
    internal interface IStoreyOwner
    {
        IStoreyCollection Storeys { get; }
        LevelCollectionNode Levels { get; }
    }
}
