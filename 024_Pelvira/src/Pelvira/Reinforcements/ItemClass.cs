/*
 * ItemClass stores the IRFItemClass pointer given to its constructor and returns it unchanged from
 * GetImpObj, without converting, copying or releasing it.
 */
using System.Runtime.ExceptionServices;
using Pelvira.Geometry;

namespace Pelvira.Reinforcements
{
    public sealed class ItemClass
    {
        private unsafe IRFItemClass* m_pItemClass;

        internal unsafe IRFItemClass* GetImpObj()
        {
            return this.m_pItemClass;
        }

        public unsafe ItemClass(IRFItemClass* pItemClass)
        {
            this.m_pItemClass = pItemClass;
        }
    }
}
