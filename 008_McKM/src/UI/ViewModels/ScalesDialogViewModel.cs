using Pelvira.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Вью-модель диалогового окна выбора масштабов условных графических обозначений и измерительных элементов
    /// </summary>
    public class ScalesDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Команды для кнопок, расположенных внизу слева
        /// </summary>
        protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();

        /// <summary>
        /// Список доступных масштабов для условных графических обозначений
        /// </summary>
        private List<string> m_SymbolsScalesList = new List<string>();

        /// <summary>
        /// Выбранный масштаб для условных графических обозначений
        /// </summary>
        private string m_SelectedSymbolsScale = string.Empty;

        /// <summary>
        /// Список доступных масштабов для измерительных элементов
        /// </summary>
        private List<string> m_MeasurementScalesList = new List<string>();

        /// <summary>
        /// Выбранный масштаб для измерительных элементов
        /// </summary>
        private string m_SelectedMeasurementScale = string.Empty;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="symbolsScalesList">Список доступных масштабов для условных графических обозначений</param>
        /// <param name="selectedSymbolsScale">Выбранный масштаб для условных графических обозначений</param>
        /// <param name="measurementScalesList">Список доступных масштабов для измерительных элементов</param>
        /// <param name="selectedMeasurementScale">Выбранный масштаб для измерительных элементов</param>
        public ScalesDialogViewModel(List<string> symbolsScalesList, string selectedSymbolsScale, List<string> measurementScalesList, string selectedMeasurementScale)
        {
            // A null list is replaced by the empty default, so the list properties never return
            // null and the Contains checks below cannot throw.
            if (symbolsScalesList != null)
            {
                // The caller's list is held, not copied, so later changes to it show up here, but
                // without any change notification.
                m_SymbolsScalesList = symbolsScalesList;
            }
            if (measurementScalesList != null)
            {
                m_MeasurementScalesList = measurementScalesList;
            }
            // A selection is kept only if it is non-empty and present in its list, so a null,
            // empty or unlisted value leaves the field as an empty string, which matches no list
            // item; the combo box then starts with nothing selected.
            if (!string.IsNullOrEmpty(selectedSymbolsScale) && (m_SymbolsScalesList.Contains(selectedSymbolsScale)))
            {
                m_SelectedSymbolsScale = selectedSymbolsScale;
            }
            if (!string.IsNullOrEmpty(selectedMeasurementScale) && (m_MeasurementScalesList.Contains(selectedMeasurementScale)))
            {
                m_SelectedMeasurementScale = selectedMeasurementScale;
            }
        }

        /// <summary>
        /// Команды для кнопок, расположенных внизу слева
        /// </summary>
        public IEnumerable<ICommand> LeftBottomToolbar_Commands => m_LeftBottomToolbar_Commands;

        /// <summary>
        /// Список доступных масштабов для условных графических обозначений
        /// </summary>
        public List<string> SymbolsScalesList => m_SymbolsScalesList;

        /// <summary>
        /// Выбранный масштаб для условных графических обозначений
        /// </summary>
        public string SelectedSymbolsScale
        {
            get => m_SelectedSymbolsScale;
            set
            {
                // Setting the current value again raises no notification; ordinal string
                // comparison is used. The setter does not check the value against the list, so any
                // string, including null, is accepted.
                if (value != m_SelectedSymbolsScale)
                {
                    m_SelectedSymbolsScale = value;
                    NotifyPropertyChanged(() => SelectedSymbolsScale);
                }
            }
        }

        /// <summary>
        /// Список доступных масштабов для измерительных элементов
        /// </summary>
        public List<string> MeasurementScalesList => m_MeasurementScalesList;

        /// <summary>
        /// Выбранный масштаб для измерительных элементов
        /// </summary>
        public string SelectedMeasurementScale
        {
            get => m_SelectedMeasurementScale;
            set
            {
                // Same rule as for the symbol scale: only a real change raises the notification,
                // and the value is not checked against the list.
                if (value != m_SelectedMeasurementScale)
                {
                    m_SelectedMeasurementScale = value;
                    NotifyPropertyChanged(() => SelectedMeasurementScale);
                }
            }
        }
    }
}
