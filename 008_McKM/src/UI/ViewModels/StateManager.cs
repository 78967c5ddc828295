using System;
using System.Collections.Generic;
using Pelvira;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// The undo and redo of a dialog: the snapshots of its settings (streams) in the order they were
    /// made, and the current one. A new snapshot drops those that were undone; undo and redo move to
    /// the previous or next one and tell the dialog (StateChanged), which reads it back.
    /// </summary>
    public class StateManager
    {
        private readonly List<McStream> m_states = new List<McStream>();

        public event EventHandler StateChanged;

        /// <summary>The index of the current snapshot, -1 when there is none.</summary>
        public int CurrentStateIndex { get; private set; } = -1;

        public int TotalStatesCount
        {
            get { return m_states.Count; }
        }

        public McStream CurrentState
        {
            get { return CurrentStateIndex < 0 ? null : m_states[CurrentStateIndex]; }
        }

        public bool CanUndo
        {
            get { return CurrentStateIndex > 0; }
        }

        public bool CanRedo
        {
            get { return CurrentStateIndex < m_states.Count - 1; }
        }

        public void AddState(McStream stream)
        {
            m_states.RemoveRange(CurrentStateIndex + 1, m_states.Count - CurrentStateIndex - 1);
            m_states.Add(stream);
            CurrentStateIndex = m_states.Count - 1;
        }

        public void Undo()
        {
            if (CanUndo)
                MoveTo(CurrentStateIndex - 1);
        }

        public void Redo()
        {
            if (CanRedo)
                MoveTo(CurrentStateIndex + 1);
        }

        private void MoveTo(int index)
        {
            CurrentStateIndex = index;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
