/*
 * Event-argument types hand native document, parameter, selection and update data to managed event
 * handlers. Some copy their data into managed values in the constructor, such as the wrapped
 * document, path strings, parameter values and ids, and the isolation target with its visibility.
 * Others keep the raw native pointers and read or write through them later, so they depend on the
 * native memory staying alive. The disposable types send both the finalizer and the public Dispose
 * through Dispose(bool).
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.DatabaseServices;

namespace Pelvira.AplicationServices
{
    public sealed partial class DocumentEventArgs : EventArgs, IDisposable
    {
        internal McDocument m_doc;
        internal string m_savePath;
        /// <summary>
        /// Both the document wrapper and the path string are built here, so the properties later
        /// return managed values without touching the native pointers again.
        /// </summary>
        internal unsafe DocumentEventArgs(global::IMcDocument* doc, char* szPath)
        {
            this.m_doc = Module1.WrapDocument(doc);
            this.m_savePath = Module1.PtrToString(szPath);
        }
        internal unsafe DocumentEventArgs(global::IMcDocument* doc)
        {
            this.m_doc = Module1.WrapDocument(doc);
            this.m_savePath = string.Empty;
        }

        ~DocumentEventArgs()
        {
            Dispose(false);
        }

        public McDocument Document
        {
            get { return this.m_doc; }
        }

        public string SavePath
        {
            get { return this.m_savePath; }
        }

        /// <summary>
        /// The flag is read from the wrapped document on each access rather than captured at
        /// construction, so it can differ between reads.
        /// </summary>
        public bool IsHidden
        {
            get { return this.m_doc .IsHidden ; }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
        }

        /// <summary>
        /// Standard dispose pattern: the finalizer and this method both route through
        /// Dispose(bool), and SuppressFinalize stops the finalizer from running a second time after
        /// an explicit call.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public sealed partial class ParamEventArgs: EventArgs, IDisposable
    {
        internal McDocument m_doc;
        internal object m_param;
        internal int m_idParam;
        internal string m_sidParam;

        /// <summary>
        /// The new value is read out of the variant, the numeric id comes from vep, and the text id
        /// is copied from the character pointer returned by veo. All of them become managed data
        /// before the handler sees them.
        /// </summary>
        internal unsafe ParamEventArgs(global::IMcDocument* pMcDoc, global::McParamId* parId, global::MCSVariant* varNew)
        {
            this.m_doc = Module1.WrapDocument(pMcDoc);
            this.m_param = Module1.ReadVariantValue(varNew);
            this.m_idParam = Module1.vep(parId);
            this.m_sidParam = new string (Module1.veo(parId)) ;
        }

        ~ParamEventArgs()
        {
            Dispose(false);
        }

        public McDocument Document
        {
            get { return this.m_doc; }
        }
        public Object Parameter 
        {
            get { return this.m_param; }
        }
        public int idParam
        {
            get { return this.m_idParam; }
        }
        public string sidParam
        {
            get { return this.m_sidParam; }
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public sealed partial class StringEventArgs : EventArgs
    {
        internal string m_str;
        /// <summary>
        /// new string(char*) copies characters up to the first null terminator, so the result does
        /// not depend on the native buffer afterwards.
        /// </summary>
        internal unsafe StringEventArgs(char* szPath)
        {
            this.m_str = new string(szPath);
        }

        public string Value
        {
            get { return this.m_str; }
        }
    }

    public sealed partial class SelChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the pointer is stored, not a copy of the ids. GetSelection converts the native
        /// array each time it is called, so it relies on that array still being alive.
        /// </summary>
        internal unsafe global::mcsWorkIDArray* m_pIds;

        internal unsafe SelChangedEventArgs(global::mcsWorkIDArray* ids)
        {
            this.m_pIds = ids;
        }

        public unsafe McObjectId[] GetSelection()
        {
            return Module1.rcw(m_pIds);
        }
    }

    public sealed partial class ObjectEventArgs : EventArgs
    {
        internal McObjectId m_id;

        public McObjectId ObjectId
        {
            get { return this.m_id; }
        }
    }

    public sealed class UpdateIsAboutToEndEventArgs : EventArgs
    {
        /// <summary>
        /// Points at the caller's own flag. Setting NeedReRunUpdate writes straight into that
        /// native memory, and that write is how a handler asks for another update pass.
        /// </summary>
        internal unsafe bool* m_pbRUA;
        internal unsafe McSessionObjectInfo* m_info;

        internal unsafe UpdateIsAboutToEndEventArgs(bool* pbRunUpdateAgain, McSessionObjectInfo* pUpdateInfo)
        {
            this.m_pbRUA = pbRunUpdateAgain;
            this.m_info = pUpdateInfo;
        }

        public unsafe bool NeedReRunUpdate
        {
            // The flag is read as a raw byte, so any non-zero byte counts as true, not only the
            // value 1.
            get { return *(byte*)this.m_pbRUA != 0; }
            set { *this.m_pbRUA = value; }
        }
    }
    
    public sealed partial class ChangesEventsArgs : EventArgs
    {
        /// <summary>
        /// The session info pointer is stored as given, without copying what it points to.
        /// </summary>
        internal unsafe McSessionObjectInfo* m_info;
        
        public  unsafe ChangesEventsArgs(McSessionObjectInfo* info)
        {
            this.m_info = info;
        }
    }

    public sealed class IsolationStateChangedEventArgs : EventArgs, IDisposable
    {
        internal McObjectId  m_idObject;
        internal bool m_bVisible;

        /// <summary>
        /// Both values are plain copies, so this type holds no native pointers.
        /// </summary>
        internal IsolationStateChangedEventArgs(McObjectId IdObject, [MarshalAs(UnmanagedType.U1)] bool bVisible)
        {
            this.m_idObject = IdObject;
            this.m_bVisible = bVisible;
        }

        ~IsolationStateChangedEventArgs()
        {
            Dispose(false);
        }

        public McObjectId ObjectID
        {
            get { return this.m_idObject; }
        }
        
        public bool Visible
        {
            get { return this.m_bVisible; }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
