/*
 * A modal dialog that edits a hyperlink's address and its display text, and hands both back to
 * callers through the IHyperlinkEditDialog interface. The constructor builds the controls with
 * McInitializeComponent, whose resource manager uses McContext's culture. It also prefills the
 * address from the clipboard when that text is short enough. EditHyperlink picks an owner window,
 * which is the given native handle if it is valid and otherwise McContext.MainWindow(), records
 * whether centering is possible, and shows the form modally. OnShown then centers the form on that
 * owner through Win32 calls, and WndProc limits mouse resizing to width only.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Text.Rtf;

namespace Pelvira.WinForms.Forms
{
    // This dialog is a replacement for the standard Windows hyperlink form
    public class HyperlinkForm : Form, RtfEmbeddedHyperlinkExtensions.IHyperlinkEditDialog
    {
        /// <summary>
        /// Clipboard text of this many characters or more is not copied into the address field.
        /// </summary>
        private const int MAX_PATH = 260;
        /// <summary>
        /// WM_NCHITTEST and the HT* values are Win32 hit-test message and result codes used by
        /// WndProc; GW_OWNER asks GetWindow for a window's owner.
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTTOP = 12;
        private const int HTTOPLEFT = 13;
        private const int HTTOPRIGHT = 14;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;
        private const int HTBORDER = 18;
        private const uint GW_OWNER = 4;

        private RealModify _realMod = null;

        /// <summary>
        /// Set by EditHyperlink just before ShowDialog and read in OnShown; it is true only when an
        /// owner with a nonzero handle was found.
        /// </summary>
        private bool _centerOnOwner;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox _linkValueTextBox;
        private System.Windows.Forms.TextBox _linkAddressTextBox;
        private System.Windows.Forms.Button _okButton;

        [DllImport("user32.dll", EntryPoint = "IsWindow", CharSet = CharSet.Unicode)]
        private static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetWindow", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect", CharSet = CharSet.Unicode)]
        private static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

        public HyperlinkForm()
        {
            McInitializeComponent();
            Icon = McContext.MainIcon;  
            _realMod = new RealModify(McContext.GetDataPath(McContext.DataPathType.DATA_REG_PATH) + @"\HyperlinkForm", this);
            // Attempt to copy text from the clipboard into the URL field.  This 
            // is similar to the Windows hyperlink dialog
            if (Clipboard.ContainsText())
            {
                var text = System.Windows.Forms.Clipboard.GetText();
                // A 300-character clipboard string fails this check, so the address field keeps
                // its initial text.
                if (text.Length < MAX_PATH)
                {
                    _linkAddressTextBox.Text = text;
                }
            }
            // With the text selected, anything typed replaces the prefilled clipboard text.
            _linkAddressTextBox.SelectAll();
        }

        // Hyperlink URL
        public string LinkAddress
        {
            get { return _linkAddressTextBox.Text ?? string.Empty; }
            set { _linkAddressTextBox.Text = value ?? string.Empty; }
        }

        // Text used for display
        public string LinkValue
        {
            get
            {
                var value = _linkValueTextBox.Text;
                // An empty display text falls back to the address, so address "a" with empty
                // display text returns "a".
                if (string.IsNullOrEmpty(value))
                {
                    value = LinkAddress;
                }
                return value ?? string.Empty;
            }
            // A null value is stored as empty, so the getter then returns the address instead.
            set { _linkValueTextBox.Text = value ?? string.Empty; }
        }

        protected override void OnShown(EventArgs e)
        {
            // Need this to contribute to the correct height of the form
            PerformLayout();

            // Centering reads this.Size, so it has to run after the layout pass above has settled
            // the height.
            if (_centerOnOwner)
            {
                CenterWindowOnOwner();
            }

            base.OnShown(e);
        }

        protected override void WndProc(ref Message m)
        {
            // The base call runs first so that m.Result holds the default hit-test answer, which
            // is then remapped below.
            base.WndProc(ref m);

            if (m.Msg == WM_NCHITTEST)
            {
                // Tell Windows that only the left and right edges of the window are grabbable
                // to allow horizontal resizing only
                var result = m.Result.ToInt32();
                // Top and bottom edges become HTBORDER, which does not resize, and each corner
                // maps to its side edge, so dragging the bottom-right corner returns HTRIGHT and
                // changes only the width.
                if (result == HTTOP || result == HTBOTTOM)
                {
                    result = HTBORDER;
                }
                else if (result == HTTOPLEFT || result == HTBOTTOMLEFT)
                {
                    result = HTLEFT;
                }
                else if (result == HTTOPRIGHT || result == HTBOTTOMRIGHT)
                {
                    result = HTRIGHT;
                }
                m.Result = new IntPtr(result);
            }
        }

        private void LinkAddressTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only enable the OK button for nonempty URL addresses
            TextBox tb = (TextBox)sender;
            // This handler is wired in McInitializeComponent before the constructor assigns
            // clipboard text, so that assignment also updates the button.
            _okButton.Enabled = !string.IsNullOrEmpty(tb.Text);
        }

        private void CenterWindowOnOwner()
        {
            // Center on dialog owner instead of the main window
            IntPtr ownerHWnd = GetWindow(Handle, GW_OWNER);
            // Without an owner the location is left unchanged.
            if (IntPtr.Zero == ownerHWnd)
            {
                return;
            }
            var ownerRect = new RECT();
            GetWindowRect(ownerHWnd, ref ownerRect);
            // Example: with owner left 100, right 500 and a form width of 200, x = 300 - 100 =
            // 200, so the form spans 200 to 400.
            var x = (ownerRect.left + ownerRect.right) / 2 - this.Size.Width / 2;
            var y = (ownerRect.top + ownerRect.bottom) / 2 - this.Size.Height / 2;
            Location = new System.Drawing.Point(x, y);
        }

        string RtfEmbeddedHyperlinkExtensions.IHyperlinkEditDialog.LinkAddress
        {
            get { return LinkAddress; }
            set { LinkAddress = value; }
        }

        string RtfEmbeddedHyperlinkExtensions.IHyperlinkEditDialog.LinkValue
        {
            get { return LinkValue; }
            set { LinkValue = value; }
        }

        bool RtfEmbeddedHyperlinkExtensions.IHyperlinkEditDialog.EditHyperlink(IntPtr hWndOwner)
        {
            _centerOnOwner = true;
            try
            {
                // A manual start position keeps Windows Forms from placing the form itself, so the
                // Location set in OnShown is the one that applies.
                StartPosition = FormStartPosition.Manual;
                IWin32Window owner = McContext.MainWindow();
                if (hWndOwner != IntPtr.Zero && IsWindow(hWndOwner))
                {
                    // The raw handle is wrapped in a NativeWindow so that ShowDialog can take it
                    // as an IWin32Window.
                    NativeWindow win = new NativeWindow();
                    win.AssignHandle(hWndOwner);
                    owner = win;
                }
                // Without an owner window there is nothing to center on.
                _centerOnOwner = owner != null && owner.Handle != IntPtr.Zero;
                // Returns true only for OK. Cancel or closing the form returns false, and so does
                // any exception.
                return ShowDialog(owner) == DialogResult.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HyperlinkForm));
            _linkAddressTextBox = new System.Windows.Forms.TextBox();
            _linkValueTextBox = new System.Windows.Forms.TextBox();
            _okButton = new System.Windows.Forms.Button();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.Panel panel1 = new System.Windows.Forms.Panel();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label _linkAddressLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label _linkValueLabel = new System.Windows.Forms.Label();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(_linkAddressTextBox, 1, 1);
            tableLayoutPanel1.Controls.Add(_linkValueTextBox, 1, 0);
            tableLayoutPanel1.Controls.Add(panel1, 0, 2);
            tableLayoutPanel1.Controls.Add(_linkAddressLabel, 0, 1);
            tableLayoutPanel1.Controls.Add(_linkValueLabel, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _linkAddressTextBox
            // 
            resources.ApplyResources(_linkAddressTextBox, "_linkAddressTextBox");
            _linkAddressTextBox.Name = "_linkAddressTextBox";
            _linkAddressTextBox.TextChanged += new System.EventHandler(LinkAddressTextBox_TextChanged);
            // 
            // _linkValueTextBox
            // 
            resources.ApplyResources(_linkValueTextBox, "_linkValueTextBox");
            _linkValueTextBox.Name = "_linkValueTextBox";
            // 
            // panel1
            // 
            tableLayoutPanel1.SetColumnSpan(panel1, 2);
            panel1.Controls.Add(_okButton);
            panel1.Controls.Add(cancelButton);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // _okButton
            // 
            resources.ApplyResources(_okButton, "_okButton");
            _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            _okButton.Name = "_okButton";
            _okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "_cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "_cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // _linkAddressLabel
            // 
            resources.ApplyResources(_linkAddressLabel, "_linkAddressLabel");
            _linkAddressLabel.Name = "_linkAddressLabel";
            // 
            // _linkValueLabel
            // 
            resources.ApplyResources(_linkValueLabel, "_linkValueLabel");
            _linkValueLabel.Name = "_linkValueLabel";
            // 
            // HyperlinkForm
            // 
            AcceptButton = _okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            CancelButton = cancelButton;
            Controls.Add(tableLayoutPanel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "HyperlinkForm";
            ShowInTaskbar = false;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Builds the same layout as InitializeComponent, but takes its resources through
        /// McCompResMan so they follow McContext's culture.
        /// </summary>
        private void McInitializeComponent()
        {
            McCompResMan resources = new McCompResMan(typeof(HyperlinkForm));
            _linkAddressTextBox = new System.Windows.Forms.TextBox();
            _linkValueTextBox = new System.Windows.Forms.TextBox();
            _okButton = new System.Windows.Forms.Button();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.Panel panel1 = new System.Windows.Forms.Panel();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label _linkAddressLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label _linkValueLabel = new System.Windows.Forms.Label();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(_linkAddressTextBox, 1, 1);
            tableLayoutPanel1.Controls.Add(_linkValueTextBox, 1, 0);
            tableLayoutPanel1.Controls.Add(panel1, 0, 2);
            tableLayoutPanel1.Controls.Add(_linkAddressLabel, 0, 1);
            tableLayoutPanel1.Controls.Add(_linkValueLabel, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _linkAddressTextBox
            // 
            resources.ApplyResources(_linkAddressTextBox, "_linkAddressTextBox");
            _linkAddressTextBox.Name = "_linkAddressTextBox";
            _linkAddressTextBox.TextChanged += new System.EventHandler(LinkAddressTextBox_TextChanged);
            // 
            // _linkValueTextBox
            // 
            resources.ApplyResources(_linkValueTextBox, "_linkValueTextBox");
            _linkValueTextBox.Name = "_linkValueTextBox";
            // 
            // panel1
            // 
            tableLayoutPanel1.SetColumnSpan(panel1, 2);
            panel1.Controls.Add(_okButton);
            panel1.Controls.Add(cancelButton);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // _okButton
            // 
            resources.ApplyResources(_okButton, "_okButton");
            _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            _okButton.Name = "_okButton";
            _okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "_cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "_cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // _linkAddressLabel
            // 
            resources.ApplyResources(_linkAddressLabel, "_linkAddressLabel");
            _linkAddressLabel.Name = "_linkAddressLabel";
            // 
            // _linkValueLabel
            // 
            resources.ApplyResources(_linkValueLabel, "_linkValueLabel");
            _linkValueLabel.Name = "_linkValueLabel";
            // 
            // HyperlinkForm
            // 
            AcceptButton = _okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            CancelButton = cancelButton;
            Controls.Add(tableLayoutPanel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "HyperlinkForm";
            ShowInTaskbar = false;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Each lookup first tries McContext.GetCulture() and falls back to the base manager's
        /// default culture lookup when that attempt throws.
        /// </summary>
        private class McCompResMan : System.ComponentModel.ComponentResourceManager
        {
            private System.Globalization.CultureInfo Culture
            {
                // Read again on every lookup, so a change to McContext's culture affects later
                // lookups.
                get { return McContext.GetCulture(); }
            }

            public McCompResMan(System.Type t) :
                base(t)
            { }

            public override System.Object GetObject(string name)
            {
                try
                {
                    return base.GetObject(name, Culture);
                }
                catch { }
                return base.GetObject(name);
            }

            public System.IO.UnmanagedMemoryStream GetStream(string name)
            {
                try
                {
                    return base.GetStream(name, Culture);
                }
                catch { }
                return base.GetStream(name);
            }

            public override string GetString(string name)
            {
                try
                {
                    return base.GetString(name, Culture);
                }
                catch { }
                return base.GetString(name);
            }

            /// <summary>
            /// The culture argument is ignored. McContext's culture is tried first, then the
            /// invariant culture. If both fail the error is swallowed and the control keeps the
            /// properties it already has.
            /// </summary>
            public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
            {
                try
                {
                    base.ApplyResources(value, objectName, Culture);
                }
                catch
                {
                    try
                    {
                        base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Fields follow the Win32 RECT order (left, top, right, bottom) that GetWindowRect fills
        /// in screen coordinates.
        /// </summary>
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
    }
}
