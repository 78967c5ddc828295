/*
 * A value-type key that pairs a Guid with a context string. Two keys are equal only when both
 * parts match.
 */
using System;
namespace Pelvira.Architecture.Tools
{
    internal struct ComplexGuid
    {
        private readonly Guid _guid;
        private readonly string _contextId;

        public ComplexGuid(Guid guid, string contextId)
        {
            _guid = guid;
            _contextId = contextId;
        }

        public Guid Guid => _guid;

        public string ContextId => _contextId;

        public override bool Equals(object obj)
        {
            if (!(obj is ComplexGuid))
            {
                return false;
            }

            var guid = (ComplexGuid)obj;
            // String == is an ordinal, case-sensitive comparison, and two null context ids count
            // as equal.
            return _guid == guid._guid &&
                   _contextId == guid._contextId;
        }

        public override int GetHashCode()
        {
            // A null context id contributes 0, so the hash reduces to that of the Guid alone.
            return _guid.GetHashCode() ^
                   (_contextId?.GetHashCode() ?? 0);
        }
    }
}
