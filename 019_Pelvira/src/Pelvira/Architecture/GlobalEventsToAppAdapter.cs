/*
 * Relays host-wide events (command start and end, document activation and closing, completed
 * changes) to every registered IAppBase. Subscription to GlobalEvents follows the registration
 * list: when enabled, handlers attach as the list goes from empty to one app and detach when the
 * last app is removed. Raw event data is converted before fan-out: object ids become Guid arrays,
 * and host documents are wrapped in an Architecture.Document or a new WorkingDocument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture
{
    class GlobalEventsToAppAdapter
    {
        /// <summary>
        /// Lazily created by Instance with no app and subscription enabled, so it subscribes only
        /// once an app registers.
        /// </summary>
        private static GlobalEventsToAppAdapter _instance;
        /// <summary>
        /// When false, registration never touches GlobalEvents, and only direct calls to the relay
        /// methods reach the apps.
        /// </summary>
        private readonly bool _bSubscribeToGlobalEvents;
        private readonly List<IAppBase> _apps = new List<IAppBase>();

        public static GlobalEventsToAppAdapter Instance => _instance ?? (_instance = new GlobalEventsToAppAdapter());

        public GlobalEventsToAppAdapter() : this(null, true) { }

        public GlobalEventsToAppAdapter(IAppBase app, bool bSubscribeToGlobalEvents)
        {
            _bSubscribeToGlobalEvents = bSubscribeToGlobalEvents;
            RegisterApp(app);
        }

        public void RegisterApp(IAppBase app)
        {
            if (app == null) return;
            // The check runs before the add, so subscribing happens only on the empty-to-one
            // transition; a null app returns earlier and never subscribes.
            if (!_apps.Any() && _bSubscribeToGlobalEvents) SubscribeToGlobalEvents();

            // Duplicates are ignored, so each app receives each event once.
            if (!_apps.Contains(app))
                _apps.Add(app);
        }

        public void UnregisterApp(IAppBase app)
        {
            if (app == null) return;
            // Remove returns false for an unknown app, which exits before the empty check and so
            // cannot trigger an extra unsubscribe.
            if (!_apps.Remove(app)) return;
            if (!_apps.Any() && _bSubscribeToGlobalEvents) UnsubscribeFromGlobalEvents();
        }

        #region Public members
        public void OnDocumentActivated(IContainer document)
        {
            foreach (var app in _apps) if (app != null) app.CurrentDocument = document;
        }

        public void OnDocumentClosed(IContainer document)
        {
            // A null document is skipped for every app rather than passed to CloseDocument.
            foreach (var app in _apps) if (document != null) if (app != null) app.CloseDocument(document);
        }

        public void ObjectsDeleted(IContainer document, IEnumerable<Guid> ids)
        {
            foreach (var app in _apps) if (app != null) app.OnObjectsDeleted(document, ids);
        }

        public void ObjectsCreated(IContainer document, IEnumerable<Guid> ids)
        {
            foreach (var app in _apps) if (app != null) app.OnObjectsCreated(document, ids);
        }

        public void ChangesCompleted(IContainer document, McObjectId[] changedObjects)
        {
            foreach (var app in _apps) if (app != null) app.OnChangesCompleted(document, changedObjects);
        }
        #endregion

        #region Internal members
        internal void OnCommandEnded()
        {
            foreach (var app in _apps) if (app != null) app.OnCommandEnded();
        }

        internal void OnCommandStart()
        {
            foreach (var app in _apps) if (app != null) app.OnCommandStarted();
        }
        #endregion

        #region Private helpers

        private void SubscribeToGlobalEvents()
        {
            GlobalEvents.CommandStart += GlobalEvents_OnCommandStart;
            GlobalEvents.CommandEnded += GlobalEvents_OnCommandEnded;
            GlobalEvents.ActivateDocument += GlobalEvents_ActivateDocument;
            GlobalEvents.CloseDocument += GlobalEvents_CloseDocument;
            GlobalEvents.ChangesCompleted += GlobalEvents_ChangesCompleted;
        }

        private void UnsubscribeFromGlobalEvents()
        {
            GlobalEvents.CommandStart -= GlobalEvents_OnCommandStart;
            GlobalEvents.CommandEnded -= GlobalEvents_OnCommandEnded;
            GlobalEvents.ActivateDocument -= GlobalEvents_ActivateDocument;
            GlobalEvents.CloseDocument -= GlobalEvents_CloseDocument;
            GlobalEvents.ChangesCompleted -= GlobalEvents_ChangesCompleted;
        }

        /// <summary>
        /// Dispatches up to three calls, in the order deleted, created, changed. Each runs only
        /// when its set is non-empty and gets its own new WorkingDocument, so an event with two
        /// erased ids and nothing else yields a single ObjectsDeleted call.
        /// </summary>
        private void GlobalEvents_ChangesCompleted(object sender, ChangesEventsArgs e)
        {
            var deleted = e.getErased().Select(id => id.ToGuid()).ToArray();
            if (deleted.Any()) ObjectsDeleted(document: new WorkingDocument(), ids: deleted);
            var created = e.getAppended().Select(id => id.ToGuid()).ToArray();
            if (created.Any()) ObjectsCreated(document: new WorkingDocument(), ids: created);
            var changed = e.getChanged();
            if (changed.Any()) ChangesCompleted(document: new WorkingDocument(), changedObjects: changed);
        }

        private void GlobalEvents_CloseDocument(object sender, DocumentEventArgs e)
        {
            // Each event wraps the host document in a fresh Architecture.Document.
            OnDocumentClosed(new Architecture.Document(e.Document));
        }

        private void GlobalEvents_ActivateDocument(object sender, DocumentEventArgs e)
        {
            OnDocumentActivated(new Architecture.Document(e.Document));
        }

        /// <summary>
        /// The string argument is ignored; apps only learn that a command ended.
        /// </summary>
        private void GlobalEvents_OnCommandEnded(object sender, StringEventArgs e)
        {
            OnCommandEnded();
        }

        private void GlobalEvents_OnCommandStart(object sender, StringEventArgs e)
        {
            OnCommandStart();
        }

        #endregion
    }
}
