using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Модель - одна строка дочерних узлов.
    /// Значает "вхождение" данного компонента на уровне (этаже).
    /// Или вхождения в группу для аксессуаров
    /// </summary>
    class OcurrenceItemViewModel : Pelvira.Wpf.ViewModels.ViewModelBase
    {
        /// <summary>
        /// Null means the group state is mixed; only the integral-switch constructor sets it, by
        /// passing val.
        /// </summary>
        bool? _included;
        readonly bool? _original;
        readonly CatalogItemViewModel _parent;
        readonly bool _isIntegralSwitch;
        readonly int _index;
        readonly ProductNodeBase _node;
        /// <summary>
        /// Это метка "Согласование вхождений",
        /// а не вхождение компонента в этаже
        /// </summary>
        bool _isMaster;
        readonly ProductNodeBase _treeNode;

        /// <summary>
        /// Создать объект вхождения.
        /// </summary>
        /// <param name="parent">Родитель - элемент каталога</param>
        /// <param name="index">Этаж</param>
        public OcurrenceItemViewModel(CatalogItemViewModel parent, int index)
        {
            _parent = parent;
            _index = index;

            // Start as not placed on this storey; the block below overwrites this when a node
            // exists.
            _original = _included = false;
            _isMaster = false;

            var nodes = _parent.FiltredNodes;

            // Exactly one filtered node is required, because the row of storey nodes is looked up
            // by that node's Id.
            if (nodes.Count != 1)
            {
                // здесь элемент не может быть null
                throw new ArgumentException("nodes.Count != 1 in parent filter");
            }

            _treeNode = nodes.First();

            // The row holds one slot per storey, and a null slot means the component is not on
            // storey index.
            _node = _parent.Owner.GetNodesRow(_treeNode.Id)[index];

            if (_node != null)
            {
                // A placed component starts included, so IsStateChanged is false until the user
                // changes the check.
                _original = _included = true;
                _isMaster = _node.IsMain;
            }
        }

        /// <summary>
        /// Создать фейковое вхождение.
        /// Обычно для тристетных чекбоксов групповых вхождений
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="index"></param>
        /// <param name="val"></param>
        public OcurrenceItemViewModel(CatalogItemViewModel parent, int index, bool? val)
        {
            _parent = parent;
            _index = index;
            _original = _included = val;
            _isMaster = false;

            // An integral switch has no node or tree node, so Node and TreeNode stay null and the
            // master logic in Included and OnInGroupNodeCheckChanged skips it.
            _isIntegralSwitch = true;
        }

        public ProductNodeBase Node
        {
            get { return _node; }
        }

        public bool IsIntegralSwitch
        {
            get { return _isIntegralSwitch; }
        }

        public ProductNodeBase TreeNode
        {
            get { return _treeNode; }
        }

        /// <summary>
        /// Индекс этажа
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Это вхождение было помечено для "согласованного вхождения"
        /// </summary>
        public bool IsMaster
        {
            get { return _isMaster; }
        }

        /// <summary>
        /// Цветовая индикация кисти
        /// </summary>
        public SolidColorBrush BackgroundBrush
        {
            get
            {
                if (IsMaster)
                    return Brushes.Goldenrod;

                // Goldenrod marks the master whatever the storey colour; otherwise the brush comes
                // from FloorPlans, so _index must be a valid plan index.
                return _parent.Owner.FloorPlans[_index].BackgroundBrush;
            }
        }

        public Guid StoreyId
        {
            get { return _parent.Owner.FloorPlans[_index].StoreyId; }
        }

        /// <summary>
        /// Указывает, загружен ли компонент из сводного или нет.
        /// </summary>
        public bool? Included
        {
            get { return _included; }
            set
            {
                if (_included != value)
                {
                    _included = value;

                    // если установлен новый выбор и "согласования вхождений" ещё нет
                    if (!_isIntegralSwitch)
                    {
                        // The first storey checked while the parent reports no master (-1) becomes
                        // the master, so a catalogue item gets a master as soon as it is placed
                        // anywhere.
                        if (_included.GetValueOrDefault() && _included.HasValue)
                        {
                            if (!IsMaster)
                            {
                                var master = _parent.GetMasterNodeIndex(_index);
                                if (master == -1)
                                {
                                    _isMaster = true;
                                    NotifyPropertyChanged(() => BackgroundBrush);
                                }
                            }
                        }
                    }

                    // The parent is told before Included is raised, so it sees the new value, and
                    // the master flag is already set when it runs.
                    if (_parent != null)
                        _parent.OnCheckChanged(false, _index);
                    NotifyPropertyChanged(() => Included);

                    // если снят новый выбор "согласования вхождений",
                    // и отсутсвует узел (вхождение),
                    // то нужно снять "согласование вхождений"
                    if (!_isIntegralSwitch)
                    {
                        // Unchecking clears the master flag only when no node existed, that is, a
                        // master set in this session; a master that came from the model stays.
                        if (!_included.GetValueOrDefault() && _included.HasValue)
                        {
                            if (IsMaster && _node == null)
                            {
                                _isMaster = false;
                                NotifyPropertyChanged(() => BackgroundBrush);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Показывает, было ли изменена видимость данного вхождения
        /// </summary>
        public bool IsStateChanged
        {
            // For switches the null state counts too: going from null to false reports a change.
            get { return _original != _included; }
        }

        /// <summary>
        /// При смене отметки (чекбокса) одного вхождения,
        /// связанного группы проверяется на необходимость
        /// разрешить или отключить участие вхождения в сводном.
        /// </summary>
        /// <param name="item">Вхождение, для которого была сменена отметка</param>
        public void OnInGroupNodeCheckChanged(OcurrenceItemViewModel item)
        {
            if (_isIntegralSwitch)
                return;

            // speed up if
            if (item.StoreyId != this.StoreyId)
                return;

            if (this.Node == null)
                return;

            if (item.Node == null)
                return; // не может быть, но на всякий случай

            // Checking a linked copy also checks its unchecked master on the same storey, if the
            // copy's MainObject is this node.
            if (item.Included.GetValueOrDefault() && item.Included.HasValue)
            {
                if (this.IsMaster && !item.IsMaster)
                {
                    if (this.Included.GetValueOrDefault() && this.Included.HasValue)
                        return;

                    // Only a copy whose node is not main and points at this node as its main
                    // object pulls this master in.
                    if (!item.Node.IsMain && object.Equals(item.Node.MainObject, this.Node))
                    {

                        this.Included = true;
                        return;
                    }
                }
            }
            else
            {
                // Unchecking the master unchecks each of its checked linked copies on the same
                // storey; setting Included then runs this method again through the parent.
                if (item.IsMaster && !this.IsMaster)
                {
                    if (!this.Included.GetValueOrDefault() && this.Included.HasValue)
                        return;

                    if (!this.Node.IsMain && object.Equals(this.Node.MainObject, item.Node))
                    {
                        this.Included = false;
                        return;
                    }
                }
            }
        }
    }
}
