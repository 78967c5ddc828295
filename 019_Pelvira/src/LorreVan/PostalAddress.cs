using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace LorreVan
{
    /// <summary>
    /// Represents a postal address, which can be attached via HasAddress to an Element.
    /// </summary>
    /// <remarks>Implementation for IFC is IfcPostalAddress.</remarks>
    public class PostalAddress
    {
        private object _ifc;
        private Model _model;

        internal PostalAddress(object ifc, Model model)
        {
            _ifc = ifc;
            _model = model;
        }

        /// <summary>
        /// Creates a new postal address.
        /// </summary>
        /// <param name="model">Model, in which the address shall be created.</param>
        /// <param name="addressLines">List with lines of the address.</param>
        /// <param name="postalBox">A part of the address.</param>
        /// <param name="town">A part of the address.</param>
        /// <param name="region">A part of the address.</param>
        /// <param name="postalCode">A part of the address.</param>
        /// <param name="country">A part of the address.</param>
        /// <param name="internalLocation">A part of the address.</param>
        public PostalAddress(Model model, IEnumerable<string> addressLines,
            string postalBox = null, string town = null, string region = null,
            string postalCode = null, string country = null, string internalLocation = null)
        {
            _model = model;
            try
            {
                // The null check sits inside the try so the finally still runs; the finally only
                // ends a transaction when a model was given, so a null model never reaches
                // endTransaction.
                if (model == null) { throw new ArgumentNullException("model"); }

                // All writes, including the AddressLines setter below, happen inside this
                // transaction; the setter opens and ends its own nested transaction on the same
                // model.
                model.beginTransaction("Create Address");

                // create new ifc-postal-address with given parameters
                _ifc = (IIfcPostalAddress)model.New(f => f.PostalAddress(ifc =>
                {
                    ifc.InternalLocation = internalLocation; 
                    ifc.PostalBox = postalBox; 
                    ifc.Town = town; 
                    ifc.Region = region; 
                    ifc.PostalCode = postalCode; 
                    ifc.Country = country;
                }));

                // assign address-lines via property
                AddressLines = addressLines;
            }
            finally
            {
                if (model != null) { model.endTransaction(true); }
            }
        }

        /// <summary>
        /// Description for a given type of address
        /// </summary>
        public virtual string Description { get { return (string)Native.Description.GetValueOrDefault(); } }

        /// <summary>
        /// EntityLabel (absolute value).
        /// </summary>
        public int IfcId { get { return Math.Abs(((Xbim.Common.IPersistEntity)_ifc).EntityLabel); } }

        /// <summary>
        /// Model, in which this object exists.
        /// </summary>
        public Model Model { get { return _model; } }

        /// <summary>
        /// Gets the native ifc-object.
        /// </summary>
        public virtual IIfcPostalAddress Native { get { return _ifc as IIfcPostalAddress; } }

        #region Properties of the address (derived: not-settable)
        public string InternalLocation { get { return LabelToString(Native.InternalLocation); } }
        /// <summary>
        /// Reads return a read-only copy, so changes to the returned list do not reach the model.
        /// </summary>
        public IEnumerable<string> AddressLines 
        { 
            get 
            { 
                return new ReadOnlyCollection<string>(
                  Native.AddressLines.Select(a => (string)a).ToList()
                  );
            }
            set
            {
                Model.beginTransaction("Setting Address Lines");
                try
                {
                    // A null or empty value clears all lines; a non-empty value replaces the
                    // existing lines, so setting ["A"] on a list holding ["B"] yields ["A"].
                    Native.AddressLines.Clear();
                    if (value != null && value.Count() > 0)
                        Native.AddressLines.AddRange(value.Select(s => new IfcLabel(s)));
                }
                finally
                {
                    Model.endTransaction(true);
                }
            }
        }
        public string PostalBox { get { return LabelToString(Native.PostalBox); } }
        public string Town { get { return LabelToString(Native.Town); } }
        public string Region { get { return LabelToString(Native.Region); } }
        public string PostalCode { get { return LabelToString(Native.PostalCode); } }
        public string Country { get { return LabelToString(Native.Country); } }
        #endregion

        /// <summary>
        /// Unset optional labels come back as null rather than as an empty string.
        /// </summary>
        private static string LabelToString(IfcLabel? label)
        {
            return label.HasValue ? (string)label.Value : null;
        }

        /// <summary>
        /// Returns the string-representation of this object.
        /// </summary>
        public override string ToString()
        {
            // An empty string is returned rather than throwing when the wrapped object is not an
            // IIfcPostalAddress.
            if (Native == null) { return ""; }

            StringBuilder sb = new StringBuilder(200);
            // Multi-line native text is flattened so the whole address reads as one
            // comma-separated line, with the address lines appended after it.
            sb.Append(Native.ToString().Replace(Environment.NewLine, ", "));
            foreach (IfcLabel s in Native.AddressLines)
            {
                sb.Append(", " + (string)s);
            }
            return sb.ToString();
        }
    }
}
