/*
 * Pairs a Guid with an optional string id into one value whose equality compares both parts, so
 * the pair can serve as a single dictionary or set key.
 */
namespace Pelvira.Architecture.Tools
{
    using System;

    internal struct ComplexGuid
    {
        private readonly Guid _guid;
        private readonly string _secondaryId;

        public ComplexGuid(Guid guid, string secondaryId)
        {
            _guid = guid;
            _secondaryId = secondaryId;
        }

        public Guid Guid { get { return _guid; } }

        public string SecondaryId { get { return _secondaryId; } }

        public override bool Equals(object obj)
        {
            if (!(obj is ComplexGuid))
                return false;

            var complexGuid = (ComplexGuid)obj;
            return _guid == complexGuid._guid && _secondaryId == complexGuid._secondaryId;
        }

        public override int GetHashCode()
        {
            // XOR of both hashes; a null secondary id adds 0, and equal pairs always hash alike.
            return _guid.GetHashCode() ^ (_secondaryId != null ? _secondaryId.GetHashCode() : 0);
        }
    }
}
