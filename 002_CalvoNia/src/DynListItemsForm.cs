/*
 * Shows a list of strings, ints or doubles in a rich text box, one item per line, and writes the
 * edited lines back into the same list object when OK is clicked. Load turns the list into text
 * once, formatting numbers with the McContext culture. OK splits the text, clears the list and
 * adds back each line that converts. Items and ReadOnly must be set before the form is shown,
 * because only Load reads them. The nested McCompResMan loads the form's resources for the
 * McContext culture and falls back to the default lookup if that fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Pelvira.WinForms;
using Pelvira;
using Pelvira.AplicationServices;

using CalvoNia.Properties;

namespace CalvoNia
{
	/// <summary>
	/// Класс формы списка элементов в виде плоского текста. Строки разделены переводом строки.
	/// </summary>
	public partial class DynListItemsForm : Form
	{
		/// <summary/>
		protected RealModify m_FormRegSaver;
		/// <summary>
		/// Набор редактируемых значений в виде одного из расширенных со встроенным конвертером строк (List&lt;int&gt;, List&lt;double&gt;, List&lt;string&gt;).
		/// </summary>
		protected System.Collections.ICollection m_items;
		/// <summary>
		/// Only Load reads this flag, so setting it after the form has loaded has no effect.
		/// </summary>
		private bool m_ReadOnly;

		/// <summary>
		/// Набор редактируемых значений в виде одного из расширенных со встроенным конвертером строк (List&lt;int&gt;, List&lt;double&gt;, List&lt;string&gt;).
		/// </summary>
		public System.Collections.ICollection Items
		{
			get
			{
				return m_items;
			}
			set
			{
				m_items = value;
			}
		}

		/// <summary>
		/// Флаг только на чтение.
		/// </summary>
		public bool ReadOnly
		{
			set
			{
				m_ReadOnly = value;
			}
			get
			{
				return m_ReadOnly;
			}
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public DynListItemsForm()
		{
			String szPath = Main.RegGetModulePath();
			// The key is the module path plus this form's type name, and it is built before the
			// controls exist.
			String szReg = szPath + "\\" + Main.GetSystemTypeName(this);
			m_FormRegSaver = new RealModify(szReg, this);

			// This runs instead of InitializeComponent so that resources resolve through
			// McCompResMan.
			McInitializeComponent();

			// The font is set after the resources are applied, so it replaces any font the
			// resources set.
			richTextBoxItems.Font = new Font("CS Standart", 10);
		}

		private void DynListItemsForm_Load(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.None;

			this.Text = Resources.IDS_LISTITEMS_COLLECTION;

			this.Icon = McContext.MainIcon;

			toolStripBottom.ImageList = Pelvira.AplicationServices.McContext.CommonImageList;
			toolStripButtonHelp.ImageIndex = 0;

			if (m_items != null)
			{
				// Every item is followed by CR LF, so [1, 2] becomes "1\r\n2\r\n". A list of any
				// other type leaves the box empty.
				String chTick = "\r\n";
				System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

				if (m_items is List<String>)
				{
					foreach (String s in (m_items as List<String>))
						strBuilder.Append(s + chTick);
				}
				else if (m_items is List<int>)
				{
					foreach (int i in (m_items as List<int>))
						strBuilder.Append(i.ToString(McContext.GetCulture()) + chTick);
				}
				else if (m_items is List<double>)
				{
					foreach (double d in (m_items as List<double>))
						strBuilder.Append(d.ToString(McContext.GetCulture()) + chTick);
				}

				richTextBoxItems.Text = strBuilder.ToString();
			}

			// Disabling OK keeps buttonOK_Click from clearing and rewriting the caller's list.
			if (m_ReadOnly)
			{
				richTextBoxItems.ReadOnly = true;
				richTextBoxItems.ForeColor = SystemColors.GrayText;
				buttonOK.Enabled = false;
			}
		}

		#region Processing of Enter and Escape buttons
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (Main.ProcessCmdKey(msg, this))
                return true;
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion


		private void buttonOK_Click(object sender, EventArgs e)
		{
			String chTick = "\r\n";
			// The split is on CR and on LF separately, so "1\r\n2" gives "1", "" and "2". The
			// empty entries are dropped below by the length check or by a failed conversion.
			String[] arrItems = richTextBoxItems.Text.Split(chTick.ToCharArray());

			if (m_items != null)
			{
                int tI;
                double tD;

				if (m_items is List<String>)
				{
					(m_items as List<String>).Clear();
					foreach (String s in arrItems)
					{
						// Empty lines are skipped, but a line that holds only spaces is kept as an
						// item.
						if (s.Length > 0)
							(m_items as List<String>).Add(s);
					}
				}
				else if (m_items is List<int>)
				{
					(m_items as List<int>).Clear();
					foreach (String s in arrItems)
					{
						tI = -1;
                        // A line that does not parse, such as "abc" or "1.5", is dropped without
                        // notice.
                        if (Int32.TryParse(s, out tI))
							(m_items as List<int>).Add(tI);
					}
				}
				else if (m_items is List<double>)
				{
					(m_items as List<double>).Clear();
					foreach (String s in arrItems)
					{
						tD = -1;
                        // NaN is passed as the fallback, so a NaN result marks a line that did not
                        // convert, and that line is skipped.
                        if (!double.IsNaN(tD = Util.ToDoubleEx(s, double.NaN)))
							(m_items as List<double>).Add(tD);
					}
				}
			}

			// The form returns OK even when m_items is null and nothing was written.
			this.DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void toolStripButtonHelp_Click(object sender, EventArgs e)
		{
			McContext.CallHelp("MCS_HELP_ENGINEER_NETS_DYNLIST_STRINGS", IntPtr.Zero);
		}

		#region FormHelp
		private void DynListItemsForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// Marking the event handled stops the default help handling, so F1 opens the same
			// topic as the toolbar button.
			hlpevent.Handled = true;

			toolStripButtonHelp_Click(null, null);
		}
		#endregion

	    protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null)){
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

			class McCompResMan : ComponentResourceManager
			{
				System.Globalization.CultureInfo Culture => McContext.GetCulture();

				public McCompResMan(System.Type t) : base(t)
				{
				}

				public override object GetObject(string name)
				{
					try
					{
						// Any failure in the culture lookup is swallowed, and the lookup is
						// retried without a culture.
						return base.GetObject(name, this.Culture);
					}
					catch
					{
					}
					return base.GetObject(name);
				}

				public System.IO.UnmanagedMemoryStream GetStream(string name)
				{
					try
					{
						return base.GetStream(name, this.Culture);
					}
					catch
					{
					}
					return base.GetStream(name);
				}

				public override string GetString(string name)
				{
					try
					{
						return base.GetString(name, this.Culture);
					}
					catch
					{
					}
					return base.GetString(name);
				}

				/// <summary>
				/// The culture argument is ignored and the McContext culture is used. If that
				/// fails, the invariant culture is tried, and a second failure leaves the control
				/// with its current values.
				/// </summary>
				public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
				{
					try
					{
						base.ApplyResources(value, objectName, this.Culture);
					}
					catch
					{
						try
						{
							base.ApplyResources(value, objectName, 
								System.Globalization.CultureInfo.InvariantCulture);
						}
						catch
						{
						}
					}
				}
			}
	}
}
