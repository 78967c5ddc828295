/*
 * Read-only event data for a built solid feature: the host solid id, the sub-solid id, the feature
 * Guid and the feature index. The fields are internal, so only this assembly fills them. The
 * public getters return the fields unchanged.
 */
using Pelvira.Runtime;
using System;

namespace Pelvira.AplicationServices
{
	public sealed class SolidBodyFeatureIsBuiltArgs : EventArgs
	{
        internal McObjectId m_idHS;

        internal McObjectId m_idSubSolid;

        internal Guid m_idMdFtr;

        internal int m_idxFtr;

        public McObjectId HostSolidID
        {
            get
            {
                return this.m_idHS;
            }
        }

        public McObjectId SubSolidID
        {
            get
            {
                return this.m_idSubSolid;
            }
        }

        public Guid FeatuireID
        {
            get
            {
                return this.m_idMdFtr;
            }
        }

        public int IdxFeatuire
        {
            get
            {
                return this.m_idxFtr;
            }
        }
	}
}
