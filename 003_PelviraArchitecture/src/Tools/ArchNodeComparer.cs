/*
 * Orders architecture tree items for display. ArchNodeViewModelComparer first defers to
 * ArchNodeComparer on the underlying model nodes. It then ranks items by kind: buildings, level
 * collections, storey groups, other plain items, other groups. Remaining ties between items of
 * identical kind are broken by name. ArchNodeComparer puts sites first and style managers last,
 * orders storeys and levels by elevation, and opens a temporary repository transaction when the
 * nodes are not yet in one. Any pair it cannot rank compares as 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Persistance.Interoperability;
using Pelvira.Architecture.ViewModels;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Multicad.Integration;

namespace Pelvira.Architecture.Tools
{
    internal class ArchNodeViewModelComparer : IComparer, IComparer<ArchTreeNodeViewModel>
    {
        /// <summary>
        /// Arguments that are not ArchTreeNodeViewModel become null and so compare as equal.
        /// </summary>
        public int Compare(object x, object y)
        {
            var nodeVmX = x as ArchTreeNodeViewModel;
            var nodeVmY = y as ArchTreeNodeViewModel;
            return Compare(nodeVmX, nodeVmY);
        }

        public int Compare(ArchTreeNodeViewModel nodeVmX, ArchTreeNodeViewModel nodeVmY)
        {
            if (nodeVmX != null && nodeVmY != null)
            {
                bool nodeVmXisGroup = nodeVmX is GroupNodeViewModel;
                bool nodeVmYisGroup = nodeVmY is GroupNodeViewModel;

                var nodeTypeX = nodeVmXisGroup
                    ? ((GroupNodeViewModel)nodeVmX).GroupedObjectType : null;

                var nodeTypeY = nodeVmYisGroup
                    ? ((GroupNodeViewModel)nodeVmY).GroupedObjectType : null;

                var archNodeTypeX = nodeVmX.ArchObject != null ? nodeVmX.ArchObject.GetType() : null;
                var archNodeTypeY = nodeVmY.ArchObject != null ? nodeVmY.ArchObject.GetType() : null;

                // A storey group is recognised by its GroupedObjectType, not by its own view-model
                // type.
                bool isStandartStoryGroupX = nodeVmXisGroup && nodeTypeX == typeof(StandardStoreyNode);
                bool isStandartStoryGroupY = nodeVmYisGroup && nodeTypeY == typeof(StandardStoreyNode);

                bool isLevelCollectionX = nodeVmX.ArchObject is LevelCollectionNode;
                bool isLevelCollectionY = nodeVmY.ArchObject is LevelCollectionNode;

                // Exact type equality is used, so only plain BuildingNode items count here, not
                // subclasses or building groups.
                bool isRootChildX = !nodeVmXisGroup && archNodeTypeX == typeof(BuildingNode);
                bool isRootChildY = !nodeVmYisGroup && archNodeTypeY == typeof(BuildingNode);

                // Model order takes priority over item kind. For example, two level items at
                // elevations 0 and 3000 sort by elevation whatever their names.
                int baseComparingResult = _archNodeComparer.Compare(nodeVmX.ArchObject, nodeVmY.ArchObject);
                if (baseComparingResult != 0)
                {
                    return baseComparingResult;
                }

                // Each pair of checks below lifts one kind ahead of the rest. A kind is reached
                // only when neither item matched an earlier kind.
                if (isRootChildX == false && isRootChildY)
                {
                    return 1;
                }

                if (isRootChildX && isRootChildY == false)
                {
                    return -1;
                }

                if (isLevelCollectionX == false && isLevelCollectionY)
                {
                    return 1;
                }

                if (isLevelCollectionX && isLevelCollectionY == false)
                {
                    return -1;
                }

                if (isStandartStoryGroupX == false && isStandartStoryGroupY)
                {
                    return 1;
                }

                if (isStandartStoryGroupX && isStandartStoryGroupY == false)
                {
                    return -1;
                }

                if (nodeVmXisGroup && nodeVmYisGroup == false)
                {
                    return 1;
                }
                
                if (nodeVmXisGroup == false && nodeVmYisGroup)
                {
                    return -1;
                }

                // Names decide only when both the model types and the view-model types match and
                // neither item is a storey group. Differing types fall through to 0.
                if (archNodeTypeX == archNodeTypeY && nodeVmX.GetType() == nodeVmY.GetType() 
                    && isStandartStoryGroupX == false && isStandartStoryGroupY == false)
                {
                    // если сравниваем подгруппы этажей - то сравнивать по именам нельзя, т.к. они произвольны
                    return _naturalStringComparer.Compare(nodeVmX.Name, nodeVmY.Name);
                }

                return 0;
            }
            return 0;
        }

        private readonly NaturalComparer _naturalStringComparer = new NaturalComparer();
        private readonly ArchNodeComparer _archNodeComparer = new ArchNodeComparer();
    }

    internal class ArchNodeComparer : IComparer<IArchNode>, IComparer<StandardStoreyNode>, IComparer<LevelNode>
    {
        /// <summary>
        /// Only ArchNodeBase nodes sharing the same repository transaction are ranked. Anything
        /// else yields 0.
        /// </summary>
        public int Compare(IArchNode x, IArchNode y)
        {
            ArchNodeBase archNodeX = x as ArchNodeBase;
            ArchNodeBase archNodeY = y as ArchNodeBase;

            if (archNodeX == null || archNodeY == null ||
                !Equals(archNodeX.NodeRepository.Transaction, archNodeY.NodeRepository.Transaction))
            {
                // Сравнение элементов из разных файлов не поддерживается
                return 0;
            }

            // Both transactions are null here, since they compared equal. A short-lived
            // transaction activates just these two nodes, the comparison runs inside it, and the
            // transaction is disposed afterward. A failed activation yields 0.
            if (archNodeX.NodeRepository.Transaction == null)
            {
                // "Подключаем" транзакции.
                // При этом из Главного репозитория в транзакции попадет только нужное подмножество узлов,
                // за счет чего (с точки зрения производительности) это операция Намного эффективнее
                // нежели вызов ArchNode.SunchronizeToRepository
                using (RepositoryTransaction transaction = RepositoryTransaction.Begin())
                {
                    if (!transaction.ActivateNode(archNodeX))
                    {
                        return 0;
                    }

                    if (!transaction.ActivateNode(archNodeY))
                    {
                        return 0;
                    }

                    return CompareCore(archNodeX, archNodeY);
                }
            }

            return CompareCore(archNodeX, archNodeY);
        }

        /// <summary>
        /// Sites go before any non-site and style managers after any non-manager. Storeys are
        /// ranked against storeys and levels against levels. Two sites, two managers or any other
        /// mix compare as 0.
        /// </summary>
        private int CompareCore(IArchNode archNodeX, IArchNode archNodeY)
        {
            SiteNode sourceSite = archNodeX as SiteNode;
            SiteNode destinationSite = archNodeY as SiteNode;
            if (sourceSite != null && destinationSite == null)
            {
                return -1;
            }

            if (sourceSite == null && destinationSite != null)
            {
                return 1;
            }

            // менеджер стилей должен идти после объектов стилей
            StyleManagerNode sourceManagerNode = archNodeX as StyleManagerNode;
            StyleManagerNode destinationManagerNode = archNodeY as StyleManagerNode;
            if (sourceManagerNode != null && destinationManagerNode == null)
            {
                return 1;
            }

            if (sourceManagerNode == null && destinationManagerNode != null)
            {
                return -1;
            }

            // сравнение этажей
            StandardStoreyNode sourceStorey = archNodeX as StandardStoreyNode;
            StandardStoreyNode destinationStorey = archNodeY as StandardStoreyNode;
            if (sourceStorey != null && destinationStorey != null)
            {
                return Compare(sourceStorey, destinationStorey);
            }

            // сравнение уровней
            LevelNode sourceLevel = archNodeX as LevelNode;
            LevelNode destinationLevel = archNodeY as LevelNode;
            if (sourceLevel != null && destinationLevel != null)
            {
                return Compare(sourceLevel, destinationLevel);
            }

            return 0;
        }

        /// <summary>
        /// A storey is ranked by its lowest level. For example, a storey on levels 3000 and 6000
        /// sorts after one on level 0. A storey with no levels compares as 0.
        /// </summary>
        public int Compare(StandardStoreyNode storeyX, StandardStoreyNode storeyY)
        {
            if (storeyX != null && storeyY != null)
            {
                var firstLevelX = storeyX.GetLevels().OrderBy(lvl => lvl.Elevation).FirstOrDefault();
                var firstLevelY = storeyY.GetLevels().OrderBy(lvl => lvl.Elevation).FirstOrDefault();

                if (firstLevelX != null && firstLevelY != null)
                {
                    return Compare(firstLevelX, firstLevelY);
                }
            }

            return 0;
        }

        public int Compare(LevelNode levelX, LevelNode levelY)
        {
            if (levelX != null && levelY != null)
            {
                var elevationX = levelX.Elevation;
                var elevationY = levelY.Elevation;
                if (elevationX < elevationY)
                    return -1;

                if (elevationX > elevationY)
                    return 1;
            }
            return 0;
        }
    }
}
