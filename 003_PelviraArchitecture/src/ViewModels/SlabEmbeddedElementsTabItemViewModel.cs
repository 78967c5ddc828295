/*
 * Backs the embedded-elements tab of the slab dialog: it exposes the slab's embedded elements,
 * tracks the selected one and offers add, remove and reselect commands. Add and reselect find the
 * dialog window from the command parameter, hide it while the user picks an object in the drawing,
 * then show it again. After that they update the slab's element collection, redraw the slab and
 * move the selection. Remove and reselect are enabled only while an element is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.DatabaseServices;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
	class SlabEmbeddedElementsTabItemViewModel : TabItemViewModel
	{
		readonly McSlabBase _slabBase;
		IEnumerable<ICommand> _commands;
		SlabEmbeddedElement _selectedEmbeddedElement;

		public override string Caption
		{
			get { return Resources.SlabEditDialog_EmbeddedElements_TabCaption; }
		}

		internal readonly CommandItem AddEmbeddedElementCommand;
		internal readonly CommandItem RemoveEmbeddedElementCommand;
		internal readonly CommandItem SelectEmbeddedElementCommand;

		public SlabEmbeddedElementsTabItemViewModel(McSlabBase slab)
		{
			_slabBase = slab;

			// Add has no CanExecute predicate. Remove and reselect are guarded by the selection
			// checks further down.
			AddEmbeddedElementCommand = new CommandItem(Resources.SlabEmbeddedElementControl_AddElement_CommandCaption, AddEmbeddedElement, 2);

			RemoveEmbeddedElementCommand = new CommandItem(Resources.SlabEmbeddedElementControl_RemoveElement_CommandCaption, RemoveEmbeddedElement, CanRemoveEmbeddedElement, 3);

			SelectEmbeddedElementCommand = new CommandItem(Resources.SlabEmbeddedElementControl_ReselectElement_CommandCaption, SelectEmbeddedElement, CanSelectEmbeddedElement, 144);

			_commands = new List<ICommand>
			{
                AddEmbeddedElementCommand, 
                RemoveEmbeddedElementCommand, 
                null, 
                SelectEmbeddedElementCommand
            };

		}

		public IEnumerable<ICommand> Commands
        {
            get { return _commands; }
        }

		public SlabEmbeddedElement SelectedEmbeddedElement
		{
			get
			{
				return _selectedEmbeddedElement;
			}
			
			set
			{
				if (!ReferenceEquals(_selectedEmbeddedElement, value))
				{
				    _selectedEmbeddedElement = value;
				    // Remove and reselect depend on the selection, so their enabled state is
				    // re-queried on every change.
				    _commands.RaiseCanExecuteChangedEvent();
					NotifyPropertyChanged(() => SelectedEmbeddedElement);
				}
			}
		}

		public SlabEmbeddedElementCollection EmbeddedElements
		{
			get { return _slabBase.EmbeddedElements; }
		}

		public IEnumerable<string> AvailableNames
		{
			get
			{
				// Rebuilt on each read from the current element captions.
				return GetAvailableNames(EmbeddedElements);
			}
		}

		void AddEmbeddedElement(object obj)
		{
			var dialogWindow = GetDialogWindow(obj);

			// Without a host window there is nothing to hide, so the command does nothing.
			if (dialogWindow == null)
				return;

			dialogWindow.HideWindow();

			var result = DatabaseServices.McObjectManager.SelectObject(Resources.SlabEmbeddedElementControl_SelectNewEmbeddedElement_UserPrompt);

			dialogWindow.ShowWindow();

			// Add is called with whatever the pick returned. Only a non-null element leads to a
			// redraw and becomes the selection.
			var elem = _slabBase.EmbeddedElements.Add(result);

			if (elem != null)
			{
				_slabBase.Redraw(McSlabBase.RedrawOptions.Slab);
				SelectedEmbeddedElement = elem;
			}
		}

		void RemoveEmbeddedElement(object obj)
		{
			if (SelectedEmbeddedElement != null)
			{
				// The position is taken before removal so that the element moving into that slot
				// can be selected. With three elements and the second removed, index 1 now holds
				// the former third. Removing the last one leaves the index equal to the count, so
				// the selection becomes null.
				int index = EmbeddedElements.IndexOf(SelectedEmbeddedElement);

				if (_slabBase.EmbeddedElements.Remove(SelectedEmbeddedElement.ElementId))
				{
					_slabBase.Redraw(McSlabBase.RedrawOptions.Slab);

					SelectedEmbeddedElement = (index < EmbeddedElements.Count()) ? EmbeddedElements[index] : null;
				}
			}
		}

        /// <summary>
        /// Being virtual, this may be overridden to obtain the replacement object differently. This
        /// version returns McObjectId.Null when no host window is found, and the caller then stops.
        /// </summary>
        protected virtual McObjectId GetObjectForReselectionOfEmbeddedElement(object obj)
		{
		    var dialogWindow = GetDialogWindow(obj);

		    if (dialogWindow == null)
		        return McObjectId.Null;

		    dialogWindow.HideWindow();

		    var result = McObjectManager.SelectObject(Resources.SlabEmbeddedElementControl_ReselectEmbeddedElement_UserPrompt);

		    dialogWindow.ShowWindow();
		    return result;
		}

        void SelectEmbeddedElement(object obj)
        {
            if (SelectedEmbeddedElement != null)
            {
                var result = GetObjectForReselectionOfEmbeddedElement(obj);
                if (result.IsNull)
                    return;
                
                // Only an instance different from the current selection triggers a redraw and
                // becomes the new selection.
                var newSelection = _slabBase.EmbeddedElements.SubstituteAt(SelectedEmbeddedElement, result);

                if (!ReferenceEquals(newSelection, SelectedEmbeddedElement))
                {
                    _slabBase.Redraw(McSlabBase.RedrawOptions.Slab);
                    SelectedEmbeddedElement = newSelection;
                }
            }
        }

		bool CanRemoveEmbeddedElement(object obj)
		{
			return SelectedEmbeddedElement != null;
		}

		bool CanSelectEmbeddedElement(object obj)
		{
			return SelectedEmbeddedElement != null;
		}

        /// <summary>
        /// Walks up the visual tree from the command parameter. Returns null when the parameter is
        /// not a UIElement or has no Window ancestor.
        /// </summary>
        Window GetDialogWindow(object obj)
        {
	        var uiElement = obj as UIElement;

	        return (uiElement == null) ? null : uiElement.FindVisualParent<Window>();
        }


        static IEnumerable<string> GetAvailableNames(IEnumerable<SlabEmbeddedElement> elements)
		{
			// Keeps distinct captions, drops null or empty ones, and sorts the rest with
			// NaturalComparer.
			var list = elements.Select(a => a.Caption).Distinct().ToList().Where(a => !string.IsNullOrEmpty(a)).ToList();
			list.Sort(new NaturalComparer());

			return list;
		}
	}
}
