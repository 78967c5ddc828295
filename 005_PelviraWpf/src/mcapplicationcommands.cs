/*
 * Defines routed UI commands for text boxes and binds them at class level to TextBoxBase, so every
 * TextBox and RichTextBox gets the handlers once the static constructor has run. Three search
 * commands take the selected text, or the word at the caret when nothing is selected, and start an
 * external process with an option prefix followed by that text. InsertSymbol and GetFromDrawing
 * both end in InsertText, which replaces the current selection in an enabled, writable box. Each
 * command object is created on first access of its property, with its display text taken from
 * resources.
 */
using System;

namespace Pelvira.Wpf
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Pelvira.AplicationServices;
    using Pelvira.Text.Rtf;
    using Pelvira.Wpf.Documents;
    using Pelvira.Wpf.Extensions;
    using System.Diagnostics;

    /// <summary>
    /// Команды приложения.
    /// </summary>
    public static class McApplicationCommands
    {
        /// <summary>
        /// Регистрация команд.
        /// </summary>
        static McApplicationCommands()
        {
            // Runs once, on first use of any member of this class, such as a command property
            // referenced from markup.
            RegisterCommands();
        }

        private static void RegisterCommand(Type type, ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            // A class binding applies to every instance of the given type and its subclasses, not
            // to one control.
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(command, executed, canExecute));
        }

        private static bool CommandsRegistered { get; set; }

        private static void RegisterCommands()
        {
            // Guards against binding the commands twice, which would attach duplicate handlers.
            if (CommandsRegistered == true)
            {
                return;
            }

            // NormaCSSearch is bound with no Executed handler, so its binding only reports whether
            // searching is possible. The three variants below do the actual launching and share
            // the same availability check.
            RegisterCommand(typeof(TextBoxBase), NormaCSSearch, null, CanExecuteNormaCSSearch);
            RegisterCommand(typeof(TextBoxBase), NormaCSSearchInNumbers, NormaCSSearchInNumbersExecuted, CanExecuteNormaCSSearch);
            RegisterCommand(typeof(TextBoxBase), NormaCSSearchInTitles, NormaCSSearchInTitlesExecuted, CanExecuteNormaCSSearch);
            RegisterCommand(typeof(TextBoxBase), NormaCSSearchInText, NormaCSSearchInTextExecuted, CanExecuteNormaCSSearch);

            // Symbols likewise only reports availability, using the same enabled and writable
            // check as InsertSymbol.
            RegisterCommand(typeof(TextBoxBase), Symbols, null, CanExecuteInsertSymbol);
            RegisterCommand(typeof(TextBoxBase), InsertSymbol, InsertSymbolExecuted, CanExecuteInsertSymbol);

            RegisterCommand(typeof(TextBoxBase), GetFromDrawing, GetFromDrawingExecuted, CanExecuteGetFromDrawing);

            CommandsRegistered = true;
        }

        /// <summary>
        /// Returns true only when text was inserted. A null box, null text, a disabled or read-only
        /// box, or a failure in the rich text path all return false.
        /// </summary>
        private static bool InsertText(TextBoxBase tbb, string text)
        {
            if (tbb == null || text == null)
            {
                return false;
            }

            //- TextBox
            if (tbb is TextBox)
            {
                TextBox tb = (TextBox)tbb;
                if (tb.IsEnabled && !tb.IsReadOnly)
                {
                    // Replaces the selection and moves the caret after the inserted text. Example:
                    // with Text "hello", SelectionStart 1 and SelectionLength 3, inserting "X"
                    // gives "hXo" and puts the caret at 2.
                    int start = tb.SelectionStart;
                    int len = tb.SelectionLength;
                    tb.Text = tb.Text.Remove(start, len).Insert(start, text);
                    tb.SelectionStart = start + text.Length;
                    return true;
                }
            }
            //- RichTextBox
            else if (tbb is RichTextBox)
            {
                RichTextBox rtb = (RichTextBox)tbb;
                if (rtb.IsEnabled && !rtb.IsReadOnly)
                {
                    try
                    {
                        // BeginChange and EndChange group the deletion and insertion into one
                        // change unit.
                        rtb.BeginChange();

                        // Clears the selection first, so the new text replaces it at the caret.
                        rtb.Selection.Text = String.Empty;
                        rtb.CaretPosition.InsertTextInRun(text);

                        rtb.EndChange();
                        return true;
                    }
                    catch
                    {
                    }
                }
            }

            // Reached for any other TextBoxBase subclass and for disabled or read-only boxes.
            return false;
        }

        //- GetFromDrawing
        public static RoutedUICommand GetFromDrawing
        {
            get
            {
                // Created lazily. The name argument identifies the command, and the resource
                // string is its display text.
                if (_getFromDrawing == null)
                {
                    _getFromDrawing = new RoutedUICommand(Mapiwpf.Properties.Resources.AppCmdName_GetFromDrawing,
                                                          "GetFromDrawing",
                                                          typeof(McApplicationCommands));
                }
                return _getFromDrawing;
            }
        }

        private static void CanExecuteGetFromDrawing(object sender, CanExecuteRoutedEventArgs e)
        {
            // Senders that are not TextBoxBase are left unhandled, so the query keeps routing.
            if (sender is TextBoxBase)
            {
                TextBoxBase tbb = (TextBoxBase)sender;
                e.CanExecute = tbb.IsEnabled && !tbb.IsReadOnly;
                e.Handled = true;
            }
        }

        private static void GetFromDrawingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is TextBoxBase)
            {
                TextBoxBase tbb = (TextBoxBase)sender;
                // Records the main window's enabled state before the text box's window is hidden,
                // so the same state can be passed back when it is shown again.
                bool visible = IsWindowEnabled(McContext.MainWindowHandle);
                tbb.HideWindow();

                // The pick result may be a string or another object, and each case is turned into
                // text separately below.
                object reference = Pelvira.Text.Rtf.RtfEmbeddedReferenceExtensions.PickReferenceFromDrawing(McObjectId.Null, null);

                String text = null;

                if (reference is string)
                {
                    text = (string)reference;

                    // A string starting with an RTF header is filtered down to its plain Unicode
                    // text, so no RTF markup is inserted.
                    if (text.StartsWith(@"{\rtf"))
                    {
                        RtfFilter filter = new RtfFilter() { Features = RtfFeatures.All, Source = new System.IO.StringReader(text) };
                        filter.Execute();
                        text = filter.UnicodeText;
                    }
                }
                else
                {
                    text = Util.ObjectToString(reference);
                }

                if (InsertText(tbb, text))
                {
                    e.Handled = true;
                }
                // Restores the window whether or not the insertion succeeded.
                tbb.ShowWindow(visible);
            }
        }

        //- NormaCSSearch - выполнить операцию поиска в Norma.CS.
        public static RoutedUICommand NormaCSSearch
        {
            get
            {
                if (_normaCSSearch == null)
                {
                    _normaCSSearch = new RoutedUICommand(Mapiwpf.Properties.Resources.AppCmdName_NormaCSSearch,
                                                         "NormaCSSearch",
                                                         typeof(McApplicationCommands));
                }
                return _normaCSSearch;
            }
        }

        private static void CanExecuteNormaCSSearch(object sender, CanExecuteRoutedEventArgs e)
        {
            // When the search tool is not installed, CanExecute keeps its default of false.
            if (McContext.NormaCSInstalled)
            {
                String textToSearch = GetTextToSearch(sender);
                e.CanExecute = String.IsNullOrEmpty(textToSearch) ? false : true;
            }
            // Marked handled in every case, so the query stops here even when the command stays
            // disabled.
            e.Handled = true;
        }

        /// <summary>
        /// Returns an empty string for controls other than TextBox and RichTextBox, and for a caret
        /// that is not touching any letters or digits.
        /// </summary>
        public static string GetTextToSearch(object control)
        {
            string textToSearch = String.Empty;

            if (control is TextBox)
            {
                TextBox tb = (TextBox)control;
                textToSearch = tb.SelectedText;

                //если нет выделенного текста, трактуем это как "слово", с которым стоит курсор
                if (String.IsNullOrEmpty(textToSearch))
                {
                    Pelvira.Text.McStringBuilder mb = new Pelvira.Text.McStringBuilder();

                    // Builds the word by walking outward from the caret over letters and digits.
                    // Example: Text "abc def" with CaretIndex 5 collects "d" going back, stops at
                    // the space, then collects "ef" going forward, giving "def".
                    string s = tb.Text;
                    int len = s.Length;
                    int cursorIndex = tb.CaretIndex;
                    //ищем начало "слова"
                    for (int i = cursorIndex - 1; i >= 0; i--)
                    {
                        char c = s[i];
                        if (!Char.IsLetterOrDigit(c)) break;
                        mb.Insert(0, c);
                    }

                    //ищем конец "слова"
                    for (int i = cursorIndex; i < len; i++)
                    {
                        char c = s[i];
                        if (!Char.IsLetterOrDigit(c)) break;
                        mb.Append(c);
                    }

                    textToSearch = mb.Text;
                }
            }
            else if (control is RichTextBox)
            {
                RichTextBox rtb = (RichTextBox)control;
                TextSelection sel = rtb.Selection;

                if (sel.IsEmpty == false)
                {
                    textToSearch = rtb.Selection.Text;
                }
                else
                {
                    // A RichTextBox uses the GetWord extension at the caret instead of the
                    // character scan used for TextBox.
                    textToSearch = rtb.CaretPosition.GetWord();
                }
            }

            return textToSearch;
        }


        public static RoutedUICommand NormaCSSearchInNumbers
        {
            get
            {
                if (_normaCSSearchInNumbers == null)
                {
                    _normaCSSearchInNumbers = new RoutedUICommand(Mapiwpf.Properties.Resources.AppCmdName_NormaCSSearchInNumbers,
                                                                 "NormaCSSearchInNumbers",
                                                                 typeof(McApplicationCommands));
                }
                return _normaCSSearchInNumbers;
            }
        }

        private static void NormaCSSearchInNumbersExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            String textToSearch = GetTextToSearch(sender);

            try
            {
                // The search text follows the option directly, with no separator. For example,
                // "123" yields an argument ending in "--number123". Failures to start the process
                // are ignored.
                System.Diagnostics.Process.Start("normacs:--number" + textToSearch);
            }
            catch
            {
            }
        }

        public static RoutedUICommand NormaCSSearchInTitles
        {
            get
            {
                if (_normaCSSearchInTitles == null)
                {
                    _normaCSSearchInTitles = new RoutedUICommand(Mapiwpf.Properties.Resources.AppCmdName_NormaCSSearchInTitles,
                                                                 "NormaCSSearchInTitles",
                                                                 typeof(McApplicationCommands));
                }
                return _normaCSSearchInTitles;
            }
        }

        private static void NormaCSSearchInTitlesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            String textToSearch = GetTextToSearch(sender);

            try
            {
                // Same launch pattern as the number search, with the title option.
                System.Diagnostics.Process.Start("normacs:--title" + textToSearch);
            }
            catch
            {
            }
        }

        public static RoutedUICommand NormaCSSearchInText
        {
            get
            {
                if (_normaCSSearchInText == null)
                {
                    _normaCSSearchInText = new RoutedUICommand(Mapiwpf.Properties.Resources.AppCmdName_NormaCSSearchInText,
                                                                 "NormaCSSearchInText",
                                                                 typeof(McApplicationCommands));
                }
                return _normaCSSearchInText;
            }
        }

        private static void NormaCSSearchInTextExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            String textToSearch = GetTextToSearch(sender);

            try
            {
                // Same launch pattern, with the full-text option.
                System.Diagnostics.Process.Start("normacs:--fts" + textToSearch);
            }
            catch
            {
            }
        }

        public static RoutedUICommand Symbols
        {
            get
            {
                if (_symbols == null)
                {
                    _symbols = new RoutedUICommand(Mapiwpf.Properties.Resources.AppCmdName_Symbols,
                                                   "Symbols",
                                                   typeof(McApplicationCommands));
                }
                return _symbols;
            }
        }

        public static RoutedUICommand InsertSymbol
        {
            get
            {
                if (_insertSymbol == null)
                {
                    // Has an empty display text, unlike the other commands here.
                    _insertSymbol = new RoutedUICommand("",
                                                        "InsertSymbol",
                                                        typeof(McApplicationCommands));
                }
                return _insertSymbol;
            }
        }

        private static void CanExecuteInsertSymbol(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sender is TextBoxBase)
            {
                TextBoxBase tbb = (TextBoxBase)sender;
                e.CanExecute = tbb.IsEnabled && !tbb.IsReadOnly;
                e.Handled = true;
            }
        }

        //InsertSymbol
        private static void InsertSymbolExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The symbol comes from the command parameter. A non-string parameter becomes null,
            // and the command is then not marked handled.
            if (InsertText(sender as TextBoxBase, e.Parameter as string))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Backing fields for the lazily created command properties.
        /// </summary>
        private static RoutedUICommand _getFromDrawing;
        private static RoutedUICommand _normaCSSearch;
        private static RoutedUICommand _normaCSSearchInNumbers;
        private static RoutedUICommand _normaCSSearchInTitles;
        private static RoutedUICommand _normaCSSearchInText;
        private static RoutedUICommand _symbols;
        private static RoutedUICommand _insertSymbol;

        //Импорт функций win32 для определения активности окна
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        extern static bool IsWindowEnabled(IntPtr hWnd);
    }
}
