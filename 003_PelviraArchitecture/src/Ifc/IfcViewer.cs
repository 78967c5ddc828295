/*
 * Loads an IFC model from a provider, builds its geometry on a background worker behind a dialog,
 * and converts the model's objects into entities placed in a container, reporting progress along
 * the way. View checks its three required collaborators, loads the model and passes it to
 * ViewCore. Afterwards it disposes of the model unless DisposeOfModel is cleared. ViewCore gets
 * the geometry accessor from the nested dialog class, builds a converter with property, style and
 * layer providers, and imports through an IfcModelAdapter. Each stage's progress is scaled into
 * one third of a single bar: parsing 0–33, geometry 33–66, conversion 66–99.
 */
using System;
using System.ComponentModel;
using Pelvira;
using LorreVan;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc.ViewModels;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Ifc;
using Pelvira.Ifc.IfcViewer;
using Pelvira.Ifc.IfcViewer.Tools;
using DalmeDex.IfcWpf.ISD.Tools;


namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Configured through its properties and then run with View; ViewCore writes the result of the
    /// latest run into _viewedMcIfcProject, and View returns it.
    /// </summary>
    class IfcViewer
    {
        /// <summary>
        /// Used to start the 3D view command through McContext and as the prefix of every progress
        /// caption, giving "IfcView3D: " followed by the stage's resource text.
        /// </summary>
        internal const string IfcView3DCommandName = "IfcView3D";
        internal const string DeleteIfcEntityCommandName = "DeleteIfcEntity";
        private IMcIfcEntity _viewedMcIfcProject;
        private IIfcModelProvider _ifcModelProvider;

        public IfcViewer()
        {
            // The model is disposed after viewing by default; IfcImport turns this off because it
            // keeps the model for its project store.
            DisposeOfModel = true;
        }

        public IProgressListener ProgressListener { get; set; }
        public INotifier MessageListener { get; set; }
        public IFactory<IMcIfcEntity> McIfcEntityFactory { get; set; }
        public IContainer McObjectContainer { get; set; }
        // Specifies object which provides model of IFC project containing IFC-entities which should be viewed.
        public IIfcModelProvider IfcModelProvider
        {
            get { return _ifcModelProvider; }
            set
            {
                if (_ifcModelProvider != value)
                {
                    _ifcModelProvider = value;
                }
            }
        }
        // Ifc model should be disposed explicitly. This flag says whether IfcModel should be disposed after IfcEntities viewing operation.
        public bool DisposeOfModel { get; set; }

        // Views IFC project model to the specified container in 3d-view mode.
        public IMcIfcEntity View()
        {
            // Reset first so that a run which throws or finds nothing returns null rather than the
            // result of an earlier call.
            _viewedMcIfcProject = null;
            if (McIfcEntityFactory == null)
                throw new InvalidOperationException("McIfcEntityFactory should be provided.");
            if (IfcModelProvider == null)
                throw new InvalidOperationException("IfcModelProvider should be provided.");
            if (McObjectContainer == null)
                throw new InvalidOperationException("McObjectContainer should be provided.");

            Model ifcModel = null;
            try
            {
                // Subscribed before GetModel so parse progress reaches ReportProgress; the finally
                // block unsubscribes so a reused provider does not keep reporting into this
                // viewer.
                IfcModelProvider.ProgressChanged += IfcModelLoadProgressHandler;
                ifcModel = IfcModelProvider.GetModel();
                ViewCore(ifcModel);
            }
            finally
            {
                IfcModelProvider.ProgressChanged -= IfcModelLoadProgressHandler;
                // The null check covers GetModel throwing or returning null; with DisposeOfModel
                // false the caller stays responsible for the model.
                if (DisposeOfModel && ifcModel != null)
                    ifcModel.Dispose();
            }

            return _viewedMcIfcProject;
        }

        private void ViewCore(Model model)
        {
            ModelGeometryAccessor geometryAccessor;
            // The dialog is disposed as soon as the accessor is obtained; only the accessor
            // outlives this block.
            using (GeometryAccessorBackgroundWorkerDialog dialog = new GeometryAccessorBackgroundWorkerDialog(model, OnWorkerReportProgress))
            {
                geometryAccessor = dialog.GetGeometryAccessor();

            }
            // A null accessor means the worker stored nothing, so conversion is skipped and the
            // message below is shown.
            if (geometryAccessor != null)
            {
                Pelvira.Architecture.IConverter<BaseObject, IMcIfcEntity> converter = CreateConverterFor(model, geometryAccessor, this.McIfcEntityFactory);
                IfcModelAdapter modelAdapter = new IfcModelAdapter(converter);
                try
                {
                    // Conversion progress goes to the last third of the bar; the finally block
                    // unsubscribes even if Import throws.
                    modelAdapter.ProgressChanged += IfcObjectsToMcConvertionProgressHandler;
                    _viewedMcIfcProject = modelAdapter.Import(model, McObjectContainer);
                }
                finally
                {
                    modelAdapter.ProgressChanged -= IfcObjectsToMcConvertionProgressHandler;
                }
            
            }
            // Reached both when geometry was missing and when Import returned null; without a
            // MessageListener the empty result passes silently.
            if (_viewedMcIfcProject == null && MessageListener != null)
                MessageListener.Notify(Pelvira.Architecture.Properties.Resources.IfcViewer_NoIfcProject_ErrorMessage);
        }
        /// <summary>
        /// Builds the geometry on the calling thread without the dialog, then creates the
        /// converter; the handler receives one 100% event whose sender is the accessor.
        /// </summary>
        public static Pelvira.Architecture.IConverter<BaseObject, IMcIfcEntity> CreateConverterFor(Model model, IFactory<IMcIfcEntity> mcIfcEntityFactory, EventHandler<ProgressChangedEventArgs> ifcGeometryGenerationProgressHandler)
        {
            ModelGeometryAccessor geometryAccessor = CreateModelGeometryAccessor(model, ifcGeometryGenerationProgressHandler);
            return CreateConverterFor(model, geometryAccessor, mcIfcEntityFactory);
        }
        /// <summary>
        /// The model's geometry, built now (all of it, so later reads come from its cache); the
        /// handler is told when it is done (the accessor reports its steps to the model's callback).
        /// </summary>
        private static ModelGeometryAccessor CreateModelGeometryAccessor(Model model, EventHandler<ProgressChangedEventArgs> ifcGeometryGenerationProgressHandler)
        {
            ModelGeometryAccessor geometryAccessor = model.GeometryAccessor;
            geometryAccessor.InitContext();
            // The null-conditional call lets callers pass no handler; only completion is reported
            // here, never intermediate percentages.
            ifcGeometryGenerationProgressHandler?.Invoke(geometryAccessor, new ProgressChangedEventArgs(100, null));
            return geometryAccessor;
        }
        /// <summary>
        /// Shared by View, which passes the dialog's accessor, and by the public overload, which
        /// builds the accessor itself.
        /// </summary>
        private static Pelvira.Architecture.IConverter<BaseObject, IMcIfcEntity> CreateConverterFor(Model model, ModelGeometryAccessor geometryAccessor, IFactory<IMcIfcEntity> mcIfcEntityFactory)
        {
            // Both IFC attributes and property sets become entity properties, except the attribute
            // names added to IgnoredAttributes below.
            IfcPropertyProvider propertyProvider = new IfcPropertyProvider()
            {
                IncludeAttributes = true,
                IncludeProperties = true,
            };
            propertyProvider.IgnoredAttributes.Add("RepresentationContexts");
            propertyProvider.IgnoredAttributes.Add("Representation");
            propertyProvider.IgnoredAttributes.Add("ObjectPlacement");
            propertyProvider.IgnoredAttributes.Add("OwnerHistory");
            propertyProvider.IgnoredAttributes.Add("UnitsInContext");

            // The style provider is built by nesting: a body-style provider wraps a first-material
            // provider, which wraps a settings provider fed with the model's metadata. Layers use
            // a separate IfcImportSettings instance.
            return new IfcToMcIfcEntityConverter(mcIfcEntityFactory, geometryAccessor)
            {
                IfcPropertyProvider = propertyProvider,
                IfcEntityStyleProvider = new IfcEntityBodyStyleProvider(model, new IfcEntityFirstMaterialStyleProvider(new IfcEntityStyleSettingsProvider(model.XBimModel.Metadata, new IfcImportSettings()))),
                IfcEntityLayerProvider = new IfcEntityLayerSettingsProvider(new IfcImportSettings()),
            };
        }

        void ReportProgress(int percentage, string state)
        {
            // Out-of-range values are dropped, not clamped: a raw conversion value of 400 would
            // map to 66 + 133 = 199 and be ignored.
            if (percentage < 0 || percentage > 100)
                return;

            if (ProgressListener != null)
            {
                ProgressListener.SetMessage(state);
                ProgressListener.SetProgress(percentage);
            }
        }
        /// <summary>
        /// Maps model loading into the first third by integer division, so 100 becomes 33 and 50
        /// becomes 16.
        /// </summary>
        void IfcModelLoadProgressHandler(object sender, ProgressChangedEventArgs e)
        {
            //"IfcView3d: Parse Ifc-file"
            int normalizedPersentage = e.ProgressPercentage/3;
            string state = String.Format("{0}: {1}", IfcView3DCommandName, Properties.Resources.IfcViewer_IfcFileParsing_CommandStateCaption);

            ReportProgress(normalizedPersentage, state);
        }
        /// <summary>
        /// Maps conversion into the last third: 0 becomes 66, 50 becomes 66 + 16 = 82, and 100
        /// becomes 99, so the bar never reaches exactly 100.
        /// </summary>
        void IfcObjectsToMcConvertionProgressHandler(object sender, ProgressChangedEventArgs e)
        {
            //"IfcView3d: Init IfcEntity McObjects"
            int normalizedPersentage = 66 + e.ProgressPercentage/3;
            string state = String.Format("{0}: {1}", IfcView3DCommandName, Properties.Resources.IfcViewer_McObjectsInitialization_CommandStateCaption);

            ReportProgress(normalizedPersentage, state);
        }
        /// <summary>
        /// Receives geometry progress that the worker has already scaled. UserState must be a
        /// string or null for the cast to succeed, which holds for what
        /// IfcGeometryGenerationProgressHandler sends.
        /// </summary>
        void OnWorkerReportProgress(object sender, ProgressChangedEventArgs e)
        {
            ReportProgress(e.ProgressPercentage, (String)e.UserState);
        }

        /// <summary>
        /// Runs the geometry build in a BackgroundWorker handed to the base dialog. The DoWork
        /// handler stores the accessor in a field, and GetGeometryAccessor returns that field after
        /// ShowDialog.
        /// </summary>
        private class GeometryAccessorBackgroundWorkerDialog : BackgroundWorkerDialog
        {
            private BackgroundWorker _worker;
            private ModelGeometryAccessor _geometryAccessor;
            public GeometryAccessorBackgroundWorkerDialog(Model model, ProgressChangedEventHandler ifcGeometryGenerationProgressHandler)
            {
                _worker = CreateWorker(ifcGeometryGenerationProgressHandler);
                SetWorker(_worker, model);
            }
            public ModelGeometryAccessor GetGeometryAccessor()
            {
                // Returns null when DoWork did not set the accessor.
                ShowDialog();
                return _geometryAccessor;
            }

            private BackgroundWorker CreateWorker(ProgressChangedEventHandler ifcGeometryGenerationProgressHandler)
            {
                BackgroundWorker worker = new BackgroundWorker()
                {
                    WorkerReportsProgress = true,
                    WorkerSupportsCancellation = true
                };

                worker.DoWork += ViewCore;
                // Progress is raised through this worker's own ReportProgress, so the outer
                // handler receives values already scaled into 33–66.
                worker.ProgressChanged += ifcGeometryGenerationProgressHandler;
                worker.RunWorkerCompleted += OnWorkerRunCompleted;

                return worker;
            }
            private void ViewCore(object s, DoWorkEventArgs args)
            {
                Model ifcModel = args.Argument as Model;
                // An argument that is not a Model leaves _geometryAccessor null, which ViewCore
                // treats as nothing to convert.
                if (ifcModel != null)
                    _geometryAccessor = CreateModelGeometryAccessor(ifcModel, IfcGeometryGenerationProgressHandler);
            }
            private void IfcGeometryGenerationProgressHandler(object sender, ProgressChangedEventArgs e)
            {
                // Scales into the middle third: the single 100% completion event becomes 33 + 33 =
                // 66.
                int normalizedPercentage = 33 + e.ProgressPercentage/3;
                string state = String.Format("{0}: {1}", IfcView3DCommandName, Properties.Resources.IfcViewer_IfcEntityGeometryGeneration_CommandStateCaption);

                _worker.ReportProgress(normalizedPercentage, state);
            }
            private void OnWorkerRunCompleted(object s, RunWorkerCompletedEventArgs args)
            {
                // BackgroundWorker captures exceptions from DoWork into args.Error; they are
                // rethrown here with the original kept as inner exception instead of leaving only
                // a null accessor.
                if (args.Error != null)
                    throw new ApplicationException("IfcView3d failed. Inner expection: " + args.Error, args.Error);
            }
        }
    }
}
