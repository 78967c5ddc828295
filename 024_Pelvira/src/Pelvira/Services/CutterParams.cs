/*
 * Holds cutting options as public fields. The unsafe constructor fills them by handing a native
 * parameter structure to Init.
 */
using System;
using System.Collections.Generic;

namespace Pelvira.Services
{
    public partial class CutterParams
    {
        public bool CreateInside;
        public bool CreateOutside;
        public bool DeleteCoincident;
        public bool DeleteReverse;
        public bool WatchSkipGost;
        public ValueType CutTolerance;
        public bool SkipDesignElement;
        /// <summary>
        /// The list reference is readonly, but its items can still be added or removed.
        /// </summary>
        public readonly List<int> SkipLineGost = new List<int>();

        /// <summary>
        /// The pointer must stay valid while Init reads it.
        /// </summary>
        internal unsafe CutterParams(global::CutterParams* @params)
        {
            Init(@params);
        }
    }
}
