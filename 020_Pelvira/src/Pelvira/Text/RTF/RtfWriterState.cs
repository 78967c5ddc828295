namespace Pelvira.Text.Rtf
{
    using System.Collections.Generic;


    /// <summary>
    /// Represents state of an <see cref="RtfWriter"/> instance.
    /// </summary>
    public class RtfWriterState
    {
        private readonly RtfWriter _rtfWriter;
        private RtfWriterTextFormat _textFormat;

        private readonly Stack<Data> _previousData;
        private RtfWriterDocumentState _documentState;


        /// <summary>
        /// Initializes a new <see cref="RtfWriterState"/> instance.
        /// </summary>
        /// <param name="rtfWriter">The <see cref="RtfWriter"/> instance for which the new instance is created.</param>
        internal RtfWriterState(RtfWriter rtfWriter)
        {
            _rtfWriter = rtfWriter;

            _textFormat = new RtfWriterTextFormat(rtfWriter);

            _previousData = new Stack<Data>();
        }


        /// <summary>
        /// Gets a specified <see cref="RtfReaderState"/> instance which represents default values.
        /// </summary>
        internal RtfReaderState Defaults
        {
            // Builds a new reader state on every access, so callers can change the result without
            // affecting the writer defaults.
            get
            {
                return new RtfReaderState
                {
                    TextFormat = TextFormat._defaults
                };
            }
        }

        /// <summary>
        /// Gets the state of text formatting.
        /// </summary>
        public RtfWriterTextFormat TextFormat
        {
            get { return _textFormat; }
        }


        /// <summary>
        /// Fixes the current state of text formatting, and saves it as previous values.
        /// </summary>
        public void Fix()
        {
            TextFormat.Fix();
        }

        /// <summary>
        /// Sets corresponding states of RTF writer object as indicated by the specified <see cref="RtfReaderState"/> instance and feature flags.
        /// </summary>
        /// <param name="readerState">An <see cref="RtfReaderState"/> instance that provides parameter values for setting the current state of the writer.</param>
        /// <param name="features">Specifies the RTF features the writer should take into account.</param>
        public void Set(RtfReaderState readerState, RtfFeatures features)
        {
            TextFormat.Set(readerState.TextFormat, features);
        }


        /// <summary>
        /// Delegates to the text format. Any saved entries on the stack are left in place.
        /// </summary>
        internal void Purge()
        {
            _textFormat.Purge();
        }

        /// <summary>
        /// Restores the formatting most recently saved by SaveCurrent and returns how many saved
        /// entries remain, so 0 means the outermost save was just restored. With nothing saved, the
        /// current format is left untouched and -1 is returned.
        /// </summary>
        internal int RestorePrevious()
        {
            if (_previousData.Count > 0)
            {
                Data d = _previousData.Pop();
                TextFormat._data = d.TextFormatData;
                return _previousData.Count;
            }

            return -1;
        }

        /// <summary>
        /// Pushes the current formatting data and returns the new depth, so the first save returns
        /// 1. Each call should be matched by one RestorePrevious to keep the stack balanced.
        /// </summary>
        internal int SaveCurrent()
        {
            Data d = new Data
            {
                TextFormatData = TextFormat._data
            };
            _previousData.Push(d);

            return _previousData.Count;
        }

        /// <summary>
        /// Forwards a document state change to the text format only when the state actually
        /// differs, so repeating the same state does nothing.
        /// </summary>
        internal void SetDocumentState(RtfWriterDocumentState newDocumentState)
        {
            if (_documentState != newDocumentState)
            {
                _documentState = newDocumentState;
                TextFormat.SetDocumentState(newDocumentState);
            }
        }


        /// <summary>
        /// A snapshot of the formatting data held on the save stack. It is a struct, so each pushed
        /// entry is a separate value.
        /// </summary>
        private struct Data
        {
            public RtfWriterTextFormat.Data TextFormatData;
        }
    }
}
