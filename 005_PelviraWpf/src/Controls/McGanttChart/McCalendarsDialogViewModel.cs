/*
 * View model for a dialog that edits a list of calendars and can add copies of predefined default
 * calendars. Null arguments to the constructor become empty collections. The add command clones
 * the selected calendar, or else the first default, or else builds a new calendar, and gives the
 * result a numbered name. Picking a default calendar adds a renamed clone of it at once and then
 * clears the pick. Remove does nothing unless at least one default calendar exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Wpf.Controls.McGanttChart
	{
	public class McCalendarsDialogViewModel : ViewModelBase
		{
		private readonly ObservableCollection<Calendar> _calendars;

		private Calendar _selectedCalendar;

		private readonly IList<Calendar> _defaultCalendars;

		private Calendar _selectedDefaultCalendar;

		private readonly DelegateCommand _addCalendarCommand;

		private readonly DelegateCommand _removeCalendarCommand;

		/// <summary>
		/// Static, so every instance of this dialog shares one counter and the numbers keep rising
		/// across dialogs.
		/// </summary>
		private static int _nameIterator = 1;

		public McCalendarsDialogViewModel(ObservableCollection<Calendar> calendars, IList<Calendar> defaultCalendars)
			{
			_calendars = calendars ?? new ObservableCollection<Calendar>();
			_defaultCalendars = defaultCalendars ?? new List<Calendar>();

			_addCalendarCommand = new DelegateCommand(AddCalendar);
			_removeCalendarCommand = new DelegateCommand(RemoveSelectedCalendar);
			}

		public ObservableCollection<Calendar> Calendars
			{
			get
				{
				return _calendars;
				}
			}

		public Calendar SelectedCalendar
			{
			get
				{
				return _selectedCalendar;
				}
			set
				{
				if (!ReferenceEquals(_selectedCalendar, value))
					{
					_selectedCalendar = value;
					NotifyPropertyChanged("SelectedCalendar");
					}
				}
			}

		public IList<Calendar> DefaultCalendars
			{
			get
				{
				return _defaultCalendars;
				}
			}

		public Calendar SelectedDefaultCalendar
			{
			get
				{
				return _selectedDefaultCalendar;
				}
			set
				{
				if (!ReferenceEquals(_selectedDefaultCalendar, value))
					{
					_selectedDefaultCalendar = value;
					// SelectedDefaultCalendarChanged sets this property back to null, so the pick
					// acts as a one-shot action and the outer notification reports null.
					SelectedDefaultCalendarChanged();
					NotifyPropertyChanged("SelectedDefaultCalendar");
					}
				}
			}

		public DelegateCommand AddCalendarCommand
			{
			get
				{
				return _addCalendarCommand;
				}
			}

		public DelegateCommand RemoveCalendarCommand
			{
			get
				{
				return _removeCalendarCommand;
				}
			}

		private void AddCalendar(DelegateCommand command, object parameter)
			{
			Calendar calendar = null;
			if (SelectedCalendar != null)
				{
				calendar = SelectedCalendar.Clone() as Calendar;
				}
			else if (DefaultCalendars.Any())
				{
				calendar = DefaultCalendars.FirstOrDefault().Clone() as Calendar;
				}
			if (calendar == null)
				{
				calendar = new Calendar();
				// One seven-day week starting at DateTime.MinValue, marked as the default week.
				calendar.Weeks.Add(new Week(DateTime.MinValue, DateTime.MinValue.AddDays(6)) { Name = McGanttChartResources.McGanttChart_Default, IsDefault = true});
				}
			calendar.Name = CreateUniqueName(McGanttChartResources.McGanttChart_Calendar);
			Calendars.Add(calendar);
			}

		private void AddDefaulCalendar(Calendar defaultCalendar)
			{
			var calendar = defaultCalendar.Clone() as Calendar;
			calendar.Name = CreateUniqueName(calendar.Name);
			Calendars.Add(calendar);
			}

		private void RemoveSelectedCalendar(DelegateCommand command, object parameter)
			{
			if (SelectedCalendar != null && DefaultCalendars != null && DefaultCalendars.Any())
				{
				// When the last calendar is about to be removed, a clone of the first default is
				// added first, so the list never ends up empty.
				if (Calendars.Count == 1)
					{
					Calendars.Add(DefaultCalendars.FirstOrDefault().Clone() as Calendar);
					}
				_calendars.Remove(SelectedCalendar);
				SelectedCalendar = Calendars.FirstOrDefault();
				}
			}


		/// <summary>
		/// For example, if "Calendar 1" exists and the counter is 1, the loop rejects "Calendar 1",
		/// returns "Calendar 2", and leaves the counter at 3.
		/// </summary>
		private string CreateUniqueName(string oldName)
			{
			var name = "";
			do
				{
				name = oldName + " " + _nameIterator;
				_nameIterator++;
				}
			while (!IsUniqueName(name));

			return name;
			}

		private bool IsUniqueName(string name)
			{
			foreach (var calendar in Calendars)
				{
				// Culture-aware and case-insensitive, so "calendar 2" counts as a clash with
				// "Calendar 2".
				if (string.Compare(calendar.Name, name, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
					return false;
					}
				}
			return true;
			}

		private void SelectedDefaultCalendarChanged()
			{
			if (SelectedDefaultCalendar != null)
				{
				AddDefaulCalendar(SelectedDefaultCalendar);
				SelectedDefaultCalendar = null;
				}
			}
		}
	}
