/*
 * Loads the fits dictionary lazily. The first read of FitsDictionary calls LoadFitTable, and later
 * reads return the stored dictionary.
 */
using System.Collections.Generic;

namespace Pelvira.Dimensions
{
    public partial class McFitsDataTable
    {
        private Dictionary<string, IEnumerable<McFitData>> _fitsDictionary;

        public Dictionary<string, IEnumerable<McFitData>> FitsDictionary
        {
            get
            {
                // If LoadFitTable leaves the field null, every read tries again and returns null.
                if (_fitsDictionary == null)
                {
                    LoadFitTable();
                }
                return _fitsDictionary;
            }
        }
    }
}
