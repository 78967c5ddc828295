/*
 * Project holds an IRFProject pointer, either passed in directly or taken from another Project,
 * and returns it from GetImpObj.
 */
using System.Runtime.ExceptionServices;
using Pelvira.DatabaseServices;
using Multicad.DotNetStub;
using Pelvira.Geometry;
using Pelvira;
using Pelvira.Reinforcements;
using Pelvira.Runtime;
using Pelvira.Services;

namespace Pelvira.Reinforcements
{
    public sealed class Project
    {
        private unsafe IRFProject* m_pProject;

        internal unsafe IRFProject* GetImpObj()
        {
            return this.m_pProject;
        }

        public unsafe Project(IRFProject* pPrj)
        {
            this.m_pProject = pPrj;
        }

        /// <summary>
        /// Both objects then share one native pointer, and a null pPrj throws
        /// NullReferenceException.
        /// </summary>
        public unsafe Project(Project pPrj)
        {
            this.m_pProject = pPrj.GetImpObj();
        }
    }
}
