/*
 * Imports a model's project tree into IfcItem objects. Starting at the project, it converts each
 * object depth-first, links parent and child ids, and optionally mirrors each object as an
 * architecture node under its parent's node. Each call gets a share of the progress range; leaves
 * add their share to a running total that raises ProgressChanged in steps. The final 100 is always
 * sent at the end.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;
using Pelvira.Bim;
using Pelvira.Ifc.IfcViewer.Tools;
using IfcProperty = Pelvira.Bim.IfcProperty;
using LorreVan;

namespace Pelvira.Ifc.IfcViewer
{
	internal class IfcModelAdapter
	{
		private readonly IConverter<BaseObject, IfcItem> _converter;
		/// <summary>
		/// Fraction of the whole import completed, from 0 to 1.
		/// </summary>
		private float _totalProgress;
		private float _lastNotifiedProgress;
		private SolutionNode _solutionNode;
		private IfcImportAdapter _ifcArchImportAdapter;

		public IfcModelAdapter(IConverter<BaseObject, IfcItem> converter, SolutionNode solutionNode, IfcImportAdapter ifcArchImportAdapter)
		{
			_converter = converter;
			_solutionNode = solutionNode;
			_ifcArchImportAdapter = ifcArchImportAdapter;
		}

		/// <summary>
		/// The parent's progress share is split evenly among its children. With a share of 1 and 4
		/// children, each child gets 0.25, and a child with 2 children passes 0.125 to each of
		/// them. Only childless items report progress.
		/// </summary>
		private IfcItem Convert(BaseObject ifcObject, IIfcItemsContainter container, float progressStep, ArchNodeBase ownerNode)
		{
			var item = _converter.Convert(ifcObject);
			if (item != null)
			{
				var children = ifcObject.Children<BaseObject>(false, true).ToArray();
				if (children.Any())
				{
					var step = progressStep / children.Length;
					foreach (var child in children)
					{
						ArchNodeBase childArchOwnerNode = null;
						if(_ifcArchImportAdapter != null)
							childArchOwnerNode = _ifcArchImportAdapter.ImportArchNode(ownerNode, child);

						var childItem = Convert(child, container, step, childArchOwnerNode);
						if (childItem != null)
						{
							childItem.ParentId = item.Id;
							item.ChildrenIds.Add(childItem.Id);
						}
					}
				}
				else
				{
					AddToTotalProgress(progressStep);
				}

                // Items are added after their children, so the container receives the tree in
                // post-order.
                if(container != null)
				    container.Add(item);
				
			}

			return item;
		}

		public IfcItem Import(Model model, IIfcItemsContainter container)
		{
			// The counters are reset so that repeated imports on one adapter start from zero.
			_totalProgress = 0f;
			_lastNotifiedProgress = 0f;

			IfcItem item = null;
			if (model != null)
			{
				var project = model.Project;
				if (project != null)
				{
					ArchNodeBase ownerNode = null;
					if(_ifcArchImportAdapter != null)
						ownerNode = _ifcArchImportAdapter.ImportArchNode(_solutionNode, project);

					// The whole project gets the full progress range of 1.
					item = Convert(project, container, 1f, ownerNode);
					item.Properties.Add(new IfcProperty("FileName", model.FileName));
					// Any failure to read the file's timestamp is swallowed, and the property is
					// simply left out.
					try
					{
						if (File.Exists(model.FileName))
						{
							DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(model.FileName);
							item.Properties.Add(new IfcProperty("IfcFileLastModificationUtcTime", lastWriteTimeUtc));
						}
					}
					catch (Exception ) { }
				}
			}

			// 100 is sent even for a null model or project, in which case null is returned.
			OnProgressChanged(new ProgressChangedEventArgs(100, null));
			return item;
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
		{
			ProgressChanged?.Invoke(this, e);
		}

		private void AddToTotalProgress(float progressIncrement)
		{
			var notificationProgressStep = 0.1;
			_totalProgress += progressIncrement;
			// Notifies only when progress has grown by more than 0.1 since the last event. From
			// 0.05, adding 0.04 stays silent, and adding a further 0.02 reaches 0.11 and reports
			// 11.
			if (_totalProgress - _lastNotifiedProgress > notificationProgressStep)
			{
				_lastNotifiedProgress = _totalProgress;
				OnProgressChanged(new ProgressChangedEventArgs((int)(_totalProgress * 100f), null));
			}
		}
	}
}
