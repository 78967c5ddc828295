/*
 * Import command that becomes enabled when the app activates a document and disabled when the
 * current document closes. CanBeExecuted raises CanExecuteChanged only when the value actually
 * changes, and Execute just delegates to the app's ExecuteCommandIfcView3D.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.ViewModels.Commands;


namespace Pelvira.Ifc.IfcViewer.ViewModels
{
	internal class IfcView3DCommand : ImageCachingCommandBase
	{
		private readonly IIfcViewerApp _app;
		/// <summary>
		/// Starts false, so the command is disabled until the first DocumentActivated event.
		/// </summary>
		private bool _canExecute;


		public IfcView3DCommand(IIfcViewerApp app)
			: base(BaseResources.Import, AplicationServices.McContext.Images.IfcViewer3D)
		{
			_app = app;
			_app.DocumentActivated += this._app_DocumentActivated;
			_app.CurrentDocumentClosed += this._app_DocumentClosed;
		}


		private bool CanBeExecuted
		{
			get { return this._canExecute; }
			set
			{
				if (this._canExecute != value)
				{
					this._canExecute = value;
                    this.RaiseCanExecuteChanged();
				}
			}
		}


		public override void Execute(object parameter)
		{
		    this._app.ExecuteCommandIfcView3D();
		}

        public override bool CanExecute(object parameter)
        {
            return CanBeExecuted;
        }


		private void _app_DocumentClosed(object sender, ContainerEventArgs e)
		{
			this.CanBeExecuted = false;
		}

		private void _app_DocumentActivated(object sender, ContainerEventArgs e)
		{
			this.CanBeExecuted = true;
		}
	}
}
