/*
 * Enumerates an EXPRESS type and then each of its supertypes in turn, stopping after the first
 * type whose SuperType is null. Each GetEnumerator call builds a fresh enumerator, so the sequence
 * can be walked again for every lookup, as the layer and color providers do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xbim.Common.Metadata;

namespace Pelvira.Architecture.Ifc.Tools
{
	/// <summary>
	/// Перечислитель типов IFC, начиная с переданного
	/// и заканчивая типом IfcRoot
	/// </summary>
	internal class IfcTypeAscender : IEnumerable<ExpressType>
	{
		private readonly ExpressType _ifcType;

		public IfcTypeAscender(ExpressType ifcType)
		{
			_ifcType = ifcType;
		}

		public IEnumerator<ExpressType> GetEnumerator()
		{
			return new IfcTypeAscenderEnumerator(_ifcType);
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
			{}

			public bool MoveNext()
			{
				_isBeforeFirstElement = false;

				// Если таблица типов IFC не определена,
				// то выходим
				if (_startingType == null)
				{
					// A null starting type gives an empty sequence.
					_isAfterLastElement = true;
					return false;
				}

				// Если таблица типов IFC определена, но Current -
				// первый элемент - задаем стартовый тип в качестве Current
				if (_current == null)
				{
					// The first MoveNext yields the starting type itself, before any of its
					// supertypes.
					_current = _startingType;

					return true;
				}

				var superType = _current.SuperType;
				if (superType == null)
				{
					// After the top type has been yielded, further MoveNext calls keep returning
					// false, because _current stays on that top type.
					_isAfterLastElement = true;
					return false;
				}

				_current = superType;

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
					// Reading Current before the first MoveNext, after the end, or after Reset
					// throws.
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
