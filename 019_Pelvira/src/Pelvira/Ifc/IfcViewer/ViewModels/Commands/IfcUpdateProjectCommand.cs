/*
 * Project-node command that re-imports a project's IFC source file and is enabled only while the
 * file on disk has a last-write time different from the recorded one. The constructor takes the
 * project's file name and modification time, then watches that file with a FileSystemWatcher. Each
 * watcher event posts RaiseCanExecuteChanged to the UI dispatcher. Execute passes the file name
 * through a static property, runs the prefixed IfcUpdate command, then re-reads the project's time
 * so the command disables itself again.
 */
using System;
using System.IO;

using Pelvira.AplicationServices;
using Pelvira.Architecture;
using Pelvira.Architecture.ViewModels.Commands;


namespace Pelvira.Ifc.IfcViewer.ViewModels.Commands
{
	// project node command "update ifc"
	internal class IfcUpdateProjectCommand : ImageCachingCommandBase
	{
		protected readonly IProjectNode _Project;
		private readonly string _ifcFileName;
		private DateTime _ifcFileLastModificationUtcTime;
        private readonly IPlatformCommandExecutorBase _commandExecutor;

		public IfcUpdateProjectCommand(IProjectNode project, IPlatformCommandExecutorBase commandExecutor) :
			base(BaseResources.IfcUpdateCommand_DisplayName, McContext.Images.IfcUpdate)
		{
			_Project = project;
            _commandExecutor = commandExecutor;

            _ifcFileName = _Project.IfcFileName;
            _ifcFileLastModificationUtcTime = _Project.IfcFileLastModificationUtcTime;
            // Without a file name no watcher is created, and CanExecute returns false because
            // File.Exists returns false for null.
            if (_ifcFileName == null) return;

			FileSystemWatcher watcher = new FileSystemWatcher();
			try
			{
				// GetFullPath is required to get absolute path with file extansion
				string absoluteAppPath = Path.GetFullPath(this._ifcFileName);
				string path = Path.GetDirectoryName(absoluteAppPath);
				string filter = Path.GetFileName(absoluteAppPath);

				// If the directory is missing, the watcher is never enabled, and path errors fall
				// into the empty catch, so the command simply gets no change notifications.
				if (Directory.Exists(path))
				{
					watcher.Path = path;
					watcher.Filter = filter;
					watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
					watcher.Changed += this._fileWatcher_Changed;
					watcher.Deleted += this._fileWatcher_Changed;
					watcher.Renamed += this._fileWatcher_Changed;
					watcher.Created += this._fileWatcher_Changed;
					watcher.EnableRaisingEvents = true;
				}
            }
            catch (Exception) { }
		}

		private void _fileWatcher_Changed(object sender, FileSystemEventArgs e)
		{
		    // FileSystemWatcher raises events on thread-pool threads, so the CanExecute refresh is
		    // posted to the UI dispatcher.
		    IfcViewerInitializer.UiDispatcher.BeginInvoke(new Action(this.RaiseCanExecuteChanged), null);
		}

		public override void Execute(object parameter)
		{
		    // The file name reaches the update command through this static property, set before
		    // the named command is executed.
		    NanoIfcUpdate_Command.IfcSourceFileName = _ifcFileName;

            _commandExecutor.ExecuteCommand("IfcUpdate", bAddPrefix: true);

			DateTime newIfcFileLastModificationUtcTime;
			this.TryGetProjectDataForExecute(out newIfcFileLastModificationUtcTime);
			this._ifcFileLastModificationUtcTime = newIfcFileLastModificationUtcTime;

			this.RaiseCanExecuteChanged();
		}

		public override bool CanExecute(object parameter)
		{
			bool result = false;

			if (File.Exists(_ifcFileName))
			{
				var ifcFileLastModificationTime = File.GetLastWriteTimeUtc(_ifcFileName);
				// Example: recorded 10:00 UTC and file rewritten at 10:05 gives true; equal times
				// give false, disabling the command.
				result = _ifcFileLastModificationUtcTime != ifcFileLastModificationTime;
			}

			return result;
		}

        /// <summary> return false, when there is no proper project parameter </summary>
		protected virtual bool TryGetProjectDataForExecute(out DateTime ifcFileLastModificationTime)
		{
			ifcFileLastModificationTime = DateTime.MinValue;
		    if (this._Project != null)
		    {
		        ifcFileLastModificationTime = this._Project.IfcFileLastModificationUtcTime;
		        return true;
		    }

		    return false;
        }
    }
}
