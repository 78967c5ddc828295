/*
 * Loads an IFC model from an IIfcModelProvider and imports it into an IIfcItemsContainter in two
 * stages. View checks its inputs, gets the model, hands it to ViewCore and disposes it afterwards
 * when DisposeOfModel is set. If a file opened but the first attempt still returned no model, View
 * retries without unit scaling. ViewCore first runs an IfcModelAdapter import. It then converts
 * the entries held in the static Deferred lists on several threads that share one index counter,
 * optionally turns architecture nodes into ArchData, and reports percentage progress through
 * Callback. FromFileIfcModelProvider opens a file named by an IFilenameProvider, scales it to
 * millimetres and records whether the open step succeeded.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using System.Threading;
using System.Diagnostics;
using Pelvira.Ifc.IfcViewer.Tools;
using LorreVan;
using Pelvira.Bim;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xbim.Common;
using Xbim.Common.Metadata;
using System.ComponentModel;
using Pelvira.DatabaseServices;
using LorreVan.IfcAccess;

namespace Pelvira.Ifc.IfcViewer
{
    class IfcViewer
    {
        internal const string IfcView3DCommandName = "IfcView3D";

        internal const string IfcUpdateCommandName = "IfcUpdate";

        internal const string DeleteIfcEntityCommandName = "DeleteIfcEntity";

        private McNetCallBack _callback = new McNetCallBack();

        /// <summary>
        /// Handed to the geometry accessor before its context is initialised. While IsActive is
        /// true, it also gets "[import][progress]N" messages from the worker threads, so its
        /// handler can run on a thread other than the caller's.
        /// </summary>
        public McNetCallBack Callback
        {
            get
            {
                return this._callback;
            }
            set
            {
                this._callback = value;
            }
        }

        /// <summary>
        /// With these defaults View disposes the model once the import ends and skips architecture
        /// node data.
        /// </summary>
        public IfcViewer()
        {
            DisposeOfModel = true;
            ImportArchNodes = false;

        }

        /// <summary>
        /// Required: View throws InvalidOperationException when it is null, and it is the target
        /// passed to IfcModelAdapter.Import.
        /// </summary>
        public IIfcItemsContainter ItemsContainer { get; set; }

        /// <summary>
        /// When true, ViewCore builds an in-memory SolutionNode and an IfcImportAdapter. Each
        /// converted item then gets an ArchData built from its matching architecture node.
        /// </summary>
        public bool ImportArchNodes { get; set; }

        /// <summary>
        /// Reset to null at the start of every View and set only by a successful import. It stays
        /// null when the model or its geometry accessor is missing.
        /// </summary>
        private IfcItem _viewedRootItem;

        private IIfcModelProvider _ifcModelProvider;

        /// <summary>
        /// These lists are static, so every IfcViewer in the process shares them. The worker reads
        /// DeferredSBimObjects, DeferredItems and DeferredArchNodes with the same index, so entry i
        /// of each belongs to the same entity. ViewCore clears all five before the import and again
        /// in its finally block.
        /// </summary>
        internal static List<IfcItem> DeferredItems = new List<IfcItem>();
        internal static List<BaseObject> DeferredSBimObjects = new List<BaseObject>();
        internal static HashSet<Guid> DeferredGuids = new HashSet<Guid>();
        internal static List<ArchNodeBase> DeferredArchNodes = new List<ArchNodeBase>();
        /// <summary>
        /// Maps a Guid to an index into the Deferred lists. The workers use it to find the entry of
        /// a position's parent.
        /// </summary>
        internal static Dictionary<Guid, int> DeferredArchPosIds = new Dictionary<Guid, int>();

        /// <summary>
        /// gets/sets IIfcModelProvider
        /// </summary>
        public IIfcModelProvider IfcModelProvider
        {
            get
            {
                return _ifcModelProvider;
            }
            set
            {
                if (!ReferenceEquals(_ifcModelProvider, value))
                {
                    _ifcModelProvider = value;
                }
            }
        }


        /// <summary>
        /// When false, the caller owns the model that View obtained and must dispose it.
        /// </summary>
        public bool DisposeOfModel { get; set; }

        /// <summary>
        /// Просмотр модели в ГМ
        /// </summary>
        public IfcItem View()
        {
            // Times the whole call and logs the elapsed seconds. The returned root item is
            // whatever ViewCore stored, or null.
            var sw = new Stopwatch(); sw.Start();
            _viewedRootItem = null;
            // Both checks run before any model is requested, so a missing input never opens a
            // file.
            if (IfcModelProvider == null)
            {
                throw new InvalidOperationException("IfcModelProvider should be provided.");
            }
            if (ItemsContainer == null)
            {
                throw new InvalidOperationException("McObjectContainer should be provided.");
            }

            Model ifcModel = null;
            try
            {
                var sw1 = new Stopwatch(); sw1.Start();
                ifcModel = IfcModelProvider.GetModel();
                sw1.Stop();
                Log.Message(string.Format("LorreVan::IfcModelProvider.GetModel() done. Time={0} (s)", sw1.Elapsed.TotalSeconds.ToString()));
                // FromFileIfcModelProvider.GetModel returns null both when the file does not open
                // and when scaling throws after a successful open. OpenIfcSucceded tells the two
                // cases apart. Only in the second case is GetModel called again, this time without
                // scaling.
                if (ifcModel == null && IfcModelProvider is FromFileIfcModelProvider)
                {
                    FromFileIfcModelProvider ifcFileModelProvider = IfcModelProvider as FromFileIfcModelProvider;
                    if (ifcFileModelProvider.OpenIfcSucceded)
                    {
                        Log.ErrorMessage("LorreVan::ModelScale FAILED");
                    }
                    else
                    {
                        Log.ErrorMessage("LorreVan::OpenIfcFile FAILED");
                    }
                    if (ifcFileModelProvider.OpenIfcSucceded)
                    {
                        // The flag is not restored, so later GetModel calls on the same provider
                        // also skip scaling.
                        ifcFileModelProvider.ApplyModelScaling = false;
                        sw1.Restart();
                        Log.Message("LorreVan::IfcModelProvider.GetModel() without scale start", Log.MessageType.Error);
                        ifcModel =  ifcFileModelProvider.GetModel();
                        sw1.Stop();
                        Log.Message(string.Format("LorreVan::IfcModelProvider.GetModel() done. Time={0} (s)", sw1.Elapsed.TotalSeconds.ToString()));
                    }
                }
                // ViewCore returns at once for a null model, so a failed retry simply leaves the
                // result null.
                ViewCore(ifcModel);
            }
            finally
            {
                // Runs even when ViewCore throws, so a model this call obtained is not left open
                // when DisposeOfModel is true.
                if (DisposeOfModel && ifcModel != null)
                {
                    ifcModel.Dispose();
                }
            }

            sw.Stop();
            Log.Message(string.Format("LorreVan::IfcViewer::View() done. Time={0} (s)", sw.Elapsed.TotalSeconds.ToString()));
            return _viewedRootItem;
        }

        /// <summary>
        /// The adapter import runs first and builds the item tree. The deferred entries are then
        /// converted in parallel, and FinishImportArchNodes runs only after every worker has
        /// joined. The finally block empties the shared lists on both success and failure.
        /// </summary>
        private void ViewCore(Model model)
        {
            if (model == null)
            {
                return;
            }
            var geometryAccessor = model.GeometryAccessor;
            if (geometryAccessor == null)
            {
                return;
            }

            try
            {
                var sw = new Stopwatch(); sw.Start();
                // The converter is built before the lists are cleared. The adapter and the workers
                // share this one instance.
                IConverter<BaseObject, IfcItem> converter = CreateConverterFor(model, geometryAccessor);
                DeferredGuids.Clear();
                DeferredItems.Clear();
                DeferredSBimObjects.Clear();
                DeferredArchNodes.Clear();
                DeferredArchPosIds.Clear();

                SolutionNode solutionNode = null;
                IfcImportAdapter ifcAdapter = null;
                // StartImportArchNodes runs before Import, and FinishImportArchNodes runs after
                // all threads finish, so the node import brackets the whole conversion.
                if (ImportArchNodes)
                {
                    var storage = new MemoryNodeStorage();
                    solutionNode = new SolutionNode(storage);
                    ifcAdapter = new IfcImportAdapter();
                    ifcAdapter.StartImportArchNodes(model);
                }
                var adapter = new IfcModelAdapter(converter, solutionNode, ifcAdapter);
                _viewedRootItem = adapter.Import(model, ItemsContainer);

                Log.Message(string.Format("LorreVan::Prepare Deferred nodes done. Time={0} (s)", sw.Elapsed.TotalSeconds.ToString()));

                // xBIM work
                int iProcessorCount = Environment.ProcessorCount;
                // Workers are capped at the number of deferred entries. With 8 processors and 3
                // entries, 3 threads start; with no entries none start, and the join loop has
                // nothing to wait for.
                int nIfcEntities = DeferredItems.Count;
                if (nIfcEntities < iProcessorCount)
                {
                    iProcessorCount = nIfcEntities;
                }

                sw.Restart();
                // The callback must be assigned before InitContext so the accessor can use it
                // while the context is being built.
                geometryAccessor.Callback = Callback;
                
                geometryAccessor.InitContext();
                sw.Stop();
                
                Log.Message(string.Format("LorreVan::Create Xbim3DModelContext (WriteShapes) done. Time={0} (s)", sw.Elapsed.TotalSeconds.ToString()));

                // Set after InitContext because Context is read only from that point on here; it
                // gets the same count as the worker threads.
                geometryAccessor.Context.MaxThreads = iProcessorCount;

                var hsPercents = new System.Collections.Generic.HashSet<int>();
                int iCounter = 0; // счетчик конвертированных IfcEntity 
                // The lock object exists only while the callback is active, and the worker locks
                // it only under the same check.
                object LockCounter = null;
                if (Callback.IsActive)
                {
                    LockCounter = new object();
                }
                // Starts at -1 so that the first Interlocked.Increment yields index 0.
                int iIfcEntity = -1;
                ThreadStart threadDelegate = new ThreadStart(() => {
                    int index = 0;
                    // Interlocked.Increment gives each thread a distinct index, and a thread stops
                    // once the index reaches nIfcEntities. Every entry is therefore converted
                    // exactly once, whichever thread claims it.
                    while ((index = Interlocked.Increment(ref iIfcEntity)) < nIfcEntities)
                    {
                        // Fills DeferredItems[index] from the BaseObject at the same index.
                        converter.DeferredConvert(DeferredSBimObjects[index], DeferredItems[index]);
                        if(ImportArchNodes)
                        {
                            IfcItem ifcItem = DeferredItems[index];
                            // DeferredArchNodes is read with the same index, and a null node gives
                            // a null Architecture.
                            ifcItem.Architecture = ConvertArchNodeToData(DeferredArchNodes[index]);
                            {
                                object val = null;
                                if (ifcItem.Architecture != null && ifcItem.Architecture.PositionProperties.TryGetValue("ParentPosId", out val))
                                {
                                    bool bFound = false;
                                    if (val != null && val is McObjectId)
                                    {
                                        int itFound = -1;
                                        // The McObjectId is turned into a Guid and looked up in
                                        // DeferredArchPosIds to find the parent's index. The
                                        // property is then replaced with the Guid of the parent's
                                        // BaseObject from this import.
                                        if(DeferredArchPosIds.TryGetValue(((McObjectId)val).ToGuid(), out itFound))
                                        {
                                            // itFound is an index is DeferredItems
                                            ifcItem.Architecture.PositionProperties["ParentPosId"] = DeferredSBimObjects[itFound].Guid;
                                            bFound = true;
                                        }
                                    }
                                    // If ParentPosId is null, is not an McObjectId, or is unknown
                                    // to DeferredArchPosIds, it is removed. The property therefore
                                    // ends up either holding a mapped Guid or absent.
                                    if (!bFound)
                                    {
                                        ifcItem.Architecture.PositionProperties.Remove("ParentPosId");
                                    }
                                }    
                            }
                        }
                        if (Callback.IsActive)
                        {
                            lock (LockCounter)
                            {
                                // iCounter counts finished entries in completion order, not index
                                // order. With 3 entries the values are 33, 67 and 100. With 400
                                // entries, 0.25 and 0.5 both round to 0, so HashSet.Add rejects
                                // the repeat and only one message per percent is sent.
                                int iProgress = Convert.ToInt32((Convert.ToDouble(100) * ++iCounter / nIfcEntities));
                                // Отправить информацию о прогрессе, если это новый конечный процент
                                if (hsPercents.Add(iProgress))
                                {
                                    Callback.OnCallback("[import][progress]" + iProgress.ToString());
                                }
                            }
                        }
                    }
                });

                sw.Restart();
                // One thread per worker slot; all run the same delegate and compete for indices.
                Thread[] t = new Thread[iProcessorCount];
                for (int i = 0; i < iProcessorCount; i++)
                {
                    t[i] = new Thread(threadDelegate);
                    t[i].Start();
                }

                foreach (Thread thread in t)
                    thread.Join();

                // Only called once every worker has joined, so all ArchData is in place
                // beforehand.
                if (ImportArchNodes)
                {
                    ifcAdapter.FinishImportArchNodes();
                }
                sw.Stop();
                Log.Message(string.Format("LorreVan::XBim::ParallelDeferredConvert done. IfcEntities={0}. Threads={1}. Time={2}c", nIfcEntities, iProcessorCount, sw.Elapsed.TotalSeconds.ToString()));
            }
            finally
            {
                // Clearing here also drops entries left by an exception, so the next import starts
                // empty.
                DeferredGuids.Clear();
                DeferredItems.Clear();
                DeferredSBimObjects.Clear();
                DeferredArchNodes.Clear();
                DeferredArchPosIds.Clear();
            }
        }

        /// <summary>
        /// Builds the converter used for both the import and the deferred pass. Item colours come
        /// first from the shape's own style, then from the object's first material, and otherwise
        /// default to Gray with transparency 0.0.
        /// </summary>
        private static IConverter<BaseObject, IfcItem> CreateConverterFor(Model model, ModelGeometryAccessor geometryAccessor)
        {
            var propertyProvider = new IfcPropertyProvider
            {
                IncludeAttributes = true,
                IncludeProperties = true
            };
            // These attributes are left out of the item properties; all other attributes and
            // property sets are included.
            propertyProvider.IgnoredAttributes.Add("RepresentationContexts");
            propertyProvider.IgnoredAttributes.Add("Representation");
            propertyProvider.IgnoredAttributes.Add("ObjectPlacement");
            propertyProvider.IgnoredAttributes.Add("OwnerHistory");
            propertyProvider.IgnoredAttributes.Add("UnitsInContext");

            var project = model.Project;
            if(project != null)
            {
                var metaData = ExpressMetaData.GetMetadata(project.Native.GetType().Module);
            }

            // The material provider gets a null fallback, so the chain ends with its own Gray and
            // 0.0 defaults.
            return new IfcToBimIfcItemConverter(geometryAccessor)
            {
                IfcPropertyProvider = propertyProvider,
                IfcEntityStyleProvider = new IfcEntityBodyStyleProvider(
                    model, 
                    new IfcEntityFirstMaterialStyleProvider(null)
                )
            };
        }

        /// <summary>
        /// Copies the node's storage into a new ArchData and returns null for a null node. Position
        /// and style data are added only for ProductNodeBase nodes, and materials only for
        /// MaterialProductNode nodes.
        /// </summary>
        private static ArchData ConvertArchNodeToData(ArchNodeBase node)
        {
            if(node == null) { return null; }
            var data = new ArchData();
            {
                foreach (string prjPropName in node.NodeStorage.GetPrjPropertyNames())
                {
                    // The style_id and pos_id project properties are skipped.
                    if (prjPropName == "style_id" || prjPropName == "pos_id")
                        continue;
                    var prjProp = node.NodeStorage.GetPrjProperty(prjPropName);
                    data.ProjectProperties.Add(prjPropName, prjProp);
                }
            }
            {
                foreach (string objPropName in node.NodeStorage.GetObjPropertyNames())
                {
                    var objProp = node.NodeStorage.GetObjProperty(objPropName);
                    data.ObjectProperties.Add(objPropName, objProp);
                }
            }
            // Position object properties are copied without filtering, so ParentPosId arrives here
            // still holding its original value for the worker to remap.
            ProductNodeBase pnb = node as ProductNodeBase;
            if (pnb != null)
            {
                PositionNode pos = pnb.Position;
                if (pos != null)
                {
                    foreach (string propName in pos.NodeStorage.GetObjPropertyNames())
                    {
                        var prop = pos.NodeStorage.GetObjProperty(propName);
                        data.PositionProperties.Add(propName, prop);
                    }
                }
                StyleNode style = pnb.Style;
                if (style != null)
                {
                    foreach (string prjPropName in style.NodeStorage.GetPrjPropertyNames())
                    {
                        // The template_id, Template and IfcGlobalId properties of the style are
                        // skipped.
                        if (prjPropName == "template_id" || prjPropName == "Template" || prjPropName == "IfcGlobalId")
                            continue;
                        var prop = style.NodeStorage.GetPrjProperty(prjPropName);
                        data.StyleProperties.Add(prjPropName, prop);
                    }
                }
            }
            MaterialProductNode mpn = node as MaterialProductNode;
            if (mpn != null)
            {
                MaterialLayerCollectionBase materials = mpn.Materials;
                if(materials != null && materials.Count > 0)
                {
                    foreach(Architecture.MaterialLayer m in materials)
                    {
                        // A layer without a material gets an empty name but keeps its width and
                        // colour.
                        var am = new Pelvira.Bim.ArchMaterial(
                            m.Material != null ? m.Material.Name : "",
                            m.Width,
                            m.Color
                            );
                        data.Materials.Add(am);
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Writes one entity's ArchData to the log, section by section, with a count before each
        /// section. It returns without output when data, node or sbim is null.
        /// </summary>
        private static void LogArchData(int index, ArchData data, ArchNodeBase node, BaseObject sbim, IfcItem ifcItem)
        {
            if(data == null || node == null || sbim == null)
            {
                return;
            }
            // Find returns null when no property has the name, and the log then shows
            // "unknownType" or "unknownId".
            var ifcType = ifcItem.Properties.Find(p => { return p.Name == "IfcType"; });
            var ifcId = ifcItem.Properties.Find(p => { return p.Name == "IfcId"; });

            Log.Message("");
            Log.Message(string.Format("index   = {0}", index));
            Log.Message(string.Format("IfcGuid = {0}", sbim.Guid));
            Log.Message(string.Format("IfcType = {0}", ifcType != null ? ifcType.Value.ToString() : "unknownType"));
            Log.Message(string.Format("IfcId   = {0}", ifcId != null ? ifcId.Value.ToString() : "unknownId"));

            Log.Message(string.Format("Pelvira.Type = {0}", node.GetType().ToString()));
            Log.Message(string.Format("PrjProp count = {0}", data.ProjectProperties.Count));
            foreach(var p in data.ProjectProperties)
            {
                Log.Message(string.Format("Prj Property Name=[{0}], Value=[{1}]", p.Key, ArchPropertyToString(p.Value)));
            }
            Log.Message(string.Format("ObjProp count = {0}", data.ObjectProperties.Count));
            foreach(var p in data.ObjectProperties)
            {
                Log.Message(string.Format("Obj Property Name=[{0}], Value=[{1}]", p.Key, ArchPropertyToString(p.Value)));
            }
            Log.Message(string.Format("PosProp count = {0}", data.PositionProperties.Count));
            foreach (var p in data.PositionProperties)
            {
                Log.Message(string.Format("Pos Property Name=[{0}], Value=[{1}]", p.Key, ArchPropertyToString(p.Value)));
            }
            Log.Message(string.Format("StyleProp count = {0}", data.StyleProperties.Count));
            foreach (var p in data.StyleProperties)
            {
                Log.Message(string.Format("Style Property Name=[{0}], Value=[{1}]", p.Key, ArchPropertyToString(p.Value)));
            }
            Log.Message(string.Format("Material count = {0}", data.Materials.Count));
            foreach (var m in data.Materials)
            {
                Log.Message(string.Format("Material Name=[{0}], Width=[{1}], Color=[{2}]", m.Name, m.Width, m.Color));
            }
        }
        /// <summary>
        /// Formats a property value for the log. A collection of doubles becomes "{1;2.5}" and an
        /// empty one becomes "{}". Numbers use the current culture's format.
        /// </summary>
        private static string ArchPropertyToString(object oValue)
        {
            if(oValue == null)
            {
                return string.Empty;
            }
            if(oValue is ICollection<double>)
            {
                string sResult = "{";
                var ccd = oValue as ICollection<double>;
                foreach(double v in ccd)
                {
                    sResult += string.Format("{0};", v);
                }
                // Only the trailing separator is removed; an empty collection has none, so "{" is
                // left as it is.
                if(sResult.EndsWith(";"))
                {
                    sResult = sResult.Remove(sResult.Length - 1);
                }    
                sResult += "}";
                return sResult;
            }
            return oValue.ToString();
        }
    }

    /// <summary>
    /// Supplies a model opened from a file. OpenIfcSucceded reports whether the last open reached
    /// the scaling step.
    /// </summary>
    class FromFileIfcModelProvider : IIfcModelProvider
    {
        private readonly IFilenameProvider _filenameProvider;

        /// <summary>
        /// When true, each opened model is converted to millimetre length units. View sets it to
        /// false for its retry.
        /// </summary>
        public bool ApplyModelScaling { get; set; }

        public bool OpenIfcSucceded { get; set; }

        public FromFileIfcModelProvider(IFilenameProvider filenameProvider)
        {
            _filenameProvider = filenameProvider;
            ApplyModelScaling = true;
            OpenIfcSucceded = false;
        }

        /// <summary>
        /// Returns null when no file name is provided, the file does not open, or anything throws.
        /// OpenIfcSucceded is set only once a name was obtained; otherwise it keeps its previous
        /// value.
        /// </summary>
        public Model GetModel()
        {
            Model ifcModel = null;
            try
            {
                string ifcModelFilename;
                if (TryGetIfcModelFilename(out ifcModelFilename))
                {
                    // The file is read into a fresh empty model from EmptyIfcModelProvider, which
                    // uses its default schema version.
                    var emptyModelProvider = new EmptyIfcModelProvider();
                    ifcModel = emptyModelProvider.GetModel();
                    ifcModel.ProgressChanged += model_ProgressChanged;
                    // UTF8Encoding() writes no byte order mark and substitutes invalid bytes
                    // instead of throwing.
                    ifcModel.DefaultEncodingOverride = GetDefaultIfcEncoding();
                    OpenIfcSucceded = false;
                    // The flag is reset just before the open, so a scaler exception after this
                    // leaves it true. That is how View detects a scaling failure.
                    if (ifcModel.OpenIfcFile(ifcModelFilename))
                    {
                        OpenIfcSucceded = true;
                        if (ApplyModelScaling)
                        {
                            var modelScaler = new LorreVan.Tools.ModelScaler();
                            modelScaler.ScaleToMmLengthUnit(ifcModel);
                        }
                    }
                    else
                    {
                        ifcModel.Dispose();
                        ifcModel = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the partly built model is disposed; callers see only
                // the null result.
                Pelvira.Bim.Log.ErrorMessage(ex.Message);
                if (ifcModel != null)
                {
                    ifcModel.Dispose();
                    ifcModel = null;
                }
            }
            finally
            {
                // Progress is forwarded only while this call runs, so a returned model no longer
                // raises this provider's ProgressChanged.
                if (ifcModel != null)
                {
                    ifcModel.ProgressChanged -= model_ProgressChanged;
                }
            }

            return ifcModel;
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot cause a null dereference.
        /// </summary>
        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            var handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Returns false when there is no provider or it returns null, which
        /// IfcFileNameDialogProvider does when the dialog is cancelled.
        /// </summary>
        private bool TryGetIfcModelFilename(out string filename)
        {
            filename = null;
            if (_filenameProvider != null)
            {
                filename = _filenameProvider.Provide();
            }
            return filename != null;
        }

        private void model_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            OnProgressChanged(e);
        }

        private static Encoding GetDefaultIfcEncoding()
        {
            return new UTF8Encoding();
        }
    }
}
