/*
 * Extends the base control-word metadata, whose constructor receives the word's type, with a
 * handler delegate that takes the control word's event arguments, stored once at construction and
 * exposed read-only.
 */
namespace Pelvira.Text.Rtf {
    using System;

    internal class RtfReaderControlWordMetadata : RtfControlWordMetadata {
        #region Data members

        private readonly Action< RtfControlWordOccurredEventArgs > _controlWordProcessor;
        #endregion
        #region Constructors

        public RtfReaderControlWordMetadata( RtfControlWordType controlWordType, Action< RtfControlWordOccurredEventArgs > controlWordProcessor )
            : base( controlWordType ) {
            _controlWordProcessor = controlWordProcessor;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Returns whatever delegate the constructor received, with no null check, so it can be
        /// null.
        /// </summary>
        public Action< RtfControlWordOccurredEventArgs > ControlWordProcessor {
            get {
                return ( _controlWordProcessor );
            }
        }
        #endregion
    }
}
