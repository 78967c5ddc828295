using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Text;
using Pelvira.Text.Rtf;
using Renlelia.GUI.Controls;

namespace Pelvira.WinForms.Controls
{
	public partial class RichEdit
	{
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.hScrollBar = new HScrollBar();
			this.vScrollBar = new VScrollBar();
			this.SuspendLayout();
			this.hScrollBar.Dock = DockStyle.Bottom;
			this.hScrollBar.Name = "hScrollBar";
			this.hScrollBar.ValueChanged += new EventHandler(this.ScrollBars_ValueChanged);
			this.vScrollBar.Dock = DockStyle.Right;
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.ValueChanged += new EventHandler(this.ScrollBars_ValueChanged);
			this.Controls.Add(this.vScrollBar);
			this.Controls.Add(this.hScrollBar);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Cursor = Cursors.IBeam;
			this.Name = "RichEdit";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Raised when the mouse clicks a printed element.
		/// </summary>
		public event PrintElementClickEventHandler ElementClick
		{
			add { _elementClick += value; }
			remove { _elementClick -= value; }
		}

		/// <summary>
		/// Binds the objects of GetRefObjectsFromPoints again to the paragraphs that now show the
		/// numbers they were bound to.
		/// </summary>
		public void SetRefObjectsToPoints(Dictionary<McObjectId, string> refsToPar)
		{
			if (refsToPar == null || Document.Elements.Count < 1 || !(Document.Elements[0] is ParagraphDelimiter))
				return;
			for (var pd = Document.Elements[0] as ParagraphDelimiter; pd != null; pd = pd.NextParagraph)
				pd.GetReferencedElems().Clear();
			foreach (KeyValuePair<McObjectId, string> reference in refsToPar)
			{
				for (var pd = Document.Elements[0] as ParagraphDelimiter; pd != null; pd = pd.NextParagraph)
				{
					if (pd.IsNumerated() && pd.GetRawNumber() == reference.Value)
					{
						pd.GetReferencedElems().Add(reference.Key);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Ctrl+click on a hyperlink opens its address.
		/// </summary>
		private void ClickOnLink(EventArgs<PrintElement> args)
		{
			McEmbededBlock block = args.Context as McEmbededBlock;
			if (block == null)
			{
				foreach (Element element in Document.Elements)
				{
					McEmbededBlock candidate = element as McEmbededBlock;
					if (candidate != null && candidate.Elements.Contains(args.Context)) block = candidate;
				}
			}
			if (block == null || block.EmbedType != McEmbedType.Hyperlink || (ModifierKeys & Keys.Control) == Keys.None)
				return;
			new RtfEmbeddedHyperlink
			{
				Address = McEmbedHelper.GetEmbedFieldInfo(block.Source, "mcaddress"),
				Value = block.ToString()
			}.GoTo();
		}

		private void setZoomStateToEmbedObject(McEmbededBlock embdBlock, bool zoom)
		{
			embdBlock.Zoomed = zoom ? ZoomState.Zoomed : ZoomState.NotZoomed;
			embdBlock.Update();
			Refresh();
			OnTextChanged(EventArgs.Empty);
		}

		private void setStyleOverridingToEmbedObject(McEmbededBlock embdBlock, bool useOwnStyle)
		{
			embdBlock.UseOwnStyle = useOwnStyle ? StyleOverriding.StyleOverride : StyleOverriding.NoOverride;
			embdBlock.Update();
			Refresh();
			OnTextChanged(EventArgs.Empty);
		}

		private void setVerticalAlignmemtToEmbedObject(McEmbededBlock embdBlock, VerticalAlignment alignment)
		{
			embdBlock.Alignment = alignment;
			embdBlock.Update();
			Refresh();
			OnTextChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Puts the visible text of the embedded object in its place.
		/// </summary>
		private void extractEmbeddedObject(McEmbededBlock embdBlock)
		{
			int index = Document.Elements.IndexOf(embdBlock);
			if (index < 0) return;
			Document.Elements.RemoveAt(index);
			PrintText text = new PrintText(Document) { Text = embdBlock.ToString() };
			text.TextProperties.CopyFrom(embdBlock.TextProperties);
			Document.Elements.Insert(index, text);
			updateLocations(true);
			Refresh();
			OnTextChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Selects the embedded geometry; its editing is the host's.
		/// </summary>
		private void EditEmbedGeometry(McEmbededBlock embdBlock)
		{
			Caret.SelectEmbeddedObject(embdBlock);
			Refresh();
		}
	}
}
