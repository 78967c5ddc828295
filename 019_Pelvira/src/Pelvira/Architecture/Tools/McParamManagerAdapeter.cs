/*
 * Exposes the static McParamManager getters through the IParamManager interface, passing each
 * parameter id straight through, so callers depend only on the interface.
 */
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.Tools
{
    internal class McParamManagerAdapeter : IParamManager
    {
        public bool GetBoolParam(int idParam)
        {
            return McParamManager.GetBoolParam(idParam);
        }

        public int GetInt32Param(int idParam)
        {
            return McParamManager.GetInt32Param(idParam);
        }

        public string GetStringParam(int idParam)
        {
            return McParamManager.GetStringParam(idParam);
        }
    }
}
