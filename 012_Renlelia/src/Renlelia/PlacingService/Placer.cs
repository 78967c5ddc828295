/*
 * Entry point for placement. It creates BaseTemplate objects bound to itself and keeps lists of
 * joints and new objects, both empty at construction. Disposing it through IDisposable calls
 * Place, so a using block ends with placement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Renlelia.PlacingService.Wrappers;
using Renlelia.PlacingService.Joints;


using Pelvira;
using Pelvira.DataServices;

namespace Renlelia.PlacingService
{
    public sealed class Placer : IDisposable
    {
        internal List<IJoint> Joints { get; private set; }
        internal List<PObject> NewObjects { get; private set; }

        public Placer()
        {
            this.Joints = new List<IJoint>();
            this.NewObjects = new List<PObject>();
        }

        public BaseTemplate LoadTemplate(ulong objectId)
        {
            return new BaseTemplate(this, objectId);
        }

        /// <summary>
        /// Hidden from editor IntelliSense lists, though callers can still invoke it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Place()
        {

        }

        #region Члены IDisposable

        /// <summary>
        /// This is an explicit implementation, so Dispose is reached only through an IDisposable
        /// cast or a using statement.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Place();
        }

        #endregion
    }
}
