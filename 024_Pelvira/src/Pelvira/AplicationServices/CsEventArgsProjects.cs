/*
 * Event arguments for a project loaded with its document, a view's camera changing, and a document
 * with conversion data. The first two wrap native pointers into new managed wrappers when built,
 * so a null pointer gives a null property, and their Dispose only drops those references. The
 * third holds the managed objects it is given, and handlers may change whether the original
 * reinforcement objects may be erased.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.ReinforcementsObsolete;
using Pelvira.Projects;
using Pelvira.DatabaseServices;

namespace Pelvira.AplicationServices
{
    public sealed class ProjectLoadedEventArgs : EventArgs, IDisposable
    {
        internal McProject m_project;
        internal McDocument m_doc;
        internal unsafe ProjectLoadedEventArgs(IMcProject* pProject, IMcDocument* pDoc)
        {
            // Each call builds a new wrapper, so Project and Document are distinct objects from
            // other wrappers of the same pointers.
            this.m_project = Module1.WrapProject(pProject);
            this.m_doc = Module1.WrapDocument(pDoc);
        }

        ~ProjectLoadedEventArgs()
        {
            this.Dispose(false);
            
        }

        void Dispose_()
        {
            // Only the references are dropped; the wrappers themselves are not disposed here, and
            // the properties return null afterwards.
            this.m_project = null;
            this.m_doc = null;
        }
        void Dispose_(bool complete)
        {
            this.Dispose_();
        }
        
        public McProject Project
        {
            get { return this.m_project; }
        }

        public McDocument Document
        {
            get { return this.m_doc; }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a == true)
                this.Dispose_(true);
            else
                this.Dispose_();
        }

        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose the finalizer is not needed, so it is suppressed.
            GC.SuppressFinalize(this);
        }
    }

    public sealed class ViewCameraChangedArgs : EventArgs, IDisposable
    {
        internal NativeView m_view;

        internal unsafe ViewCameraChangedArgs(IMcsNativeView* pView)
        {
            // Null when pView is null; View also returns null after Dispose.
            this.m_view = Module1.WrapNativeView(pView);
        }

        ~ViewCameraChangedArgs()
        {
            this.Dispose(false);
        }

        void Dispose_()
        {
            this.m_view = null;
        }

        void Dispose_(bool complete)
        {
            this.Dispose_();
        }


        public NativeView View
        {
            get { return this.m_view; }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            if (a == true)
                this.Dispose_(true);
            else
                this.Dispose_();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public sealed class ObsoleteReinforcementsDocumentEventArgs : EventArgs, IDisposable
    {
        internal McDocument m_doc;
        internal ConvertData m_data;
        internal bool m_bEnableEraseRFObjects;

        internal ObsoleteReinforcementsDocumentEventArgs(McDocument doc, ConvertData data, [MarshalAs(UnmanagedType.U1)] bool bEraseOriginRFObjects)
        {
            this.m_doc = doc;
            this.m_data = data;
            this.m_bEnableEraseRFObjects = bEraseOriginRFObjects;
        }

        ~ObsoleteReinforcementsDocumentEventArgs()
        {
            Dispose(false);
        }

        public McDocument Document
        {
            get { return this.m_doc; }
        }

        /// <summary>
        /// Reads through m_doc, so it throws NullReferenceException when the document given was
        /// null.
        /// </summary>
        public bool IsHidden
        {
            get { return this.m_doc.IsHidden; }
        }

        public ConvertData ConvertData
        {
            get { return this.m_data;}
        }

        public bool IsEnableEraseOriginRFObjects
        {
            get { return this.m_bEnableEraseRFObjects; }
            // Settable, so an event handler can change whether the original reinforcement objects
            // may be erased.
            set { this.m_bEnableEraseRFObjects = value; }
            }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
        }

        public void Dispose()
        {
            // The Dispose(bool) of this class does nothing, so this only suppresses the finalizer.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
