/*
 * Event data for one RTF control word: its text, its metadata and an optional integer parameter.
 * The two-argument constructor leaves HasParameter false and Parameter 0. The three-argument
 * constructor chains to it and then records the parameter.
 */
namespace Pelvira.Text.Rtf
{
    using System;
    using Pelvira;

    public class RtfControlWordOccurredEventArgs : EventArgs
    {
        private string _controlWord;
        private RtfControlWordMetadata _controlWordMetadata;
        private bool _hasParameter;
        private int _parameter;

        public RtfControlWordOccurredEventArgs(string controlWord, RtfControlWordMetadata controlWordMetadata)
        {
            _controlWord = controlWord;
            _controlWordMetadata = controlWordMetadata;
        }

        public RtfControlWordOccurredEventArgs(string controlWord, int parameter, RtfControlWordMetadata controlWordMetadata)
            : this(controlWord, controlWordMetadata)
        {
            _hasParameter = true;
            _parameter = parameter;
        }

        public string ControlWord
        {
            get { return _controlWord; }
        }

        public RtfControlWordMetadata ControlWordMetadata
        {
            get { return _controlWordMetadata; }
        }

        /// <summary>
        /// Needed because Parameter alone cannot tell a missing parameter from an explicit 0.
        /// </summary>
        public bool HasParameter
        {
            get { return _hasParameter; }
        }

        public int Parameter
        {
            get { return _parameter; }
        }
    }
}
