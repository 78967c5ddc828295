using System;
using System.IO;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Builds an IFC model for a project from an existing file, or from a copy of the model
    /// persisted in the project, or from an empty model, then fills it through the adapter and
    /// saves it.
    /// </summary>
    class IfcExporter
    {
        private readonly IfcExportAdapter _exportAdapter;

        public IfcExporter( IfcExportAdapter exportAdapter )
        {
            _exportAdapter = exportAdapter;
            // Completion errors raised by the adapter reach whatever notifier ErrorMessageListener
            // holds at that moment.
            _exportAdapter.ModelConstructionCompleted += OnModelExportCompleted;
            // Uses the notifier from MuteNotifier.Get until a caller assigns another one.
            this.ErrorMessageListener = MuteNotifier.Get( );
        }


        public INotifier ErrorMessageListener { get; set; }


        /// <summary>
        /// Returns null when the adapter or project is null, or when opening the chosen file
        /// throws; otherwise returns the populated model.
        /// </summary>
        public LorreVan.Model ExportFrom( ProjectNode project, string ifcFileName )
        {
            if( _exportAdapter == null )
                return null;

            if( project == null )
                return null;

            // The empty model is kept when no file can be opened, so the adapter then populates it
            // from scratch.
            LorreVan.Model model = new Pelvira.Ifc.IfcViewer.Tools.EmptyIfcModelProvider( ).GetModel( );
            string filename = null;

            //если ifc-файл не существует, можно попробовать создать БД ifc-модели
            //на основе модели, хранящейся в проекте
            if( false == File.Exists( ifcFileName ) )
            {
                IfcProjectStoreNode store = project.IfcProjectStore;
                if( store != null && store.FilePersisterKey != Guid.Empty )
                {
                    LorreVan.Model persistedModel = store.LoadPersistedModel( ARRoot.App.FilePersister );
                    if( persistedModel != null )
                    {
                        string tempbimfilename = this.GetTempXbimFileName( );
                        // The persisted model is disconnected before its XbimFileName is copied,
                        // and the copy is what gets opened.
                        persistedModel.DisconnectFromDbFile( );
                        try
                        {
                            File.Copy( persistedModel.XbimFileName, tempbimfilename );
                            filename = tempbimfilename;
                        }
                        catch( Exception ex )
                        {
                            // If the copy fails, filename stays null and the empty model is used.
                            McContext.DebugOutputMessage( ex );
                        }
                    }
                }
            }
            else
            {
                filename = ifcFileName;
            }

            if( filename != null )
            {
                try
                {
                    model.OpenIfcFile( filename );
                }
                catch( Exception ex )
                {
                    // If opening fails, the model is disposed and null is returned without
                    // populating.
                    McContext.DebugOutputMessage( ex );
                    model.Dispose( );
                    model = null;
                }
            }

            if( model != null )
            {
                // This is set on opened and empty models alike.
                model.DeleteDbFileOnDispose = true;
                try
                {
                    // The flag stays raised during population and saving, and the finally block
                    // clears it even if they throw.
                    ProjectArchNodeBase.LockIfcState = true;
                    model.GeometryAccessor.RecreateContextOnNextRequest( );
                    _exportAdapter.PopulateModel( model, project );

                    // IfcFileName is updated only when a target name was given and Save reports
                    // success.
                    if( ifcFileName != null && model.Save( ifcFileName ) )
                    {
                        project.IfcFileName = ifcFileName;
                    }
                }
                finally
                {
                    ProjectArchNodeBase.LockIfcState = false;
                }
            }

            return model;
        }


        private void OnModelExportCompleted( object sender, IfcOperationCompletedEventArgs e )
        {
            this.ErrorMessageListener.Notify( e.ErrorMessage );
        }


        /// <summary>
        /// Returns the temporary name from LorreVan.Model after removing any file already there, or
        /// null if that file cannot be deleted.
        /// </summary>
        private string GetTempXbimFileName( )
        {
            string filename = LorreVan.Model.GetTempXbimFileName( );
            if( File.Exists( filename ) )
            {
                try
                {
                    File.Delete( filename );
                }
                catch( Exception )
                {
                    return null;
                }
            }
            return filename;
        }
    }
}
