using System;
using System.ComponentModel;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System.Runtime.CompilerServices;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Прямоугольный массив заполнителей, из которых создается тело.
    /// <br>Операция повтора начинает создаваться, только если задан базовый объект и добавлен хотя бы один параметр - направление
    /// (см. также методы заполнения базового объекта и задания параметров).</br>
    /// <br>Параметры заполнения базового объекта задаются последовательно: первый вызов SetParamSimple (параметр 0) задает направление по Х, второй
    /// (параметр 1) - по Y. Если задано только первое направление, то все элементы генерируются в одной строке.</br>
    /// <br>При заполнении базового объекта одним из методов AddBaseObject допустимо устанавливать лишь один непустой
    /// базовый объект. В частности, если был заполнен один базовый объект (например, через AddBaseObject), дальнейший вызов
    /// AddBaseObject приведет к некорректной работе объекта. Два вызова AddBaseObject который перепишут предыдущие парамтеры <b>не приводят</b> к ошибке.</br>
    /// <br>По умолчанию после выполнения Settle (рассчет) атрибуты базового объекта будут отсутствовать. При специализации создаваемого объекта устанавливается дополнительный параметр построения
    /// AttributesCopy, для включения копирования атрибутов после выполнения рассчета.
    /// </br>
    /// <br>Для создания сложных операций повтора может потребоваться указание отдельных элементов (для плоского, кругового, кольцевого повтора) или осей (для зеркального
    /// повтора). Для этого применяются <see cref="ArrayFeature.ElementIndex"/>.</br>
    /// <br>
    /// Когда операция повтора создает новые объекты, последоаательность тел-элементов фиксируется для последующих шагов проектирования.
    /// Это относится и к тем нестандартным элементам, которые можно задавать при выполнении промежуточных шагов. Однако может возникнуть
    /// необходимость дополнить или изменить конфигурацию повтора в дальнейших шагах дерева проектирования. Для этой цели существует a>, например,
    /// процедура <see cref="ArrayFeature.ErasePatternElement(ElementIndex)">ArrayFeature.ErasePatternElement</see>. Процедура удаляет один из объектов:
    /// <br>1) Набор тел-элементов, содержащихся в одном шаге дерева проектирования. В область дополнительных тел входят тела, имеющие одинаковый с
    /// телом-элементом параметрический тип геометрии и тот же шаг дерева проектирования, т.е. создаваемые одной функцией.</br>
    /// <br>2) Дополнительный объект. При этом дополнительный объект <b>не может</b> лежать в одном шаге дерева проектирования с элементами друга друга (то
    /// есть для массивов с несколькими элементами). Это обеспечивает ведение такого объекта при всех последующих шагах проектирования.
    /// При специализации шага проектирования как круговой повтор на него никакие ограничения не распространяются.</br>
    /// <br>Начиная с версии Mechanical 3.1, построение тела переместилось на сторону ВБД, что резко уменьшает потребление памяти.
    /// Потребление памяти для интерфейсного объекта истории проектирования стало независимым от числа заполнителей массива. (Фактически, повторы перешли
    /// на тот же принцип построения, что используются для моделей, генерирующих точные данные.)</br>
	/// </summary>
    public partial class RectangularPatternFeature : ArrayFeature
	{
        #region Загрузка интерфейсного указателя
        /// <summary>
        /// Rectangular-pattern pointer, hiding the ArrayFeature and FeatureEntity caches.
        /// </summary>
        [NonSerialized]
        internal unsafe IMc3dRectPatFeature* m_pClass;

        /// <summary>
        /// Lazily queried and cached until reset.
        /// </summary>
        internal unsafe IMc3dRectPatFeature* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( RectangularPatternHandle pObj = new RectangularPatternHandle( (IUnknown*)GetIntPtr() ) )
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
            // Clears this cache before the base chain.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
        #endregion

        /// <summary>
        /// Задает направление в 3D-пространстве для первого индекса массива, по которому элементы расположены горизонтально.
        /// </summary>
        /// <param name="direction">Устанавливаемый параметр.</param>
        /// <returns>Признак выполнения.</returns>
        public bool SetDirectionX(McGeomParam direction)
        {
            // Direction slot 0 is the first index, the horizontal one. Slot 1 is the vertical one,
            // so the slot numbers must stay in this order.
            return SetDirection(0, direction);
        }

        /// <summary>
        /// Задает направление в 3D-пространстве для второго индекса массива, по которому элементы расположены вертикально.
        /// </summary>
        /// <param name="direction">Устанавливаемый параметр.</param>
        /// <returns>Признак выполнения.</returns>
        public bool SetDirectionY(McGeomParam direction)
        {
            // Slot 1 is the second, vertical index.
            return SetDirection(1, direction);
        }
	}
}
