/*
 * Event data for a finished IFC operation, carrying an error message that stays writable after
 * construction.
 */
using System;

namespace Pelvira.Architecture.Ifc

{
    class IfcOperationCompletedEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }


        public IfcOperationCompletedEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
