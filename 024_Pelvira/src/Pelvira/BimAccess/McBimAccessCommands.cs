using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.AplicationServices;

namespace Pelvira.BimAccess
{
    /// <summary>
    /// What the running command did to the IFC models: the objects it erased, restored, hid and
    /// showed (by handle) and the nodes whose state it changed; the IFC panel reads them when the
    /// command ends. The host's import and export of model parameters go through its dialogs.
    /// </summary>
    public partial class McBimAccess
    {
        private static readonly HashSet<long> s_commandErased = new HashSet<long>();
        private static readonly HashSet<long> s_commandRestored = new HashSet<long>();
        private static readonly HashSet<long> s_commandHidden = new HashSet<long>();
        private static readonly HashSet<long> s_commandShown = new HashSet<long>();
        private static readonly HashSet<Guid> s_commandChangedNodes = new HashSet<Guid>();

        static McBimAccess()
        {
            GlobalEvents.CommandStart += delegate
            {
                foreach (HashSet<long> handles in new[] { s_commandErased, s_commandRestored, s_commandHidden, s_commandShown })
                    handles.Clear();
                s_commandChangedNodes.Clear();
            };
        }

        public ICollection<long> GetCommandErasedObjects() { return s_commandErased.ToList(); }

        public ICollection<long> GetCommandRestoredObjects() { return s_commandRestored.ToList(); }

        public ICollection<long> GetCommandHiddenObjects() { return s_commandHidden.ToList(); }

        public ICollection<long> GetCommandShownObjects() { return s_commandShown.ToList(); }

        public ICollection<Guid> GetCommandChangedNodes() { return s_commandChangedNodes.ToList(); }

        /// <summary>Imports the parameters of the document's models from a file the host asks for: the console host has no dialog.</summary>
        public bool ImportModelParameters(McObjectId idDoc)
        {
            return false;
        }

        /// <summary>Exports the parameters of the document's models to a file the host asks for: the console host has no dialog.</summary>
        public void ExportModelParameters(McObjectId idDoc)
        {
        }

        private static void NoteVisibility(Guid node, long handle, bool visible)
        {
            (visible ? s_commandShown : s_commandHidden).Add(handle);
            (visible ? s_commandHidden : s_commandShown).Remove(handle);
            s_commandChangedNodes.Add(node);
        }
    }
}
