/*
 * Holds the editable IFC import settings for a WPF window. An XmlDataProvider exposes the
 * root/IfcClass elements of the settings document for binding, and LayerNames keeps a sorted list
 * of the layer names those elements use, with no two names equal when case is ignored. Every
 * document that comes in passes through SetSettings, which merges it over the defaults, rebuilds
 * the layer list and hands the result to the provider; this covers the saved current settings at
 * construction and any file picked for import. Apply writes the provider's document back to the
 * current settings path and closes the window given as the command parameter, and export writes
 * the same document to a file the user chooses.
 */
namespace DalmeDex.IfcWpf.ISD
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Xml;

    using DalmeDex.IfcWpf.ISD.Tools;
    using Microsoft.Win32;
    using Pelvira.AplicationServices;
    using Pelvira.Wpf.ViewModels;
    using Pelvira.Wpf.ViewModels.Commands;

    /// <summary>
    /// ViewModel для обработки ввода пользователя настроек импорта ИФС
    /// </summary>
    internal class IfcImportSettingsViewModel : ViewModelBase
    {
        #region Поля

        /// <summary>
        /// Each command is created the first time its property is read and then reused.
        /// </summary>
        private DelegateCommand _applySettingsCommand;
        private UICommand _importSettingsCommand;
        private UICommand _exportSettingsCommand;
        /// <summary>
        /// Bindings read the settings through this provider, and SetSettings replaces its Document
        /// as a whole.
        /// </summary>
        private readonly XmlDataProvider _settingsCollectionProvider = new XmlDataProvider();
        private readonly ObservableCollection<string> _layerNames = new ObservableCollection<string>();
        #endregion Поля

        #region Методы

        /// <summary>
        /// Метод конструктора
        /// </summary>
        public IfcImportSettingsViewModel()
        {
            // Bound item lists see only the IfcClass elements directly under root. If no current
            // settings file exists, GetCurrentXmlSettings yields null and the merge falls back to
            // the defaults alone.
            _settingsCollectionProvider.XPath = "root/IfcClass";
            SetSettings(IfcImportSettings.GetCurrentXmlSettings());
        }
        #endregion Методы


        public XmlDataProvider SettingsCollectionProvider
        {
            get { return _settingsCollectionProvider; }
        }

        public ObservableCollection<string> LayerNames
        {
            get { return _layerNames; }
        }

        public DelegateCommand ApplySettingsCommand
        {
            get
            {
                if (_applySettingsCommand == null)
                {
                    _applySettingsCommand =
                        new DelegateCommand(ApplySettingsExecuted, CanExecuteApplySettings);
                }

                return _applySettingsCommand;
            }
        }

        /// <summary>
        /// Always true, so Apply is never disabled.
        /// </summary>
        private bool CanExecuteApplySettings(DelegateCommand sender, object parameter)
        {
            return true;
        }

        private void ApplySettingsExecuted(DelegateCommand sender, object parameter)
        {
            try
            {
                // Saves the provider's live document, with any edits made through bindings, over
                // the same current settings file that the constructor and IfcImportSettings read.
                string filePath = McContext.GetDataPath(McContext.DataPathType.DATA_FILE_IfcImportSettings_xml);
                SettingsCollectionProvider.Document.Save(filePath);
            }
            catch (Exception ex)
            {
                // A failed save is logged and shown, and the window stays open so the edits are kept.
                McContext.DebugOutputMessage(ex);
                MessageBox.Show(ex.Message);
                return;
            }

            // When the parameter is not a Window, the settings are still saved but nothing is
            // closed.
            Window settingsWindow = parameter as Window;
            if (settingsWindow != null)
            {
                settingsWindow.Close();
            }
        }

        public UICommand ImportSettingsCommand
        {
            get
            {
                if (_importSettingsCommand == null)
                {
                    _importSettingsCommand =
                        new UICommand(ImportSettingsExecuted, CanExecuteImportSettings)
                        {
                            CommonImageIdentifier = 103,
                            Description = IfcImportSettingsResources.CmdName_ImportSettings
                        };
                }

                return _importSettingsCommand;
            }
        }

        private bool CanExecuteImportSettings(DelegateCommand sender, object parameter)
        {
            return true;
        }

        private void ImportSettingsExecuted(DelegateCommand sender, object parameter)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.AddExtension = true;
            // CheckFileExists keeps the dialog from returning the name of a file that does not
            // exist.
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.DefaultExt = "*.xml";
            dlg.Filter = "XML|*.xml";
            dlg.Title = IfcImportSettingsResources.LoadSettingsFrom;
            // ShowDialog returns a nullable bool, and null is treated like Cancel. A parameter
            // that is not a Window leaves the dialog without an owner.
            if (dlg.ShowDialog(parameter as Window) ?? false)
            {
                try
                {
                    XmlDocument newSettings = new XmlDocument();
                    // If loading fails, the error is only logged and SetSettings is not reached,
                    // so the current settings stay as they were.
                    newSettings.Load(dlg.FileName);
                    // The imported file is merged over the defaults, so classes it does not
                    // mention keep their default values and classes it adds that are absent from
                    // the defaults are dropped.
                    SetSettings(newSettings);
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                }
            }
        }

        public UICommand ExportSettingsCommand
        {
            get
            {
                if (_exportSettingsCommand == null)
                {
                    _exportSettingsCommand =
                        new UICommand(ExportSettingsExecuted, CanExecuteExportSettings)
                        {
                            CommonImageIdentifier = 104,
                            Description = IfcImportSettingsResources.CmdName_ExportSettings
                        };
                }

                return _exportSettingsCommand;
            }
        }

        private bool CanExecuteExportSettings(DelegateCommand sender, object parameter)
        {
            return true;
        }

        private void ExportSettingsExecuted(DelegateCommand sender, object parameter)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.AddExtension = true;
            dlg.DefaultExt = "*.xml";
            dlg.Filter = "XML|*.xml";
            dlg.OverwritePrompt = true; 
            dlg.Title = IfcImportSettingsResources.SaveSettingsAs;
            if (dlg.ShowDialog(parameter as Window) ?? false)
            {
                try
                {
                    // This is the provider's own document, so the export contains the current
                    // edits.
                    XmlDocument settings = GetSettingsAsXml();
                    settings.Save(dlg.FileName);
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                }
            }
        }

        /// <summary>
        /// Добавление имени слоя в список комбобокса слоев,
        /// при этом список должен оставаться отсортированным по алфавиту
        /// </summary>
        /// <param name="layerName">имя слоя</param>
        public void AddLayerName(string layerName)
        {
            // Finds the insertion point by binary search with case-insensitive comparison. A name
            // equal to an existing one when case is ignored is not added, which keeps the list
            // sorted and unique.
            Collection<string> layerCollection = LayerNames;
            int index = -1;

            int count = layerCollection.Count;

            if (count == 0)
            {
                index = 0;
            }
            else if (count == 1)
            {
                // With one item, the new name goes before or after it. An equal name leaves index
                // at -1, so nothing is inserted below.
                int compareResult = String.Compare(layerName, layerCollection[0], ignoreCase: true);
                if (compareResult < 0)
                {
                    index = 0;
                }
                else if (compareResult > 0)
                {
                    index = 1;
                }
            }
            else
            {
                int first = 0;
                int last = count - 1;
                // first..last is the range still to search and middle is the probe. Example: for
                // [b, d, f] and e, middle=1 (d); e>d, so first=1 and middle=1+(2-1+1)/2=2 (f);
                // e<f, so last=1 and middle=1; e>d with first==last gives index 2, between d and
                // f.
                int middle = (count / 2);

                while (true)
                {
                    int compareResult = String.Compare(layerName, layerCollection[middle], ignoreCase: true);
                    if (compareResult < 0)
                    {
                        // Once the range is down to one item, the name goes before it (middle) or
                        // after it (middle+1).
                        if (first == last)
                        {
                            index = middle; 
                            break;
                        }
                        last = middle - 1;
                        middle = first + ((last - first + 1) / 2);
                    }
                    else if (compareResult > 0)
                    {
                        if (first == last)
                        {
                            index = middle + 1;
                            break;
                        }
                        first = middle;
                        middle = first + ((last - first + 1) / 2);
                    }
                    else
                    {
                        return; // already contains
                    }
                }
            }

            // index stays -1 only for a duplicate in the one-item case; other duplicates return
            // earlier.
            if (index >= 0)
            {
                layerCollection.Insert(index, layerName);
            }
        }


        public XmlDocument GetSettingsAsXml()
        {
            // Returns the provider's document itself, not a copy, so changes made to the result
            // change the settings the provider holds.
            return SettingsCollectionProvider.Document;
        }

        public void SetSettings(XmlDocument xml)
        {
            // Null input is allowed. The merge then yields the defaults, or an empty document if
            // the defaults file is missing too.
            XmlDocument settings = IfcImportSettings.MergeXmlSettings(IfcImportSettings.GetDefaultXmlSettings(), xml);
            UpdateLayerList(settings);

            SettingsCollectionProvider.Document = settings;
        }

        private void UpdateLayerList(XmlDocument settings)
        {
            // The list is rebuilt from scratch on each call, so layers from the previous document
            // disappear. Merging has already given empty layer attributes the default layer name.
            LayerNames.Clear();
            foreach (XmlElement element in settings.SelectNodes("root/IfcClass"))
            {
                string layerName = element.GetAttribute("layer");
                if (!String.IsNullOrEmpty(layerName))
                {
                    AddLayerName(layerName);
                }
            }
        }

    }
}
