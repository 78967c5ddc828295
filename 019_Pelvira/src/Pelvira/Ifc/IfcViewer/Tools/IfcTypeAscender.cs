/*
 * Enumerates an IFC express type followed by each of its supertypes in turn, ending at the type
 * with no SuperType. Each GetEnumerator call builds a fresh enumerator, so separate loops don't
 * share position, and a null starting type gives an empty sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xbim.Common.Metadata;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal class IfcTypeAscender : IEnumerable<ExpressType>
    {
        private readonly ExpressType _startingIfcType;

        public IfcTypeAscender(ExpressType startingIfcType)
        {
            _startingIfcType = startingIfcType;
        }

        public IEnumerator<ExpressType> GetEnumerator()
        {
            return new IfcTypeAscenderEnumerator(_startingIfcType);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class IfcTypeAscenderEnumerator : IEnumerator<ExpressType>
        {
            private readonly ExpressType _startingType;

            private ExpressType _current;
            private bool _isBeforeFirstElement;
            private bool _isAfterLastElement;

            public IfcTypeAscenderEnumerator(ExpressType startingType)
            {
                _startingType = startingType;

                Reset();
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                _isBeforeFirstElement = false;

                if (_startingType == null)
                {
                    _isAfterLastElement = true;
                    return false;
                }

                // A null current marks the first step, which yields the starting type itself
                // rather than its supertype.
                if (_current == null)
                {
                    _current = _startingType;
                    return true;
                }

                // After the root type has been returned, later calls keep finding a null SuperType
                // and keep returning false.
                var nextType = _current.SuperType;
                if (nextType == null)
                {
                    _isAfterLastElement = true;
                    return false;
                }

                _current = nextType;
                return true;
            }

            public void Reset()
            {
                _current = null;

                _isBeforeFirstElement = true;
                _isAfterLastElement = false;
            }

            public ExpressType Current
            {
                get
                {
                    // Reading Current before the first MoveNext or after MoveNext has returned
                    // false throws InvalidOperationException instead of returning a stale type.
                    if (_isBeforeFirstElement || _isAfterLastElement)
                    {
                        throw new InvalidOperationException();
                    }

                    return _current;
                }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }
        }
    }
}
