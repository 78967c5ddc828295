/*
 * Holds the matching state for merging an update model into a result model and passes it to a
 * ModelMerger. The constructor sets which element types may be deleted and which properties each
 * type may have overwritten. It then turns each model's project and nested spatial zones into
 * MatchObject trees and pairs containers by Guid. Each match added to or removed from a right-side
 * container is written into the merger's object maps through event handlers. Openings are also
 * mapped when their first fillings share a Guid. Inmerge applies the checked deletable types and
 * runs the merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorreVan;
using LorreVan.FileMerge;
using LorreVan.Architecture;
using LorreVan.Internal;

namespace LorreVanDialogs
{
    public class MergeDialogViewModel : TreeMatchDialogViewModel<BaseObject>
    {
        /// <summary>
        /// Every type starts unchecked here; the dialog checks them all when it fills its list box.
        /// </summary>
        private readonly CheckListViewModel<Type> m_deletableTypes;
        public CheckListViewModel<Type> DeletableTypes
        {
            get { return m_deletableTypes; }
        }

        /// <summary>
        /// Collects the property lists, the object maps and the deletable types, and performs the
        /// merge when Inmerge runs.
        /// </summary>
        private readonly ModelMerger m_modelMerger = new ModelMerger();

        private readonly Model m_modelResult;
        private readonly Model m_modelUpdate;
        private int m_currentStepsPanel;
        
        public MergeDialogViewModel(Model model, Model update)
        {
            m_modelResult = model;
            m_modelUpdate = update;
            m_deletableTypes = new CheckListViewModel<Type>(new List<Type>()
                    {
                        typeof (VerticalExtrusionWall),
                        typeof (Column),
                        typeof (Opening),
                        typeof (Door),
                        typeof (Window),
                        typeof (Space)
                    }
                );
            // Each entry lists the property names the merger may update for that type. Building
            // and Project appear only in this table and are never offered for deletion; Project
            // gets an empty list.
            m_modelMerger.UpdatableProperties.Add(typeof(VerticalExtrusionWall), new List<string>
                                                                                    {
                                                                                        "IsDefinedBy",
                                                                                        "ObjectPlacement",
                                                                                        "Representation",
                                                                                        "HasOpenings",
                                                                                        "ContainedInStructure"
                                                                                    });
            m_modelMerger.UpdatableProperties.Add(typeof (Column), new List<string>
                                                                       {
                                                                           "IsDefinedBy",
                                                                           "ObjectPlacement",
                                                                           "Representation",
                                                                           "ContainedInStructure"
                                                                       });
            m_modelMerger.UpdatableProperties.Add(typeof(Opening), new List<string>
                                                                       {
                                                                           "ObjectPlacement",
                                                                           "Representation",
                                                                           "VoidsElements",
                                                                           "HasFillings"
                                                                       });
            m_modelMerger.UpdatableProperties.Add(typeof (Door), new List<string>
                                                                   {
                                                                       "IsDefinedBy",
                                                                       "ObjectPlacement",
                                                                       "Representation",
                                                                       "FillsVoids"
                                                                   });
            m_modelMerger.UpdatableProperties.Add(typeof (Window), new List<string>
                                                                       {
                                                                           "IsDefinedBy",
                                                                           "ObjectPlacement",
                                                                           "Representation",
                                                                           "FillsVoids"
                                                                       });
            m_modelMerger.UpdatableProperties.Add(typeof (Space), new List<string>
                                                                      {
                                                                          "Name",
                                                                          "Decomposes",
                                                                          "ObjectPlacement",
                                                                          "Representation",
                                                                          "LongName"
                                                                      });
            m_modelMerger.UpdatableProperties.Add(typeof (Building), new List<string>
                                                                         {
                                                                             "Decomposes",
                                                                             "IsDecomposedBy",
                                                                             "ObjectPlacement",
                                                                             "ContainsElements"
                                                                         });
            m_modelMerger.UpdatableProperties.Add(typeof (Project), new List<string>());

            // Each list is flattened in depth-first order with the project first. Only the project
            // nodes become tree roots; deeper containers appear through each node's Properties.
            List<MatchObject<BaseObject>> leftContainers = PopulateContainerCollection(m_modelResult);
            List<MatchObject<BaseObject>> rightContainers = PopulateContainerCollection(m_modelUpdate);
            // The project is always the first element of the list, so FirstOrDefault finds it.
            m_LeftMatchNodes.Add(leftContainers.FirstOrDefault(a => a.AssociatedObject is Project));
            m_RightMatchNodes.Add(rightContainers.FirstOrDefault(a => a.AssociatedObject is Project));

            // Attached before guessing, so matches made during GuessContainersMatch reach
            // these handlers. Every right container is subscribed.
            InitContainerObjectsMatchEvents(rightContainers);
            // The flattened lists are passed, so the Guid pairing inside compares all containers.
            GuessContainersMatch(leftContainers, rightContainers);
            
        }

        /// <summary>
        /// Adds one root node per match object; a null parent marks these nodes as roots.
        /// </summary>
        private void PopulateTreeView(TreeViewModel treeView, IEnumerable<MatchObject<BaseObject>> nodes)
        {
            foreach (MatchObject<BaseObject> matchNode in nodes)
            {
                treeView.Children.Add(new MergeTreeNodeViewModel(matchNode, treeView, null));
            }
        }

        /// <summary>
        /// No bounds check is made here; the dialog keeps the value in range by hiding Back at 0
        /// and making Next finish on the last step.
        /// </summary>
        public int CurrentStepIndex
        {
            get { return m_currentStepsPanel; }
            set
            {
                if (m_currentStepsPanel != value)
                {
                    m_currentStepsPanel = value;
                    OnPropertyChanged("CurrentStepIndex");
                }
            }
        }

        internal void RemoveObjectMap(Guid guid)
        {
            m_modelMerger.ObjectMaps.Remove(guid);
        }

        /// <summary>
        /// The first Guid is the object from the update model and the second is its counterpart in
        /// the result model, as in the opening mapping below.
        /// </summary>
        internal void AddObjectMap(Guid updatingObjectGuid, Guid updatedObjectGuid)
        {
            m_modelMerger.ObjectMaps.Add(updatingObjectGuid, updatedObjectGuid);
        }

        /// <summary>
        /// Only types whose IsChecked flag was set by the dialog are added before the merge runs.
        /// </summary>
        public void Inmerge()
        {
            foreach (Type deletableType in DeletableTypes.Items.Where(a => a.IsChecked).Select(a => a.Value))
            {
                m_modelMerger.DeletableTypes.Add(deletableType);
            }
            m_modelMerger.InMerge(m_modelResult, m_modelUpdate);
        }

        private List<MatchObject<BaseObject>> PopulateContainerCollection(Model model)
        {
            Project project = model.Project;
            MatchObject<BaseObject> projectMatch = new MatchObject<BaseObject>(project.Name, MatchState.Unmatched, null, project);
            return populateContainerNode(projectMatch);
        }

        /// <summary>
        /// The first argument holds the result-model containers and the second holds the
        /// update-model containers. A right container is paired with the first left container that
        /// has the same Guid. containerDictionary records each pair, and its Add throws if two
        /// right containers share a Guid.
        /// </summary>
        private void GuessContainersMatch(IEnumerable<MatchObject<BaseObject>> containerEntites, IEnumerable<MatchObject<BaseObject>> containerObjects)
        {
            Dictionary<Guid, Guid> containerDictionary = new Dictionary<Guid, Guid>();
            foreach (MatchObject<BaseObject> containerObject in containerObjects)
            {
                Guid containerObjectGuid = containerObject.AssociatedObject.Guid;
                foreach (MatchObject<BaseObject> containerEntity in containerEntites)
                {
                    Guid containerEntityGuid = containerEntity.AssociatedObject.Guid;

                    if (containerObjectGuid == containerEntityGuid)
                    {
                        SetMatchingEntity(containerObject, containerEntity, false);
                        containerDictionary.Add(containerObjectGuid, containerEntityGuid);
                        break;
                    }
                }
            }

            // Fallback for the projects: if the update project found no Guid match, and no other
            // container took the result project, the two projects are paired anyway. This covers
            // the case where the update model's project has a different Guid.
            MatchObject<BaseObject> objectProject = containerObjects.First(a => a.AssociatedObject is Project);
            MatchObject<BaseObject> entityProject = containerEntites.First(a => a.AssociatedObject is Project);
            Guid objectProjectGuid = objectProject.AssociatedObject.Guid;
            Guid entityProjectGuid = entityProject.AssociatedObject.Guid;

            Guid matchedEntityGuid;
            bool isProjectAlreadyMatched = containerDictionary.TryGetValue(objectProjectGuid, out matchedEntityGuid);
            bool isEntityProjectAlreadyMatchedWithOtherObject = containerDictionary.ContainsValue(entityProjectGuid);
            if (!isProjectAlreadyMatched && !isEntityProjectAlreadyMatchedWithOtherObject)
            {
                SetMatchingEntity(objectProject, entityProject, true);
            }

            // сопоставление проемов на основе их заполнений
            IEnumerable<Opening> entityOpenings = m_modelResult.Objects<Opening>();
            // Materialized once because the inner loop walks these openings again for every left
            // opening.
            Opening[] objectOpenings = m_modelUpdate.Objects<Opening>().ToArray();

            foreach (Opening entityopening in entityOpenings)
            {
                MaterialElement entityOpeningMaterialElement = entityopening.Fillings.FirstOrDefault();
                if (entityOpeningMaterialElement != null)
                    foreach (Opening objectOpening in objectOpenings)
                    {
                        MaterialElement objectOpeningMaterialElement = objectOpening.Fillings.FirstOrDefault();
                        if (objectOpeningMaterialElement != null && entityOpeningMaterialElement.Guid == objectOpeningMaterialElement.Guid)
                        {
                            AddObjectMap(objectOpening.Guid, entityopening.Guid);
                        }
                    }
            }
        }

        /// <summary>
        /// Keeps the merger's object maps in step with match changes, whether the change comes from
        /// the user or from guessing.
        /// </summary>
        private void InitContainerObjectsMatchEvents(IEnumerable<MatchObject<BaseObject>> containers)
        {
            foreach (MatchObject<BaseObject> containerObject in containers)
            {
                containerObject.MatchAdded +=
                    containerObject_MatchAdded;
                containerObject.MatchRemoved +=
                    containerObject_MatchRemoved;
            }
        }

        private void containerObject_MatchRemoved(object sender, MatchObjectChangeEventArgs<BaseObject> e)
        {
            RemoveObjectMap(e.MatchedObject.AssociatedObject.Guid);
        }

        private void containerObject_MatchAdded(object sender, MatchObjectChangeEventArgs<BaseObject> e)
        {
            AddObjectMap(e.MatchedObject.AssociatedObject.Guid, e.ChangedMatch.AssociatedObject.Guid);
        }

        /// <summary>
        /// Builds the node tree and a flat list at the same time: each child becomes a property
        /// node of its container and is then processed recursively. For example, a project P with
        /// children A and C, where A has child B, gives the list P, A, B, C.
        /// </summary>
        private List<MatchObject<BaseObject>> populateContainerNode(MatchObject<BaseObject> container)
        {
            List<MatchObject<BaseObject>> nodeContainerList = new List<MatchObject<BaseObject>>();
            nodeContainerList.Add(container);
            foreach (SpatialZoneObject child in container.AssociatedObject.Children<SpatialZoneObject>(false, false))
            {
                MatchObject<BaseObject> childNode =
                    new MatchObject<BaseObject>(child.Name, MatchState.Unmatched, null, child,
                                                MatchObjectType.Property);
                container.Properties.Add(childNode);
                nodeContainerList.AddRange(populateContainerNode(childNode));
            }
            return nodeContainerList;
        }

        /// <summary>
        /// Only the first matched object is used; if the node is unmatched, the selection in the
        /// other tree does not change.
        /// </summary>
        internal void SelectMatchOf(MatcherTreeNodeViewModel<BaseObject> matcherTreeNodeViewModel)
        {
            MatchObject<BaseObject> match = matcherTreeNodeViewModel.MatchObject.MatchedObjects.FirstOrDefault();
            if (match != null)
            {
                MatcherTreeNodeViewModel<BaseObject> matchViewModel = GetViewModel(match);
                matchViewModel.TreeView.SelectedNode = matchViewModel;
            }
        }

        /// <summary>
        /// LeftTree and RightTree must be assigned before this call; the dialog's constructor does
        /// so.
        /// </summary>
        internal void PopulateTreeViews()
        {
            PopulateTreeView(LeftTree, m_LeftMatchNodes);
            PopulateTreeView(RightTree, m_RightMatchNodes);
        }
    }
}
