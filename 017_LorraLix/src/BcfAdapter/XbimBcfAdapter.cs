/*
 * Converts BCF issue files, read and written through the Xbim.BCF model, to and from the
 * application's CustomTopic, CustomViewpoint, CustomComment and CustomComponent objects, and
 * converts between BCF and JSON files. Read stores the deserialized model in m_bcf, and
 * GetVersion, GetTopics and GetIfcNamesWithoutExtension all read that stored model, so they return
 * defaults until Read has succeeded. Write starts from a copy of m_bcf, prunes and rebuilds
 * topics, visualizations, snapshots, markup viewpoints and comments from the edited custom
 * objects, then serializes through WriteBcfToFile. The version string selects the format at every
 * step: "1.0" is matched exactly, versions below 2.1 store per-component Selected and Visible
 * flags, and 2.1 and later store a default visibility with exception, selection and coloring
 * lists. The orthogonal camera scale is multiplied by a coefficient on reading and divided by it
 * on writing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;

using Xbim.BCF;
using Xbim.BCF.XMLNodes;
using Newtonsoft.Json;

using BcfElementClasses;

using LorraLix;
using BcfWpf;
using LorraLix.BcfWpf.BcfInterfaces;

namespace BcfAdapter
{
    /// <summary>
    /// Holds the model from the last Read and the orthogonal scale coefficient; every other member
    /// either reads that model or works on objects passed in.
    /// </summary>
    public class XbimBcfAdapter : IBcfReadWrite, IBcfJsonConvert
    {
        /// <summary>
        /// Set only by Read; null before the first Read or after a failed one. Write calls
        /// CreateObjectCopy on it, so Write needs a successful Read first.
        /// </summary>
        private Xbim.BCF.BCF m_bcf;
        /// <summary>
        /// Multiplies ViewToWorldScale when reading and divides it when writing, so a round trip
        /// restores the file value: with a coefficient of 2, a stored scale of 10 shows as 20 and
        /// is written back as 10.
        /// </summary>
        private double m_ortCamScaleCoef = 1.0;

        /// <summary>
        /// A coefficient of zero is ignored and 1.0 is kept, which also keeps the division in
        /// CreateBcfOrthogonalCamera away from zero; any other value, negative ones included, is
        /// accepted as given.
        /// </summary>
        public XbimBcfAdapter(double ortCamScaleCoef)
        {
            if (ortCamScaleCoef != 0.0)
                m_ortCamScaleCoef = ortCamScaleCoef;
        }

        #region IBcfReadWrite Members

        /// <summary>
        /// Writes a new single-topic BCF file at bcfFilePath and returns whether the write
        /// succeeded; m_bcf is not touched, so the new file must still be opened with Read before
        /// its topics can be edited.
        /// </summary>
        public bool CreateEmptyBCF(string bcfFilePath, List<string> ifcFilePaths)
        {
            var bcfIfcFilePaths = new List<BCFFile>();

            // The header lists only file names, marked external: "models/a.ifc" is recorded as
            // "a.ifc", which GetIfcNamesWithoutExtension later reports as "a".
            foreach (string ifcFilePath in ifcFilePaths)
            {
                var bcfFile = new BCFFile()
                {
                    Filename = Path.GetFileName(ifcFilePath),
                    isExternal = true
                };

                bcfIfcFilePaths.Add(bcfFile);
            }
            
            // The file is stamped version "1.0". The author and assignee are the current user
            // name, creation and due dates are both the current UTC time, and priority, status and
            // type take the first entry of the matching XsdConverter list, or null when that list
            // is null or empty.
            var bcf = new Xbim.BCF.BCF()
            {
                Version = new VersionXMLFile("1.0"),
                Topics = new List<Topic>
                {
                    new Topic()
                    {
                        // Every list in the new topic is created empty rather than left null,
                        // because GetTopics reads Markup.Comments.Count and iterates Snapshots
                        // without null checks.
                        Markup = new MarkupXMLFile()
                        {
                            Header = new BCFHeader()
                            {
                                Files = bcfIfcFilePaths
                            },
                            Comments = new List<BCFComment>(),
                            Topic = new BCFTopic(Guid.NewGuid(),String.Empty)
                            {
                                AssignedTo = Environment.UserName,
                                CreationDate = DateTime.UtcNow,
                                DueDate = DateTime.UtcNow,
                                CreationAuthor = Environment.UserName,
                                Guid = Guid.NewGuid(),
                                Priority = BcfWpf.XsdConverter.PriorityValues != null && BcfWpf.XsdConverter.PriorityValues.Count != 0 ? BcfWpf.XsdConverter.PriorityValues.First() : null,
                                TopicStatus = BcfWpf.XsdConverter.TopicStatusValues != null && BcfWpf.XsdConverter.TopicStatusValues.Count != 0 ? BcfWpf.XsdConverter.TopicStatusValues.First() : null,
                                TopicType = BcfWpf.XsdConverter.TopicTypeValues != null && BcfWpf.XsdConverter.TopicTypeValues.Count != 0 ? BcfWpf.XsdConverter.TopicTypeValues.First() : null,
                                Index = 0
                            },
                            Viewpoints = new List<BCFViewpoint>()
                        },
                        Snapshots = new List<KeyValuePair<string, byte[]>>(),
                        Visualizations = new List<KeyValuePair<string, VisualizationXMLFile>>()
                    }
                }
            };

            return WriteBcfToFile(bcf, bcfFilePath);
        }

        /// <summary>
        /// Copies the markup topic fields into a new CustomTopic and then chooses TopicType and
        /// TopicStatus by version. For "2.0" a non-empty attribute wins over a non-empty element;
        /// for versions other than "1.0" and "2.0" only the attribute is used, even when it is
        /// null; for "1.0" the element-then-attribute result below is kept.
        /// </summary>
        private CustomTopic CreateCustomTopic(Topic bcfTopic, string bcfVersion)
        {
            CustomTopic customTopic = new CustomTopic();

            customTopic.AssignedTo = bcfTopic.Markup.Topic.AssignedTo;
            customTopic.CreationAuthor = bcfTopic.Markup.Topic.CreationAuthor;
            customTopic.CreationDate = bcfTopic.Markup.Topic.CreationDate;
            customTopic.Description = bcfTopic.Markup.Topic.Description;
            customTopic.DueDate = bcfTopic.Markup.Topic.DueDate;
            customTopic.Guid = bcfTopic.Markup.Topic.Guid;
            customTopic.Index = bcfTopic.Markup.Topic.Index;
            customTopic.ModifiedAuthor = bcfTopic.Markup.Topic.ModifiedAuthor;
            customTopic.ModifiedDate = bcfTopic.Markup.Topic.ModifiedDate;
            customTopic.Priority = bcfTopic.Markup.Topic.Priority;
            customTopic.ReferenceLink = bcfTopic.Markup.Topic.ReferenceLink;
            customTopic.Stage = bcfTopic.Markup.Topic.Stage;
            customTopic.Title = bcfTopic.Markup.Topic.Title;
            // The ?? operator falls back to the attribute only on null, so an empty element string
            // is kept even when the attribute has a value; the version block below can still
            // replace it.
            customTopic.TopicType = (bcfTopic.Markup.Topic.TopicType ?? bcfTopic.Markup.Topic.TopicType_attr);
            customTopic.TopicStatus = (bcfTopic.Markup.Topic.TopicStatus ?? bcfTopic.Markup.Topic.TopicStatus_attr);

            // Labels are trimmed and joined with ", " and then normalized, so ["a ", " b"] becomes
            // "a, b" before normalization. A single label gets no separator, and an empty list
            // gives an empty string.
            if (bcfTopic.Markup.Topic.Labels != null)
            {
                var labels = string.Empty;
                var lablesCount = bcfTopic.Markup.Topic.Labels.Count;

                for (int i = 0; i < lablesCount; ++i)
                {
                    var label = bcfTopic.Markup.Topic.Labels[i].Trim();

                    // The separator goes after every label except the last one.
                    if (lablesCount > 1 && i != (lablesCount - 1))
                        labels += label + ", ";
                    else
                        labels += label;
                }

                customTopic.Labels = BcfGlobals.NormalizeLabelString(labels);
            }

            if (bcfVersion == "2.0")
            {
                if (!string.IsNullOrEmpty(bcfTopic.Markup.Topic.TopicType_attr))
                    customTopic.TopicType = bcfTopic.Markup.Topic.TopicType_attr;
                else if (!string.IsNullOrEmpty(bcfTopic.Markup.Topic.TopicType))
                    customTopic.TopicType = bcfTopic.Markup.Topic.TopicType;

                if (!string.IsNullOrEmpty(bcfTopic.Markup.Topic.TopicStatus_attr))
                    customTopic.TopicStatus = bcfTopic.Markup.Topic.TopicStatus_attr;
                else if (!string.IsNullOrEmpty(bcfTopic.Markup.Topic.TopicStatus))
                    customTopic.TopicStatus = bcfTopic.Markup.Topic.TopicStatus;
            }
            else if (bcfVersion != "1.0")
            {
                customTopic.TopicType = bcfTopic.Markup.Topic.TopicType_attr;
                customTopic.TopicStatus = bcfTopic.Markup.Topic.TopicStatus_attr;
            }

            // For "1.0" only the first snapshot is copied, because the loop breaks right after
            // adding it; other versions copy every snapshot. An empty list copies nothing.
            foreach (var snapshot in bcfTopic.Snapshots)
            {
                customTopic.Snapshots.Add(snapshot);

                if (bcfVersion == "1.0")
                    break;
            }

            return customTopic;
        }

        /// <summary>
        /// For "1.0" only, drops every snapshot of a topic whose visualization list exists but is
        /// empty, so a snapshot with no viewpoint is not shown. A null visualization list leaves
        /// the snapshots in place.
        /// </summary>
        private void RemoveDefaultSnapshot(Topic topic, bool isBcfVersion_1_0)
        {
            if (isBcfVersion_1_0 && topic != null)
            {
                if (topic.Visualizations != null && topic.Visualizations.Count == 0)
                    topic.Snapshots.Clear();
            }
        }

        /// <summary>
        /// Builds a CustomComment whose topic ID comes from the comment's own Topic node, or from
        /// the owning topic's Guid when that node is null. The viewpoint link is looked up by ID in
        /// customTopic.Viewpoints, so GetTopics fills the viewpoints before it converts comments.
        /// </summary>
        private CustomComment CreateCustomComment(BCFComment bcfComment, CustomTopic customTopic, string bcfVersion)
        {
            bool isBcfVersion_1_0 = bcfVersion == "1.0";

            // ReSharper disable once UnusedVariable
            bool isBcfVersion_lower_2_1 = isBcfVersion_1_0 || IsBcfVersionLower_2_1(bcfVersion);

            var customComment = new CustomComment(bcfComment.Topic != null ? bcfComment.Topic.ID : customTopic.Guid);
            customComment.Author = bcfComment.Author;
            customComment.Comment = bcfComment.Comment;
            customComment.Date = bcfComment.Date;
            customComment.Guid = bcfComment.Guid;
            customComment.ModifiedAuthor = bcfComment.ModifiedAuthor;
            customComment.ModifiedDate = bcfComment.ModifiedDate;
            customComment.Status = bcfComment.Status;
            customComment.VerbalStatus = bcfComment.VerbalStatus;

            // Version "1.0" comments never get a viewpoint. A referenced ID that matches no
            // viewpoint of the topic is dropped without any error.
            if (!isBcfVersion_1_0 && bcfComment.Viewpoint != null)
            {
                var viewpoint = customTopic.Viewpoints.ToList().Find(x => x.ID.Equals(bcfComment.Viewpoint.ID));

                if (viewpoint != null)
                    customComment.Viewpoints.Add(viewpoint);
            }

            return customComment;
        }

        /// <summary>
        /// For "1.0" only, makes sure the topic has a visualization keyed "viewpoint". When that
        /// key is absent, it adds an empty lower-2.1 visualization file under it, plus the embedded
        /// snapshot bitmap keyed "snapshot" if the bitmap converts to bytes. Write calls this for
        /// each edited topic after rebuilding its content.
        /// </summary>
        private void CheckAndCreateDefaultVisualization(Topic bcfTopic, bool isBcfVersion_1_0)
        {
            if (isBcfVersion_1_0)
            {
                if (!bcfTopic.Visualizations.Exists(
                        x => x.Key == "viewpoint"))
                {
                    KeyValuePair<string, VisualizationXMLFile> viewpointKvp = new KeyValuePair<string, VisualizationXMLFile>(
                        "viewpoint", new VisualizationXMLFile_lower_2_1());

                    bcfTopic.Visualizations.Add(viewpointKvp);

                    byte[] imageData = Utils.ConvertBitmapToByteArray(LorraLix.Properties.Resources.snapshot);

                    if (imageData != null)
                    {
                        KeyValuePair<string, byte[]> snapshotKvp = new KeyValuePair<string, byte[]>(
                            "snapshot", imageData);

                        bcfTopic.Snapshots.Add(snapshotKvp);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new list, so Write's later clearing of the topic's visualizations does not
        /// change it. For "1.0" only the first visualization is taken, matching CreateCustomTopic
        /// keeping one snapshot; for other versions all are taken. An empty topic list gives an
        /// empty result.
        /// </summary>
        private List<KeyValuePair<string, VisualizationXMLFile>> CreateVisualizationPairs(Topic bcfTopic, bool isBcfVersion_1_0)
        {
            List<KeyValuePair<string, VisualizationXMLFile>> visualizationPairs =
                new List<KeyValuePair<string, VisualizationXMLFile>>();

            if (bcfTopic.Visualizations.Count != 0)
            {
                if (isBcfVersion_1_0)
                    visualizationPairs.Add(bcfTopic.Visualizations[0]);
                else
                    visualizationPairs.AddRange(bcfTopic.Visualizations);
            }

            return visualizationPairs;
        }

        /// <summary>
        /// Fills whichever cameras the visualization file holds. Both can be set, and a missing
        /// camera leaves the existing property untouched.
        /// </summary>
        private void CreateCamerasInCustomViewpointByVisualizationXMLFile(
            CustomViewpoint customViewpoint, VisualizationXMLFile visXmlFile)
        {
            var orthoCamera = visXmlFile.GetOrthogonalCamera();
            if (orthoCamera != null)
                customViewpoint.OrthogonalCamera = CreateCustomOrthogonalCamera(orthoCamera);

            var prespCamera = visXmlFile.GetPerspectiveCamera();
            if (prespCamera != null)
                customViewpoint.PerspectiveCamera = CreateCustomPerspectiveCamera(prespCamera);
        }

        /// <summary>
        /// Builds one viewpoint for the given visualization. For "1.0" it pairs the first snapshot
        /// with the first visualization under a new random ID, so IDs differ on each read. For
        /// later versions it finds the markup viewpoint whose file name without extension matches
        /// the visualization key, then looks up the snapshot and visualization with that name.
        /// Components come from the visualization found this way, and cameras and sheet name come
        /// from the visualization passed in.
        /// </summary>
        private CustomViewpoint CreateCustomViewpoint(
            Topic bcfTopic, CustomTopic customTopic, KeyValuePair<string, VisualizationXMLFile> visualizationKvp, string bcfVersion)
        {
            CustomViewpoint customViewpoint = new CustomViewpoint();
            customViewpoint.BcfVerison = bcfVersion;

            bool isBcfVersion_1_0 = bcfVersion == "1.0";
            bool isBcfVersion_lower_2_1 = isBcfVersion_1_0 || IsBcfVersionLower_2_1(bcfVersion);

            // Starts as a pair with a null key and value, so the component step below is skipped
            // when no matching viewpoint or visualization is found.
            var visXmlFileKvp = new KeyValuePair<string, VisualizationXMLFile>(null, null);

            if (isBcfVersion_1_0)
            {
                // Both lists must be non-empty. Otherwise the viewpoint keeps an empty ID and no
                // image, but still gets cameras below.
                if (customTopic.Snapshots.Count != 0 && bcfTopic.Visualizations.Count != 0)
                {
                    customViewpoint.ID = Guid.NewGuid();
                    customViewpoint.SnapshotName = Path.GetFileNameWithoutExtension(customTopic.Snapshots[0].Key);
                    customViewpoint.SetImageFromByteArray(customTopic.Snapshots[0].Value);
                    customViewpoint.ViewpointName = Path.GetFileNameWithoutExtension(visualizationKvp.Key);
                    visXmlFileKvp = bcfTopic.Visualizations[0];
                }
            }
            else
            {
                // Extensions are ignored on both sides, so a visualization keyed "v1.bcfv" matches
                // a markup viewpoint whose Viewpoint is "v1.bcfv" or "v1".
                BCFViewpoint viewpoint = bcfTopic.Markup.Viewpoints.Find(x =>
                    Path.GetFileNameWithoutExtension(x.Viewpoint) == Path.GetFileNameWithoutExtension(visualizationKvp.Key));

                if (viewpoint != null)
                {
                    string snapshotNameWithoutExtension = Path.GetFileNameWithoutExtension(viewpoint.Snapshot);
                    string viewpointNameNameWithoutExtension = Path.GetFileNameWithoutExtension(viewpoint.Viewpoint);

                    customViewpoint.ID = viewpoint.ID;
                    customViewpoint.SnapshotName = snapshotNameWithoutExtension;
                    // List.Find returns a default pair when no snapshot name matches, so
                    // SetImageFromByteArray then gets a null array.
                    customViewpoint.SetImageFromByteArray(
                        bcfTopic.Snapshots.Find(x => Path.GetFileNameWithoutExtension(x.Key) == snapshotNameWithoutExtension).Value);
                    customViewpoint.ViewpointName = viewpointNameNameWithoutExtension;
                    visXmlFileKvp = bcfTopic.Visualizations.Find(x =>
                        Path.GetFileNameWithoutExtension(x.Key) == viewpointNameNameWithoutExtension);

                    // Only 2.1 and later carry an index in the file; for older versions GetTopics
                    // numbers the viewpoints by their position instead.
                    if (!isBcfVersion_lower_2_1)
                        customViewpoint.Index = viewpoint.Index;
                }
            }

            if (visXmlFileKvp.Value != null)
            {
                // Below 2.1 each stored component is converted with its own Selected and Visible
                // strings. From 2.1, exception entries go into Components and selection entries
                // into SelectedComponents, so a component that is both an exception and selected
                // appears in both lists.
                if (isBcfVersion_lower_2_1)
                {
                    var visXmlF_lower_2_1 = GetValidVisualizationXMLFile_lower_2_1(visXmlFileKvp.Value);
                    if (visXmlF_lower_2_1 != null)
                    {
                        var components = visXmlF_lower_2_1.Components;

                        foreach (var component in components)
                            customViewpoint.Components.Add(CreateCustomComponent(component));
                    }
                }
                else if (visXmlFileKvp.Key != null && visXmlFileKvp.Value != null)
                {
                    var visXmlF_2_1 = GetValidVisualizationXMLFile_2_1(visXmlFileKvp.Value);
                    if (visXmlF_2_1 != null)
                    {
                        var exceptedComponents = visXmlF_2_1.Components_2_1.Visibility.Exceptions;

                        foreach (var component in exceptedComponents)
                            customViewpoint.Components.Add(CreateCustomComponent(component, visXmlF_2_1));

                        var selectedComponents = visXmlF_2_1.Components_2_1.Selection.Components;

                        foreach (var component in selectedComponents)
                            customViewpoint.SelectedComponents.Add(CreateCustomComponent(component, visXmlF_2_1));

                        customViewpoint.DefaultVisibility = visXmlF_2_1.Components_2_1.Visibility.DefaultVisibility;

                        #region Handle viewSetupHints
                        if (visXmlF_2_1.Components_2_1.ViewSetupHints != null)
                        {
                            var viewSetupHints = visXmlF_2_1.Components_2_1.ViewSetupHints;

                            // Hints are copied only when the viewpoint already has a
                            // ViewSetupHints object; no object is created here.
                            if (customViewpoint.ViewSetupHints != null)
                            {
                                var customViewSetupHints = customViewpoint.ViewSetupHints;
                                customViewSetupHints.SpacesVisible = viewSetupHints.SpacesVisible;
                                customViewSetupHints.SpaceBoundariesVisible = viewSetupHints.SpaceBoundariesVisible;
                                customViewSetupHints.OpeningsVisible = viewSetupHints.OpeningsVisible;
                            }
                        }
                        #endregion
                    }
                }
            }

            // In "1.0" the visualization passed in is the first one, because
            // CreateVisualizationPairs supplies only that one, so it matches the one used for
            // components.
            if (visualizationKvp.Key != null && visualizationKvp.Value != null)
            {
                CreateCamerasInCustomViewpointByVisualizationXMLFile(customViewpoint, visualizationKvp.Value);
                customViewpoint.SheetName = visualizationKvp.Value.GetSheetName();
            }

            return customViewpoint;
        }

        /// <summary>
        /// BCF stores a position and a direction, while the custom camera stores a position and a
        /// target. The target is the position plus the normalized direction: position (1,2,3) with
        /// direction (0,0,-5) gives direction (0,0,-1) and target (1,2,2). The up vector is
        /// normalized, and the scale is multiplied by m_ortCamScaleCoef.
        /// </summary>
        private CustomOrthogonalCamera CreateCustomOrthogonalCamera(BCFOrthogonalCamera bcfOrthogonalCamera)
        {
            var vectorDirection = new Vector3D(bcfOrthogonalCamera.CameraDirection.X, bcfOrthogonalCamera.CameraDirection.Y,
                                 bcfOrthogonalCamera.CameraDirection.Z);
            vectorDirection.Normalize();

            var vectorUp = new Vector3D(bcfOrthogonalCamera.CameraUpVector.X, bcfOrthogonalCamera.CameraUpVector.Y,
                                bcfOrthogonalCamera.CameraUpVector.Z);
            vectorUp.Normalize();

            return new CustomOrthogonalCamera(new Vector3D
            {
                X = bcfOrthogonalCamera.CameraViewPoint.X,
                Y = bcfOrthogonalCamera.CameraViewPoint.Y,
                Z = bcfOrthogonalCamera.CameraViewPoint.Z
            }, new Vector3D
            {
                X = bcfOrthogonalCamera.CameraViewPoint.X + vectorDirection.X,
                Y = bcfOrthogonalCamera.CameraViewPoint.Y + vectorDirection.Y,
                Z = bcfOrthogonalCamera.CameraViewPoint.Z + vectorDirection.Z
            }, vectorUp, bcfOrthogonalCamera.ViewToWorldScale * m_ortCamScaleCoef);
        }

        /// <summary>
        /// Same conversion as for the orthogonal camera: the target is the position plus the unit
        /// direction and the up vector is normalized. The field of view is passed through
        /// unchanged.
        /// </summary>
        private CustomPerspectiveCamera CreateCustomPerspectiveCamera(BCFPerspectiveCamera bcfPerspectiveCamera)
        {
            var vectorDirection = new Vector3D(bcfPerspectiveCamera.CameraDirection.X, bcfPerspectiveCamera.CameraDirection.Y,
                                  bcfPerspectiveCamera.CameraDirection.Z);
            vectorDirection.Normalize();

            var vectorUp = new Vector3D(bcfPerspectiveCamera.CameraUpVector.X, bcfPerspectiveCamera.CameraUpVector.Y,
                           bcfPerspectiveCamera.CameraUpVector.Z);
            vectorUp.Normalize();

            return new CustomPerspectiveCamera(new Vector3D
            {
                X = bcfPerspectiveCamera.CameraViewPoint.X,
                Y = bcfPerspectiveCamera.CameraViewPoint.Y,
                Z = bcfPerspectiveCamera.CameraViewPoint.Z
            }, new Vector3D
            {
                X = bcfPerspectiveCamera.CameraViewPoint.X + vectorDirection.X,
                Y = bcfPerspectiveCamera.CameraViewPoint.Y + vectorDirection.Y,
                Z = bcfPerspectiveCamera.CameraViewPoint.Z + vectorDirection.Z
            }, vectorUp, bcfPerspectiveCamera.FieldOfView);
        }

        /// <summary>
        /// Reverses CreateCustomOrthogonalCamera. The direction is the target minus the position,
        /// normalized, so target (1,2,2) with position (1,2,3) gives (0,0,-1). The scale is divided
        /// by m_ortCamScaleCoef, and the up vector is written as stored, without normalization.
        /// Returns null when the viewpoint has no orthogonal camera.
        /// </summary>
        private BCFOrthogonalCamera CreateBcfOrthogonalCamera(CustomViewpoint customViewpoint)
        {
            BCFOrthogonalCamera bcfOrthogonalCamera = null;
            if (customViewpoint.OrthogonalCamera != null)
            {
                var orthCam = customViewpoint.OrthogonalCamera;
                var camDirecton = new Vector3D(
                    orthCam.CameraTarget.X - orthCam.CameraViewPoint.X,
                    orthCam.CameraTarget.Y - orthCam.CameraViewPoint.Y,
                    orthCam.CameraTarget.Z - orthCam.CameraViewPoint.Z);
                camDirecton.Normalize();

                bcfOrthogonalCamera = new BCFOrthogonalCamera(new Vector(orthCam.CameraViewPoint.X, orthCam.CameraViewPoint.Y, orthCam.CameraViewPoint.Z),
                                                              new Vector(camDirecton.X, camDirecton.Y, camDirecton.Z),
                                                              new Vector(orthCam.CameraUpVector.X, orthCam.CameraUpVector.Y, orthCam.CameraUpVector.Z),
                                                              orthCam.ViewToWorldScale / m_ortCamScaleCoef);
            }

            return bcfOrthogonalCamera;
        }

        /// <summary>
        /// Reverses CreateCustomPerspectiveCamera the same way, keeping the field of view. Returns
        /// null when there is no perspective camera, and that null is passed straight to
        /// SetPerspectiveCamera in Write.
        /// </summary>
        private BCFPerspectiveCamera CreateBcfPerspectiveCamera(CustomViewpoint customViewpoint)
        {
            BCFPerspectiveCamera bcfPerspectiveCamera = null;
            if (customViewpoint.PerspectiveCamera != null)
            {
                var prespCam = customViewpoint.PerspectiveCamera;
                var camDirecton = new Vector3D(
                    prespCam.CameraTarget.X - prespCam.CameraViewPoint.X,
                    prespCam.CameraTarget.Y - prespCam.CameraViewPoint.Y,
                    prespCam.CameraTarget.Z - prespCam.CameraViewPoint.Z);
                camDirecton.Normalize();

                bcfPerspectiveCamera = new BCFPerspectiveCamera(new Vector(prespCam.CameraViewPoint.X, prespCam.CameraViewPoint.Y, prespCam.CameraViewPoint.Z),
                                                                new Vector(camDirecton.X, camDirecton.Y, camDirecton.Z),
                                                                new Vector(prespCam.CameraUpVector.X, prespCam.CameraUpVector.Y, prespCam.CameraUpVector.Z),
                                                                prespCam.FieldOfView);
            }
                                                
            return bcfPerspectiveCamera;
        }

        /// <summary>
        /// Encodes the pre-2.1 flags: a selected component gets Selected "True" and Visible "True"
        /// only if visible, otherwise null; an unselected one gets Selected null and Visible "True"
        /// or "False" from bool.ToString. CreateBcfComponentByCustomComponent reads these strings
        /// back.
        /// </summary>
        private CustomComponent CreateCustomComponent(BCFComponent bcfComponent)
        {
            CustomComponent customComponent = new CustomComponent();

            customComponent.OriginatingSystem = bcfComponent.OriginatingSystem;
            customComponent.AuthoringToolId = bcfComponent.AuthoringToolId;
            customComponent.Color = bcfComponent.Color;
            customComponent.IfcGuid = bcfComponent.IfcGuid;

            var selected = bcfComponent.Selected.ConvertStringToBool();
            var visible = bcfComponent.Visible.ConvertStringToBool();
            if (selected != false)
            {
                customComponent.Selected = true.ToString();
                customComponent.Visible = visible ? true.ToString() : null;
            }
            else
            {
                customComponent.Selected = null;
                customComponent.Visible = visible.ToString();
            }

            return customComponent;
        }

        /// <summary>
        /// Works out a 2.1 component's state from the lists that hold it. Visibility starts at the
        /// file's DefaultVisibility and flips when the component is an exception: default false
        /// plus an exception entry means visible. The component is selected if its IfcGuid is in
        /// the selection list. Selected and Visible are then encoded as in the pre-2.1 overload.
        /// </summary>
        private CustomComponent CreateCustomComponent(BCFComponent_2_1 bcfComponent, VisualizationXMLFile_2_1 visualizationXmlFile_2_1)
        {
            CustomComponent customComponent = new CustomComponent();

            var ifcGuid = bcfComponent.IfcGuid;
            var isComponentvisible = visualizationXmlFile_2_1.Components_2_1.Visibility.DefaultVisibility;
            var isComponentSelected = visualizationXmlFile_2_1.Components_2_1.Selection.Components.Exists(x => x.IfcGuid == ifcGuid);

            customComponent.OriginatingSystem = bcfComponent.OriginatingSystem;
            customComponent.AuthoringToolId = bcfComponent.AuthoringToolId;
            customComponent.IfcGuid = ifcGuid;

            if (visualizationXmlFile_2_1.Components_2_1.Visibility.Exceptions.Exists(x => x.IfcGuid == ifcGuid))
                isComponentvisible = !isComponentvisible;

            if (isComponentSelected)
            {
                customComponent.Selected = true.ToString();
                customComponent.Visible = isComponentvisible ? true.ToString() : null;
            }
            else
            {
                customComponent.Selected = null;
                customComponent.Visible = isComponentvisible.ToString();
            }

            #region Handle colorings
            // Each coloring that contains the IfcGuid overwrites the colour, so the last matching
            // coloring wins.
            if (visualizationXmlFile_2_1.Components_2_1.Colorings != null)
            {
                foreach (var color in visualizationXmlFile_2_1.Components_2_1.Colorings)
                {
                    var components = color.Components;

                    if (components.Exists(x => x.IfcGuid == ifcGuid))
                        customComponent.Color = color.Color;
                }
            }
            #endregion

            return customComponent;
        }

        /// <summary>
        /// Produces a pre-2.1 component for writing. A "1.0" target gets no Selected or Visible. A
        /// component read from a "1.0" file gets Visible true. Otherwise the flags are encoded as
        /// on reading, and in creation mode or for a native version of 2.1 or later the viewpoint's
        /// default visibility then overrides Visible. Write always passes true for isCreationMode
        /// and passes the viewpoint's own version, which may be null; a null version counts as
        /// below 2.1 but not as "1.0".
        /// </summary>
        public BCFComponent CreateBcfComponentByCustomComponent(
            CustomComponent customComponent, 
            bool componentVisibilytyState, 
            bool isBcfVersion_1_0, 
            string nativeBcfVersion,
            bool isCreationMode)
        {
            bool isNativeBcfVersion_1_0 = nativeBcfVersion == "1.0";
            bool isBcfVersion_lower_2_1 = isNativeBcfVersion_1_0 || IsBcfVersionLower_2_1(nativeBcfVersion);
            BCFComponent bcfComponent = new BCFComponent();

            bcfComponent.OriginatingSystem = customComponent.OriginatingSystem;
            bcfComponent.AuthoringToolId = customComponent.AuthoringToolId;

            if (isBcfVersion_1_0)
            {
                bcfComponent.Selected = null;
                bcfComponent.Visible = null;
            }
            else if (isNativeBcfVersion_1_0)
            {
                bcfComponent.Selected = null;
                bcfComponent.Visible = BcfGlobals.TrueValue;
            }
            else
            {
                var selected = customComponent.Selected.ConvertStringToBool();
                var visible = customComponent.Visible.ConvertStringToBool();
                if (selected != false)
                {
                    bcfComponent.Selected = BcfGlobals.TrueValue;
                    bcfComponent.Visible = visible ? BcfGlobals.TrueValue : null;
                }
                else
                {
                    bcfComponent.Selected = null;
                    bcfComponent.Visible = visible.ToString();
                }

                // With the default visibility true, a selected component is forced visible. With
                // it false, a selected component gets Visible null and an unselected one gets
                // FalseValue.
                if (isCreationMode || !isBcfVersion_lower_2_1)
                {
                    if (componentVisibilytyState)
                    {
                        if (selected != false)
                            bcfComponent.Visible = BcfGlobals.TrueValue;
                    }
                    else
                    {
                        bcfComponent.Visible = selected != false ? null : BcfGlobals.FalseValue;
                    }
                }
            }

            // The colour is written only when the resulting Selected value converts to true and
            // the custom colour is non-empty; unselected components are written without colour.
            string color = null;

            if (bcfComponent.Selected.ConvertStringToBool() != false &&
                !string.IsNullOrEmpty(customComponent.Color))
            {
                color = customComponent.Color;
            }

            bcfComponent.Color = color;

            // When the custom component has no IfcGuid, this fixed string is written in its place.
            string ifcGuid = "0000000000000000000000";

            if (!string.IsNullOrEmpty(customComponent.IfcGuid))
                ifcGuid = customComponent.IfcGuid;

            bcfComponent.IfcGuid = ifcGuid;

            return bcfComponent;
        }

        /// <summary>
        /// Copies only identity fields. In 2.1 files, selection, visibility and colour are
        /// expressed by which lists DetermineNativeComponents_2_1 puts the component into, not by
        /// fields on the component.
        /// </summary>
        public BCFComponent_2_1 CreateBcfComponentByCustomComponent_2_1(CustomComponent customComponent)
        {
            BCFComponent_2_1 bcfComponent = new BCFComponent_2_1();

            bcfComponent.OriginatingSystem = customComponent.OriginatingSystem;
            bcfComponent.AuthoringToolId = customComponent.AuthoringToolId;

            string ifcGuid = "0000000000000000000000";

            if (!string.IsNullOrEmpty(customComponent.IfcGuid))
                ifcGuid = customComponent.IfcGuid;

            bcfComponent.IfcGuid = ifcGuid;

            return bcfComponent;
        }
        #endregion

        #region IBcfJsonConvert Members
        /// <summary>
        /// Reads the BCF file directly and does not use or change m_bcf. Any exception while
        /// writing the JSON file is swallowed and reported as false.
        /// </summary>
        public bool ConvertBcfToJson(string bcfFilePath, string jsonFilePath)
        {
            bool isSuccessfull = false;
            Xbim.BCF.BCF bcf = ReadBcfFromFile(bcfFilePath);

            try
            {
                File.WriteAllText(jsonFilePath, JsonConvert.SerializeObject(bcf));
                isSuccessfull = true;
            }
            catch (Exception)
            {

            }

            return isSuccessfull;
        }

        /// <summary>
        /// If reading or deserializing the JSON fails, bcf stays null and WriteBcfToFile returns
        /// false without creating the output file.
        /// </summary>
        public bool ConvertJsonToBcf(string jsonFilePath, string bcfFilePath)
        {
            Xbim.BCF.BCF bcf = null;

            try
            {
                var bcfJson = File.ReadAllText(jsonFilePath);
                bcf = JsonConvert.DeserializeObject<Xbim.BCF.BCF>(bcfJson);
            }
            catch (Exception)
            {

            }

            return WriteBcfToFile(bcf, bcfFilePath);
        }
        #endregion

        #region Private members
        /// <summary>
        /// Parses with the invariant culture, so "2.1" is read with a dot whatever the system
        /// locale. Results at or below 1.0 are raised to 1.0, and so are null, empty or unparsable
        /// strings (TryParse leaves 0): "2.0" gives 2.0, "abc" gives 1.0 and "0.9" gives 1.0.
        /// </summary>
        private double ConvertVersionFromStringToDouble(string bcfVersionString)
        {
            double minBcfVersion;
            double.TryParse("1.0", NumberStyles.Any, CultureInfo.InvariantCulture, out minBcfVersion);

            if (!string.IsNullOrEmpty(bcfVersionString))
            {
                double bcfVersion;
                double.TryParse(bcfVersionString, NumberStyles.Any, CultureInfo.InvariantCulture, out bcfVersion);

                if (bcfVersion > minBcfVersion)
                    return bcfVersion;
            }

            return minBcfVersion;
        }

        /// <summary>
        /// Writes a set of custom components into a 2.1 visualization file. In creation mode,
        /// selected components go into Selection, and also into Exceptions when
        /// componentVisibilytyState is true, while unselected ones always go into Exceptions.
        /// DefaultVisibility is then set so the exceptions flip it. Example with state false, A
        /// unselected and B selected and visible: Exceptions holds A, Selection holds B, and the
        /// default becomes true, so A is read back as hidden and B as visible.
        /// </summary>
        private void DetermineNativeComponents_2_1(
            VisualizationXMLFile_2_1 visualizationXMLFile_2_1, 
            ICollection<CustomComponent> customComponents,
            bool componentVisibilytyState,
            bool isCreationMode,
            string bcfVersion)
        {
            if (visualizationXMLFile_2_1 != null)
            {
                bool hasSelected = false;
                bool hasNotSelected = false;
                bool hasShownComponent = false;

                // A viewpoint read from a "2.0" file with no components gets only the default
                // visibility and no selection, exception or coloring entries.
                if (bcfVersion == "2.0" && customComponents.Count == 0)
                {
                    visualizationXMLFile_2_1.Components_2_1.Visibility.DefaultVisibility = componentVisibilytyState;
                    return;
                }

                bool isBcfVersion_lower_2_1 = IsBcfVersionLower_2_1(bcfVersion);

                Dictionary<string, List<CustomComponent>> colorDictionary = new Dictionary<string, List<CustomComponent>>();

                foreach (var customComponent in customComponents)
                {
                    // Outside creation mode newBcfComponent stays null and the selection and
                    // exception lists are not touched.
                    BCFComponent_2_1 newBcfComponent = null;

                    if (isCreationMode)
                        newBcfComponent = CreateBcfComponentByCustomComponent_2_1(customComponent);

                    var isSelected = customComponent.Selected.ConvertStringToBool();

                    if (isSelected != false)
                    {
                        if (isCreationMode)
                        {
                            visualizationXMLFile_2_1.Components_2_1.Selection.Components.Add(newBcfComponent);

                            if (componentVisibilytyState)
                                visualizationXMLFile_2_1.Components_2_1.Visibility.Exceptions.Add(newBcfComponent);
                        }

                        // Only selected components with a non-empty colour are grouped, one list
                        // per distinct colour string.
                        if (isCreationMode || isBcfVersion_lower_2_1)
                        {
                            string color = customComponent.Color;
                            if (!string.IsNullOrEmpty(color))
                            {
                                if (!colorDictionary.ContainsKey(color))
                                    colorDictionary.Add(color, new List<CustomComponent>() { customComponent });
                                else
                                    colorDictionary[color].Add(customComponent);
                            }
                        }

                        hasSelected = true;
                    }
                    else
                    {
                        if (isCreationMode)
                        {
                            visualizationXMLFile_2_1.Components_2_1.Visibility.Exceptions.Add(newBcfComponent);
                        }

                        hasNotSelected = true;
                    }

                    // ReSharper disable once MergeConditionalExpression
                    if (isSelected != false && customComponent.Visible.ConvertStringToBool())
                        hasShownComponent = true;
                }

                // Each colour becomes one coloring entry holding new BCFComponent_2_1 objects,
                // separate from the ones put into the selection and exception lists.
                foreach (var kvp in colorDictionary)
                {
                    var color = kvp.Key;
                    var componentColoring = new BCFComponentColoringColor(color);

                    var customComponentsWithSuchColor = kvp.Value;
                    foreach (var customComponentWithSuchColor in customComponentsWithSuchColor)
                    {
                        var newBcfComponent = CreateBcfComponentByCustomComponent_2_1(customComponentWithSuchColor);
                        componentColoring.Components.Add(newBcfComponent);
                    }

                    visualizationXMLFile_2_1.Components_2_1.Colorings.Add(componentColoring);
                }

                // When every component is selected, the default is the inverse of the state,
                // except outside creation mode when none of them is shown: then the state is kept
                // and Exceptions is set to null. Any unselected component, or an empty set outside
                // the "2.0" case above, gives the inverse of the state.
                if (hasSelected && !hasNotSelected)
                {
                    if (hasShownComponent)
                    {
                        visualizationXMLFile_2_1.Components_2_1.Visibility.DefaultVisibility = !componentVisibilytyState;
                    }
                    else
                    {
                        if (isCreationMode)
                            visualizationXMLFile_2_1.Components_2_1.Visibility.DefaultVisibility = !componentVisibilytyState;
                        else
                        {
                            visualizationXMLFile_2_1.Components_2_1.Visibility.DefaultVisibility = componentVisibilytyState;
                            visualizationXMLFile_2_1.Components_2_1.Visibility.Exceptions = null;
                        }
                    }
                }
                else
                    visualizationXMLFile_2_1.Components_2_1.Visibility.DefaultVisibility = !componentVisibilytyState;
            }
        }

        /// <summary>
        /// Returns "1.0" when nothing has been read or the model has no version node; otherwise it
        /// returns VersionId exactly as stored.
        /// </summary>
        public string GetVersion()
        {
            var bcfVersion = "1.0";

            if (m_bcf != null && m_bcf.Version != null)
                bcfVersion = m_bcf.Version.VersionId;

            return bcfVersion;
        }

        /// <summary>
        /// Builds a new collection from m_bcf on each call; topics without markup are skipped.
        /// RemoveDefaultSnapshot clears snapshots on m_bcf's own topics, so calling this also
        /// changes the stored model that Write later copies. Viewpoints are converted before
        /// comments because comment links are resolved against them.
        /// </summary>
        public ObservableCollection<CustomTopic> GetTopics()
        {
            ObservableCollection<CustomTopic> customTopics = new ObservableCollection<CustomTopic>();

            if (m_bcf == null || m_bcf.Topics == null || m_bcf.Topics.Count == 0)
                return customTopics;

            string bcfVersion = GetVersion();
            bool isBcfVersion_1_0 = bcfVersion == "1.0";
            bool isBcfVersion_lower_2_1 = isBcfVersion_1_0 || IsBcfVersionLower_2_1(bcfVersion);

            List<CustomTopic> tmpCustomTopics = new List<CustomTopic>();
            int topicCounter = 0;

            foreach (Topic topic in m_bcf.Topics)
            {
                if (topic.Markup != null)
                {
                    #region handle Topic tag
                    RemoveDefaultSnapshot(topic, isBcfVersion_1_0);

                    CustomTopic customTopic = CreateCustomTopic(topic, bcfVersion);

                    // For "1.0" the index is replaced by the position among topics with markup, so
                    // the final sort by Index keeps file order.
                    if (isBcfVersion_1_0)
                        customTopic.Index = topicCounter++;
                    #endregion

                    #region handle Viewpoint(s) tag
                    List<CustomViewpoint> customViewpoints = new List<CustomViewpoint>();

                    var visualizations = CreateVisualizationPairs(topic, isBcfVersion_1_0);

                    int index = 0;

                    foreach (KeyValuePair<string, VisualizationXMLFile> visualization in visualizations)
                    {
                        var customViewpoint = CreateCustomViewpoint(topic, customTopic, visualization, bcfVersion);

                        // Below 2.1 viewpoints are numbered in visualization order; from 2.1 the
                        // index read from the markup is kept and used for sorting.
                        if (isBcfVersion_lower_2_1)
                            customViewpoint.Index = index++;

                        customViewpoints.Add(customViewpoint);
                    }
                    
                    int customViewpointsCount = customViewpoints.Count;

                    if (customViewpointsCount != 0)
                    {
                        if (!isBcfVersion_lower_2_1 && customViewpointsCount > 1)
                            customViewpoints = customViewpoints.OrderBy(x => x.Index).ToList();

                        foreach (var customViewpoint in customViewpoints)
                            customTopic.Viewpoints.Add(customViewpoint);
                    }
                    #endregion

                    #region handle Comment tag
                    List<CustomComment> customComments = new List<CustomComment>();

                    // Markup.Comments is read without a null check.
                    int tmpCounter = topic.Markup.Comments.Count;
                    for (int i = 0; i < tmpCounter; ++i)
                    {
                        BCFComment bcfComment = topic.Markup.Comments[i];

                        var customComment = CreateCustomComment(bcfComment, customTopic, bcfVersion);

                        customComments.Add(customComment);

                        // In "1.0" the last comment's Status and VerbalStatus become the topic
                        // type and status and are added to the value lists, replacing what
                        // CreateCustomTopic set. A topic without comments keeps its own values.
                        if (i == tmpCounter - 1)
                        {
                            if (isBcfVersion_1_0)
                            {
                                var status = bcfComment.Status;

                                customTopic.TopicType = status;
                                customTopic.TopicTypeValues.Add(status);

                                var verbalStatus = bcfComment.VerbalStatus;

                                customTopic.TopicStatus = verbalStatus;
                                customTopic.TopicStatusValues.Add(verbalStatus);
                            }
                        }
                    }

                    int customCommentsCount = customComments.Count;

                    if (customCommentsCount != 0)
                    {
                        // Comments are sorted by date except in "1.0", where file order is kept.
                        if (!isBcfVersion_1_0 && customCommentsCount > 1)
                            customComments = customComments.OrderBy(x => x.Date).ToList();

                        foreach (var customComment in customComments)
                            customTopic.Comments.Add(customComment);
                    }
                    #endregion

                    tmpCustomTopics.Add(customTopic);
                }
            }

            int tmpCustomTopicsCount = tmpCustomTopics.Count;
            if (tmpCustomTopicsCount != 0)
            {
                // OrderBy is a stable sort, so topics with equal Index keep their file order.
                if (tmpCustomTopicsCount > 1)
                    tmpCustomTopics = tmpCustomTopics.OrderBy(x => x.Index).ToList();

                foreach (var tmpCustomTopic in tmpCustomTopics)
                    customTopics.Add(tmpCustomTopic);
            }

            return customTopics;
        }

        /// <summary>
        /// Returns the header file names without extension for every topic, topic by topic, keeping
        /// duplicates. The list is empty when nothing has been read.
        /// </summary>
        public List<string> GetIfcNamesWithoutExtension()
        {
            List<string> ifcNames = new List<string>();

            if (m_bcf != null)
            {
                var topics = m_bcf.Topics;

                if (topics != null && topics.Count != 0)
                {
                    foreach (Topic topic in topics)
                    {
                        if (topic.Markup != null
                            && topic.Markup.Header != null
                            && topic.Markup.Header.Files != null
                            && topic.Markup.Header.Files.Count != 0)
                        {
                            var files = topic.Markup.Header.Files;

                            foreach (BCFFile file in files)
                                ifcNames.Add(Path.GetFileNameWithoutExtension(file.Filename));
                        }
                    }
                }
            }

            return ifcNames;
        }

        /// <summary>
        /// The explicit cast throws when the file is not a 2.1 visualization, so callers choose
        /// this method by version. It returns null unless Visibility, Exceptions, Selection and
        /// Selection.Components are all present, which lets callers use those lists directly;
        /// Colorings and ViewSetupHints are checked separately where they are used.
        /// </summary>
        private VisualizationXMLFile_2_1 GetValidVisualizationXMLFile_2_1(VisualizationXMLFile visXmlFile)
        {
            VisualizationXMLFile_2_1 visXmlF = null;

            if (visXmlFile != null)
            {
                visXmlF = (VisualizationXMLFile_2_1)visXmlFile;

                if (visXmlF.Components_2_1 == null || visXmlF.Components_2_1.Visibility == null ||
                    visXmlF.Components_2_1.Visibility.Exceptions == null ||
                    visXmlF.Components_2_1.Selection == null ||
                    visXmlF.Components_2_1.Selection.Components == null)
                {
                    visXmlF = null;
                }
            }

            return visXmlF;
        }

        /// <summary>
        /// Pre-2.1 counterpart: casts to the lower-2.1 type and returns null when its component
        /// list is absent.
        /// </summary>
        private VisualizationXMLFile_lower_2_1 GetValidVisualizationXMLFile_lower_2_1(VisualizationXMLFile visXmlFile)
        {
            VisualizationXMLFile_lower_2_1 visXmlF = null;

            if (visXmlFile != null)
            {
                visXmlF = (VisualizationXMLFile_lower_2_1)visXmlFile;

                if (visXmlF == null || visXmlF.Components == null)
                {
                    visXmlF = null;
                }
            }

            return visXmlF;
        }

        /// <summary>
        /// Replaces a null bitmap, clipping plane or line list with an empty one and leaves
        /// existing lists alone. Write calls it on each new visualization file before filling it.
        /// </summary>
        private void InitializeCommonVisualizationXMLFileFileds(VisualizationXMLFile visualizationXMLFile)
        {
            if (visualizationXMLFile.GetBitmaps() == null)
                visualizationXMLFile.SetBitmaps(new List<BCFBitmap>());

            if (visualizationXMLFile.GetClippingPlanes() == null)
                visualizationXMLFile.SetClippingPlanes(new List<BCFClippingPlane>());

            if (visualizationXMLFile.GetLines() == null)
                visualizationXMLFile.SetLines(new List<BCFLine>());
        }

        /// <summary>
        /// Compares parsed numbers rather than strings: "2.0" gives true, "2.1" and "3.0" give
        /// false, and null or unparsable text counts as 1.0 and gives true.
        /// </summary>
        private bool IsBcfVersionLower_2_1(string bcfVersionString)
        {
            double thisBcfVersion = ConvertVersionFromStringToDouble(bcfVersionString);
            double bcfVesrionOf_2_1 = ConvertVersionFromStringToDouble("2.1");

            return thisBcfVersion < bcfVesrionOf_2_1;
        }

        /// <summary>
        /// A viewpoint with neither camera counts as one still being added. Write skips such
        /// viewpoints, and comments are not linked to them.
        /// </summary>
        private bool IsViewpointForAdding(CustomViewpoint viewpoint)
        {
            bool isViewpointForAdding =
                viewpoint.OrthogonalCamera == null && viewpoint.PerspectiveCamera == null;

            return isViewpointForAdding;
        }

        /// <summary>
        /// Replaces m_bcf even on failure, so a failed Read discards the previously loaded model.
        /// </summary>
        public bool Read(string bcfFilePath)
        {
            m_bcf = ReadBcfFromFile(bcfFilePath);

            return m_bcf != null;
        }

        /// <summary>
        /// Any exception, such as a missing file or an unreadable archive, is swallowed and gives
        /// null.
        /// </summary>
        private Xbim.BCF.BCF ReadBcfFromFile(string bcfFilePath)
        {
            Xbim.BCF.BCF bcf = null;

            try
            {
                using (var fileStream = File.OpenRead(bcfFilePath))
                {
                    bcf = Xbim.BCF.BCF.Deserialize(fileStream);
                    fileStream.Close();
                }
            }
            catch (Exception)
            {

            }

            return bcf;
        }

        /// <summary>
        /// Keys by IfcGuid and keeps the first component seen for each key; a null dictionary is
        /// ignored.
        /// </summary>
        private void AddComponentToDictionary(CustomComponent component, Dictionary<string, CustomComponent> components)
        {
            if (components != null && !components.ContainsKey(component.IfcGuid))
                components.Add(component.IfcGuid, component);
        }

        /// <summary>
        /// Removing an absent key does nothing. Write pairs this with AddComponentToDictionary so a
        /// selected component replaces an earlier entry with the same IfcGuid.
        /// </summary>
        private void RemoveComponentFromDictionary(CustomComponent component, Dictionary<string, CustomComponent> components)
        {
            components.Remove(component.IfcGuid);            
        }

        /// <summary>
        /// Writes the edited topics in the target version. It works on the object returned by
        /// CreateObjectCopy, and topics are matched to native ones by Guid. A custom topic with no
        /// native counterpart is not added, and a native topic without an edited counterpart is
        /// removed. The first pass rebuilds each topic's fields, visualizations, snapshots and
        /// markup viewpoints; the second pass rebuilds its comments.
        /// </summary>
        public bool Write(ObservableCollection<CustomTopic> topics, string bcfFilePath, string bcfVersion)
        {
            bool isBcfVersionOf_1_0 = bcfVersion == "1.0";
            bool isBcfVersionLower_2_1 = isBcfVersionOf_1_0 || IsBcfVersionLower_2_1(bcfVersion);

            var tmpBcf = (Xbim.BCF.BCF)m_bcf.CreateObjectCopy();

            tmpBcf.Version = new VersionXMLFile(bcfVersion);

            var customTopics = topics.ToList();

            #region handle topic removal
            tmpBcf.Topics.RemoveAll(
                nativeTopic => 
                    !customTopics.Exists(editedTopic => editedTopic.Guid.Equals(nativeTopic.Markup.Topic.Guid)));
            #endregion

            foreach (var editedTopic in customTopics)
            {
                Topic nativeTopic = tmpBcf.Topics.Find(x => x.Markup.Topic.Guid.Equals(editedTopic.Guid));

                if (nativeTopic != null)
                {
                    #region handle Topic tag
                    UpdateMarkupTopicFieldsByCustomTopic(nativeTopic.Markup.Topic, editedTopic, bcfVersion);
                    #endregion

                    #region Setting latest Viewpoint, Snapshot and VisFile
                    // Visualizations, snapshots and markup viewpoints are cleared and rebuilt only
                    // from the edited viewpoints, so a viewpoint deleted in the editor disappears
                    // from the output.
                    nativeTopic.Visualizations.Clear(); //for snapshot and viewpoint
                    nativeTopic.Snapshots.Clear();
                    #endregion

                    #region Handle Markup Viewpoints tag
                    nativeTopic.Markup.Viewpoints.Clear();
                    #endregion

                    var editedViewpoints = editedTopic.Viewpoints;

                    for (int i = 0; i < editedViewpoints.Count; ++i)
                    {
                        // A "1.0" target keeps only the first viewpoint.
                        if (isBcfVersionOf_1_0 && i != 0)
                            continue;

                        var editedViewpoint = editedViewpoints[i];

                        if (editedViewpoint != null && 
                            !IsViewpointForAdding(editedViewpoint))
                        {
                            #region Handle visibility and add components to the dictionary
                            bool addCommponents = true;
                            bool defaultComponentVisibility = true;

                            Dictionary<string, CustomComponent> components = new Dictionary<string, CustomComponent>();

                            // Viewpoints built by CreateCustomViewpoint carry the version of the
                            // file they were read from; a null here means the viewpoint was not
                            // read from a file.
                            var tmpBcfVersion = editedViewpoint.BcfVerison; //instead bcfVersion in some cases (fow updating files)

                            if (tmpBcfVersion == null)
                            {
                                // For a "1.0" target every component and selected component is
                                // collected, with the first entry kept for each IfcGuid.
                                if (bcfVersion == "1.0")
                                {
                                    foreach (var comp in editedViewpoint.Components)
                                        AddComponentToDictionary(comp, components);

                                    foreach (var comp in editedViewpoint.SelectedComponents)
                                        AddComponentToDictionary(comp, components);
                                }
                                else
                                {
                                    int compCount = editedViewpoint.Components.Count;
                                    int notVisCompCount = editedViewpoint.NotVisibleComponents.Count;

                                    // The flag is false whenever compCount is at least
                                    // notVisCompCount, and true only when there are fewer
                                    // components than hidden ones. With 5 components and 2 hidden
                                    // it is false: the 2 hidden components are collected and the
                                    // default visibility becomes false.
                                    addCommponents = (compCount - notVisCompCount == 0 || compCount > notVisCompCount) ? false : true;

                                    if (addCommponents)
                                    {
                                        foreach (var comp in editedViewpoint.Components)
                                            AddComponentToDictionary(comp, components);
                                    }
                                    else
                                    {
                                        foreach (var comp in editedViewpoint.NotVisibleComponents)
                                            AddComponentToDictionary(comp, components);

                                        defaultComponentVisibility = false;
                                    }

                                    foreach (var comp in editedViewpoint.SelectedComponents)
                                        AddComponentToDictionary(comp, components);
                                }
                            }
                            else
                            {
                                // For viewpoints read from a "2.0" file, the default visibility is
                                // taken from the first component whose Visible parses as a bool:
                                // "False" gives false, and a null or non-boolean value moves on to
                                // the next component.
                                bool isBcfFileVersionOf_2_0 = tmpBcfVersion == "2.0";
                                bool isDefaultVisibilityHandled = false;

                                foreach (var comp in editedViewpoint.Components)
                                {
                                    AddComponentToDictionary(comp, components);

                                    if (isBcfFileVersionOf_2_0 && !isDefaultVisibilityHandled)
                                    {
                                        var currentVis = comp.Visible;
                                        if (currentVis != null && bool.TryParse(currentVis, out bool tmpVis))
                                        {
                                            defaultComponentVisibility = tmpVis;
                                            isDefaultVisibilityHandled = true;
                                        }
                                    }
                                }

                                // A "2.0" viewpoint with no components falls back to visible. For
                                // other versions except "1.0", the stored DefaultVisibility is
                                // inverted, so false becomes true; a native "1.0" viewpoint keeps
                                // true.
                                if (isBcfFileVersionOf_2_0)
                                {
                                    if (components.Count == 0)
                                        defaultComponentVisibility = true;
                                }
                                else if (tmpBcfVersion != "1.0")
                                {
                                    bool? currentDefVis = editedViewpoint.DefaultVisibility;

                                    if (currentDefVis != null)
                                        defaultComponentVisibility = !((bool)editedViewpoint.DefaultVisibility);
                                }

                                // Selected components replace any entry with the same IfcGuid
                                // already collected from Components, so their Selected state is
                                // the one written.
                                foreach (var comp in editedViewpoint.SelectedComponents)
                                {
                                    RemoveComponentFromDictionary(comp, components);
                                    AddComponentToDictionary(comp, components);
                                }
                            }
                            #endregion

                            VisualizationXMLFile visualizationXmlFile = null;

                            #region handle Viewpoints tag
                            if (!IsViewpointForAdding(editedViewpoint))
                            {
                                VisualizationXMLFile visualizationModelXmlFile;

                                // The file type follows the target version, not the version the
                                // viewpoint was read from.
                                if (isBcfVersionLower_2_1)
                                    visualizationModelXmlFile = new VisualizationXMLFile_lower_2_1();
                                else
                                    visualizationModelXmlFile = new VisualizationXMLFile_2_1();

                                InitializeCommonVisualizationXMLFileFileds(visualizationModelXmlFile);

                                visualizationModelXmlFile.SetOrthogonalCamera(CreateBcfOrthogonalCamera(editedViewpoint));
                                visualizationModelXmlFile.SetPerspectiveCamera(CreateBcfPerspectiveCamera(editedViewpoint));
                                visualizationModelXmlFile.SetSheetName(editedViewpoint.SheetName);

                                // A "1.0" target always uses the key "viewpoint", which
                                // CheckAndCreateDefaultVisualization looks for; other versions use
                                // the viewpoint name, which also gets ".bcfv" in the markup entry
                                // below.
                                KeyValuePair<string, VisualizationXMLFile> viewpointKvp =
                                    new KeyValuePair<string, VisualizationXMLFile>(
                                        isBcfVersionOf_1_0 ? "viewpoint" : editedViewpoint.ViewpointName,
                                        visualizationModelXmlFile);

                                if (isBcfVersionLower_2_1)
                                {
                                    visualizationXmlFile = visualizationModelXmlFile;

                                    if (visualizationXmlFile != null)
                                    {
                                        var visXmlF_lower_2_1 = GetValidVisualizationXMLFile_lower_2_1(visualizationXmlFile);

                                        if (visXmlF_lower_2_1 != null)
                                        {
                                            // Components are written in dictionary enumeration
                                            // order, each with creation mode on and the
                                            // viewpoint's own version as the native version.
                                            foreach (var comp in components.Values)
                                            {
                                                // ReSharper disable once UseObjectOrCollectionInitializer
                                                var nativeComponent = CreateBcfComponentByCustomComponent(comp, 
                                                    defaultComponentVisibility, 
                                                    isBcfVersionOf_1_0, 
                                                    tmpBcfVersion, 
                                                    true);

                                                visXmlF_lower_2_1.Components.Add(nativeComponent);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    visualizationXmlFile = visualizationModelXmlFile;

                                    // If the new 2.1 file lacks any of the required component
                                    // lists, this returns null and DetermineNativeComponents_2_1
                                    // writes no components.
                                    var visXmlF_2_1 = GetValidVisualizationXMLFile_2_1(visualizationXmlFile);

                                    DetermineNativeComponents_2_1(
                                        visXmlF_2_1, 
                                        components.Values,
                                        defaultComponentVisibility,
                                        true,
                                        editedViewpoint.BcfVerison);
                                }

                                nativeTopic.Visualizations.Add(viewpointKvp);
                            }
                            #endregion

                            #region handle Components tag
                            // View setup hints exist only from 2.1 and are created when missing.
                            // Viewpoints that are new or read from "1.0" or "2.0" get all three
                            // flags false; others copy the edited hints, when present.
                            if (!isBcfVersionLower_2_1)
                            {
                                if (visualizationXmlFile != null)
                                {
                                    var visXmlF_2_1 = GetValidVisualizationXMLFile_2_1(visualizationXmlFile);

                                    if (visXmlF_2_1 != null && visXmlF_2_1.Components_2_1 != null)
                                    {
                                        if (visXmlF_2_1.Components_2_1.ViewSetupHints == null)
                                            visXmlF_2_1.Components_2_1.ViewSetupHints = new BCFViewSetupHints();

                                        #region handle viewSetupHints
                                        var viewSetupHints = visXmlF_2_1.Components_2_1.ViewSetupHints;

                                        if (tmpBcfVersion == null || tmpBcfVersion == "1.0" || tmpBcfVersion == "2.0")
                                        {
                                            bool isDefValue = false;
                                            viewSetupHints.SpacesVisible = isDefValue;
                                            viewSetupHints.SpaceBoundariesVisible = isDefValue;
                                            viewSetupHints.OpeningsVisible = isDefValue;
                                        }
                                        else if (editedViewpoint.ViewSetupHints != null)
                                        {
                                            var customViewSetupHints = editedViewpoint.ViewSetupHints;
                                            
                                            viewSetupHints.SpacesVisible = customViewSetupHints.SpacesVisible;
                                            viewSetupHints.SpaceBoundariesVisible = customViewSetupHints.SpaceBoundariesVisible;
                                            viewSetupHints.OpeningsVisible = customViewSetupHints.OpeningsVisible;
                                        }
                                        #endregion
                                    }
                                }
                            }
                            #endregion

                            #region Handle snapshot
                            // A "1.0" target uses the fixed key "snapshot", matching
                            // CheckAndCreateDefaultVisualization; otherwise the viewpoint's
                            // snapshot name is used.
                            string snapshotName = isBcfVersionOf_1_0 ?
                                "snapshot" : editedViewpoint.SnapshotName;

                            KeyValuePair<string, byte[]> snapshotKvp =
                                new KeyValuePair<string, byte[]>(snapshotName, editedViewpoint.GetImageByteArray());

                            nativeTopic.Snapshots.Add(snapshotKvp);
                            #endregion

                            #region Handle BCFViewpoint i.e Viewpoint tag
                            // Markup viewpoint entries exist only for versions after "1.0". The
                            // extensions added here are stripped again on reading, so "View1" is
                            // written as "View1.bcfv" and read back as "View1". Below 2.1 the
                            // index is written as null.
                            if (!isBcfVersionOf_1_0)
                            {
                                BCFViewpoint bcfViewpoint = new BCFViewpoint(editedViewpoint.ID);
                                bcfViewpoint.Snapshot = editedViewpoint.SnapshotName + ".png";
                                bcfViewpoint.Viewpoint = editedViewpoint.ViewpointName + ".bcfv";
                                bcfViewpoint.Index = isBcfVersionLower_2_1 ? null : editedViewpoint.Index;

                                nativeTopic.Markup.Viewpoints.Add(bcfViewpoint);
                            }
                            #endregion
                        }
                    }
                }
            }

            foreach (var nativeTopic in tmpBcf.Topics)
            {
                var editedTopic = customTopics.Find(x => x.Guid.Equals(nativeTopic.Markup.Topic.Guid));

                if (editedTopic != null)
                {
                    #region handle Comment tag
                    // Native comments whose Guid is not among the edited comments are removed
                    // before the others are updated or added.
                    nativeTopic.Markup.Comments.RemoveAll(
                        nativeComment => !editedTopic.Comments.ToList().Exists(editedComment => editedComment.Guid.Equals(nativeComment.Guid)));

                    foreach (var editedComment in editedTopic.Comments)
                    {
                        // In "1.0", a comment whose first viewpoint's snapshot name differs from
                        // the topic's first snapshot key, ignoring extension, is removed and not
                        // written.
                        if (isBcfVersionOf_1_0 && 
                            editedComment.Viewpoints != null && editedComment.Viewpoints.Count != 0 &&
                            editedTopic.Snapshots != null && editedTopic.Snapshots.Count != 0 &&
                            !string.IsNullOrEmpty(editedComment.Viewpoints[0].SnapshotName))
                        {
                            if(editedComment.Viewpoints[0].SnapshotName != Path.GetFileNameWithoutExtension(editedTopic.Snapshots[0].Key))
                            {
                                nativeTopic.Markup.Comments.RemoveAll(x => x.Guid == editedComment.Guid);
                                continue;
                            }
                        }

                        UpdateOrCreateBcfCommentByCustomComment(nativeTopic, editedTopic, editedComment, bcfVersion);
                    }

                    CheckAndCreateDefaultVisualization(nativeTopic, isBcfVersionOf_1_0);
                    #endregion
                }
            }

            return WriteBcfToFile(tmpBcf, bcfFilePath);
        }

        /// <summary>
        /// Returns false without touching the file when bcf is null. File.Create overwrites any
        /// existing file, and any exception is swallowed and reported as false.
        /// </summary>
        private bool WriteBcfToFile(Xbim.BCF.BCF bcf, string bcfFilePath)
        {
            bool isSucceed = false;

            if (bcf == null)
                return isSucceed;

            try
            {
                using (var fileStream = File.Create(bcfFilePath))
                {
                    var stream = bcf.Serialize();

                    stream.CopyTo(fileStream);
                    fileStream.Close();

                    isSucceed = true;
                }
            }
            catch (Exception)
            {

            }

            return isSucceed;
        }

        /// <summary>
        /// Copies the edited topic fields back per version, and does nothing if either argument is
        /// null. Index is null for "1.0"; DueDate and Stage are null for "1.0" and "2.0". The
        /// element forms of type and status are written only for "2.0", and the attribute forms for
        /// every version except "1.0", so "2.0" carries both. An empty title is replaced by the
        /// resource placeholder.
        /// </summary>
        private void UpdateMarkupTopicFieldsByCustomTopic(BCFTopic markupTopic, CustomTopic customTopic, string bcfVersion)
        {
            if (markupTopic == null || customTopic == null)
                return;

            var title = customTopic.Title;

            bool isBcfVersionOf_1_0 = bcfVersion == "1.0";
            bool isBcfVersionOf_2_0 = bcfVersion == "2.0";

            markupTopic.AssignedTo = customTopic.AssignedTo;
            markupTopic.CreationAuthor = customTopic.CreationAuthor;
            markupTopic.CreationDate = customTopic.CreationDate;
            markupTopic.Description = customTopic.Description;
            markupTopic.Index = isBcfVersionOf_1_0 ? null : customTopic.Index;
            markupTopic.ModifiedAuthor = customTopic.ModifiedAuthor;
            markupTopic.ModifiedDate = customTopic.ModifiedDate;
            markupTopic.Priority = customTopic.Priority;
            markupTopic.ReferenceLink = customTopic.ReferenceLink;
            markupTopic.DueDate = (isBcfVersionOf_1_0 || isBcfVersionOf_2_0) ? null : customTopic.DueDate;
            markupTopic.Stage = (isBcfVersionOf_1_0 || isBcfVersionOf_2_0) ? null : customTopic.Stage;
            markupTopic.Title = string.IsNullOrEmpty(title) ? LorraLix.Properties.Resources.IDS_EMPTY_TOPIC : title;
            markupTopic.TopicType = isBcfVersionOf_2_0 ? customTopic.TopicType : null;
            markupTopic.TopicStatus = isBcfVersionOf_2_0 ? customTopic.TopicStatus : null;
            markupTopic.TopicType_attr = !isBcfVersionOf_1_0 ? customTopic.TopicType : null;
            markupTopic.TopicStatus_attr = !isBcfVersionOf_1_0 ? customTopic.TopicStatus : null;

            // After normalization, labels are split on ", " or ",", trimmed, and empty pieces
            // dropped, so "a, b,c" becomes three labels. Empty label text writes a null list.
            if(!string.IsNullOrEmpty(customTopic.Labels))
            {
                var labels = BcfGlobals.NormalizeLabelString(customTopic.Labels);
                var stringSeparators = new string[] { ", ", "," };

                string[] splittedLabels = labels.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                markupTopic.Labels = new List<string>();

                foreach (var label in splittedLabels)
                    markupTopic.Labels.Add(label.Trim());
            }
            else
                markupTopic.Labels = null;
        }

        /// <summary>
        /// Copies a custom component onto an existing pre-2.1 component. Unlike
        /// CreateBcfComponentByCustomComponent, the colour is copied whether or not the component
        /// is selected. Selected and Visible strings are copied as they are, except for "1.0",
        /// where the existing values stay.
        /// </summary>
        public void UpdateBcfComponentFieldsByCustomComponent(
            BCFComponent bcfComponent, CustomComponent customComponent, bool isBcfVersion_1_0)
        {
            string color = null;

            if (!string.IsNullOrEmpty(customComponent.Color))
                color = customComponent.Color;

            string ifcGuid = "0000000000000000000000";

            if (!string.IsNullOrEmpty(customComponent.IfcGuid))
                ifcGuid = customComponent.IfcGuid;

            bcfComponent.AuthoringToolId = customComponent.AuthoringToolId;
            bcfComponent.Color = color;
            bcfComponent.IfcGuid = ifcGuid;
            bcfComponent.OriginatingSystem = customComponent.OriginatingSystem;

            //Update .Selected and .Visible only for versions other than BCF v_1.0
            if (!isBcfVersion_1_0)
            {
                bcfComponent.Selected = customComponent.Selected;
                bcfComponent.Visible = customComponent.Visible;
            }
        }

        /// <summary>
        /// Updates only the identity fields, with the same IfcGuid fallback as the create method.
        /// </summary>
        public void UpdateBcfComponentFieldsByCustomComponent_2_1(
            BCFComponent_2_1 bcfComponent, CustomComponent customComponent)
        {
            string ifcGuid = "0000000000000000000000";

            if (!string.IsNullOrEmpty(customComponent.IfcGuid))
                ifcGuid = customComponent.IfcGuid;

            bcfComponent.AuthoringToolId = customComponent.AuthoringToolId;
            bcfComponent.OriginatingSystem = customComponent.OriginatingSystem;
            bcfComponent.IfcGuid = ifcGuid;
        }

        /// <summary>
        /// Updates the native comment with the same Guid, or appends a new one. Below 2.1, null or
        /// empty status and verbal status become empty strings and the topic Guid is written; from
        /// 2.1 all three are null, so the Topic node is removed.
        /// </summary>
        private void UpdateOrCreateBcfCommentByCustomComment(Topic bcfTopic, CustomTopic editedTopic,  CustomComment editedComment, string bcfVersion)
        {
            bool isBcfVersion_1_0 = bcfVersion == "1.0";

            bool isBcfVersion_lower_2_1 = isBcfVersion_1_0 || IsBcfVersionLower_2_1(bcfVersion);

            string commentStatus = null;
            string commentVerbalStatus = null;
            Guid? commemtTopicGuid = null;

            if (isBcfVersion_lower_2_1)
            {
                var status = editedComment.Status;
                commentStatus = string.IsNullOrEmpty(status) ? string.Empty : status;

                var verbalStatus = editedComment.VerbalStatus;
                commentVerbalStatus = string.IsNullOrEmpty(verbalStatus) ? string.Empty : verbalStatus;

                commemtTopicGuid = editedTopic.Guid;
            }

            var nativeComment = 
                bcfTopic.Markup.Comments.Find(x => x.Guid.Equals(editedComment.Guid));

            if (nativeComment != null)
            {
                nativeComment.Author = editedComment.Author;
                nativeComment.Comment = editedComment.Comment;
                nativeComment.Date = editedComment.Date;
                nativeComment.Topic = commemtTopicGuid.HasValue ? new AttrIDNode(commemtTopicGuid.Value) : null;
                nativeComment.Status = commentStatus;
            }
            else
            {
                nativeComment = new BCFComment(editedComment.Guid,
                                               commemtTopicGuid,
                                               commentStatus,
                                               editedComment.Date,
                                               editedComment.Author,
                                               editedComment.Comment);
                bcfTopic.Markup.Comments.Add(nativeComment);
            }

            nativeComment.ModifiedAuthor = editedComment.ModifiedAuthor;
            nativeComment.ModifiedDate = editedComment.ModifiedDate;
            nativeComment.VerbalStatus = commentVerbalStatus;

            // The viewpoint link is cleared first and set again only when the comment has exactly
            // one viewpoint and that viewpoint has a camera. Zero viewpoints, several viewpoints
            // or a "1.0" target leave it null.
            nativeComment.Viewpoint = null;
            if (!isBcfVersion_1_0 && editedComment.Viewpoints.Count == 1)
            {
                var viewpoint = editedComment.Viewpoints.First();

                if (!IsViewpointForAdding(viewpoint))
                    nativeComment.Viewpoint = new AttrIDNode(viewpoint.ID);
            }
        }
        #endregion
    }
}
