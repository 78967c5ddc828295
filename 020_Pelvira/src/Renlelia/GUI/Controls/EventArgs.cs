/*
 * Event data carrying one settable value of any type as Context.
 */
using System;

namespace Renlelia.GUI.Controls
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T context)
        {
            Context = context;
        }
        public T Context { get; set; }
    }
}
