using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Массив тел.
    /// Операция повтора начинает создаваться, только если задан базовый объект и добавлен хотя бы один параметр - направление
    /// (см. также методы заполнения базового объекта и задания параметров).
    /// <br>При заполнении базового объекта одним из методов ArrayFeature.AddBaseObject допустимо устанавливать лишь один непустой
    /// базовый объект. В частности, если был заполнен один базовый объект (например, через AddBaseObject), дальнейший вызов
    /// AddBaseObject приведет к некорректной работе объекта. Два вызова AddBaseObject который перепишут предыдущие парамтеры <b>не приводят</b> к ошибке.
    /// </br>
    /// <br>
    /// Для создания сложных операций повторов может потребоваться указание отдельных ячеек (для плоского, кругового, кольцевого повтора) или осей (для
    /// зеркального повтора). Для этого применяются ElementIndex (см. раздел "Объекты") и ArrayFeature.ElementIndex.
    /// </br>
    /// <br>
    /// Когда операция повтора создает новые объекты, последovательность тел-элементов фиксируется для последующих шагов проектирования.
    /// Это относится и к тем нестандартным ячейкам, которые можно задавать при выполнении промежуточных шагов. Однако может возникнуть
    /// необходимость дополнить или изменить конфигурацию повтора в дальнейших шагах дерева проектирования. Для этой цели существует, например,
    /// несколько процедур CircularPatternFeature.ErasePatternElement. Эти процедуры удаляют один из следующих объектов:
    /// <br>1) Набор тел-элементов, содержащихся в одном шаге дерева проектирования. В область дополнительных тел входят тела, имеющие одинаковый с
    /// телам-элементам параметрический тип геометрии и тот же шаг дерева проектирования, т.е. создаваемые одной функцией.</br>
    /// <br>2) Любой заданный дополнительный объект. При этом такой дополнительный объект <b>не может</b> лежать в одном шаге
    /// дерева проектирования с элементами друга друга (то есть для массивов с несколькими элементами). Это обеспечивает ведение такого объекта
    /// при всех последующих шагах проектирования. При специализации шага проектирования как круговой повтор на него никакие ограничения не распространяются.</br>
    /// <br>Начиная с версии 41, построение тела переместилось на сторону ВБД, что резко уменьшает потребление памяти.
    /// Потребление памяти для интерфейсного объекта истории проектирования стало независимым от числа заполнителей массива. (Фактически, повторы перешли
    /// на тот же принцип построения, что используется для моделей, генерирующих точные данные.)
    /// </br>
	/// </summary>
    public partial class ArrayFeature : FeatureEntity
	{
        #region Загрузка интерфейсного указателя
        /// <summary>
        /// Shared array-feature interface pointer. Each pattern subclass hides it with its own
        /// specific pointer.
        /// </summary>
        [NonSerialized]
        internal unsafe IMc3dArrFeatureType* m_pClass;

        /// <summary>
        /// Lazily queried. Pattern subclasses cache their own interface separately, in addition to
        /// this one.
        /// </summary>
        internal unsafe IMc3dArrFeatureType* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( ArrayFeatureHandle pObj = new ArrayFeatureHandle( (IUnknown*)GetIntPtr() ) )
                    m_pClass = pObj;
            }
            return m_pClass;
        }
        /// <summary>
        /// Сброс ВСЕХ ссылок на объект, и в том числе на ссылку на m_pClass
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public unsafe override void mcs_reset(bool bCallFromDispose)
        {
            // Clears this level's cache first, then the FeatureEntity level through base.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
        #endregion

        /// <summary>
        /// Представляет индекс ячейки, принадлежащей массиву проектирования: либо по строкам и колонкам, либо по радиусам и углам, либо по ребрам и углам. 
        /// </summary>
        public struct ElementIndex
        {
            /// <summary>
            /// Номер строки, или радиуса, или ребра.
            /// </summary>
            public int Index1;
            /// <summary>
            /// Номер колонки, или угла, или угла.
            /// </summary>
            public int Index2;
            /// <summary>
            /// Задает индекс ячейки путем установки номера строки/колонки.
            /// </summary>
            public ElementIndex(int index1, int index2)
            {
                Index1 = index1;
                Index2 = index2;
            }
            /// <summary>
            /// Задает первый индекс ячейки для межкуратурной заполнения кривыми.
            /// </summary>
            public ElementIndex(int index)
            {
                // A single index leaves the second index at zero. For example, ElementIndex(3)
                // equals ElementIndex(3, 0).
                Index1 = index;
                Index2 = 0;
            }

            /// <summary>
            /// Fills a native index struct supplied by the caller and returns the same pointer. No
            /// memory is allocated here.
            /// </summary>
            [SpecialName]
            internal unsafe mc3dArrIndex* op_Implicit(mc3dArrIndex* a)
            {
                NativeMethods.InitArrIndex(a, Index1, Index2);
                return a;
            }
            /// <summary>
            /// Packs the second index into the high bits. For example, (1, 2) gives (2 &lt;&lt; 16)
            /// | 1 = 131073. An Index1 at or above 65536, or a negative one, overlaps Index2's
            /// bits.
            /// </summary>
            public override int GetHashCode()
            {
                return (Index2 << 16) | Index1;
            }
            /// <summary>
            /// Equality compares both indices. Equals is not overridden.
            /// </summary>
            public static bool operator ==(ElementIndex a, ElementIndex b)
            {
                return a.Index1 == b.Index1 && a.Index2 == b.Index2;
            }
            public static bool operator !=(ElementIndex a, ElementIndex b)
            {
                return a.Index1 != b.Index1 || a.Index2 != b.Index2;
            }
        }
    }
}
