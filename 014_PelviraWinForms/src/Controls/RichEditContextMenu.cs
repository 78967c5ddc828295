/*
 * Builds the context menus of a rich-text edit control and a clipboard payload type.
 * RichEditContextMenu creates every item first and then places only the groups its constructor
 * flags ask for, always in the same order: caller items, editing commands, symbols with brackets
 * and fraction size, and the search submenu last. RichEditGeometryObjectContextMenu builds a fixed
 * menu for an embedded object, taking its enabled and checked states from the constructor
 * arguments. RichEditTextFormat carries an RTF string as one serializable object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira.Text;

namespace Pelvira.WinForms.Controls
{
	/// <summary>
	/// An item of the caller's part of the RichEdit context menu.
	/// </summary>
	public abstract class RichEditContextMenuElement
	{
		/// <summary>
		/// The RichEditContextMenu constructor calls this once for each element and adds the result
		/// straight to its strip, so the returned item's position follows the caller's list order.
		/// </summary>
		public abstract ToolStripItem GetMenuItem();
	}

	/// <summary>
	/// The context menu of the RichEdit: editing, symbols, brackets, fraction size and the
	/// normative-documents search; the RichEdit binds the items' clicks.
	/// </summary>
	public class RichEditContextMenu
	{
		/// <summary>
		/// Created in the constructor. It holds only the groups that were requested, although every
		/// item property is created.
		/// </summary>
		public ContextMenuStrip MainMenuStrip { get; private set; }

		/// <summary>
		/// Each item below is created in the constructor whatever the flags are, so none of them is
		/// null. An item whose group was not requested still exists but has no place in
		/// MainMenuStrip.
		/// </summary>
		public ToolStripMenuItem CutToolStripMenuItem { get; private set; }
		public ToolStripMenuItem CopyToolStripMenuItem { get; private set; }
		public ToolStripMenuItem PasteToolStripMenuItem { get; private set; }
		public ToolStripMenuItem DeleteToolStripMenuItem { get; private set; }
		public ToolStripMenuItem SelectAllToolStripMenuItem { get; private set; }
		public ToolStripMenuItem InsertBigBracketsMenuItem { get; private set; }
		public ToolStripMenuItem FractionSizeDefaultMenuItem { get; private set; }
		public ToolStripMenuItem FractionSizeBasicMenuItem { get; private set; }
		public ToolStripMenuItem FractionSizeOneStepLessMenuItem { get; private set; }
		public ToolStripMenuItem SymbolTableMenuItem { get; private set; }
		public ToolStripMenuItem SymbolToleranceMMenuItem { get; private set; }
		public ToolStripMenuItem SymbolTolerancePMenuItem { get; private set; }
		public ToolStripMenuItem SymbolDiameterMenuItem { get; private set; }
		public ToolStripMenuItem SymbolDegreeMenuItem { get; private set; }
		public ToolStripMenuItem SymbolPlusMinusMenuItem { get; private set; }
		public ToolStripMenuItem SymbolParagraphMenuItem { get; private set; }
		public ToolStripMenuItem SymbolOpenBracketMenuItem { get; private set; }
		public ToolStripMenuItem SymbolCloseBracketMenuItem { get; private set; }
		public ToolStripMenuItem SymbolNumberMenuItem { get; private set; }
		public ToolStripMenuItem SymbolGradientLeftMenuItem { get; private set; }
		public ToolStripMenuItem SymbolGradientRightMenuItem { get; private set; }
		public ToolStripMenuItem SymbolTaperLeftMenuItem { get; private set; }
		public ToolStripMenuItem SymbolTaperRightMenuItem { get; private set; }
		public ToolStripMenuItem NormaCSSearchToolStripMenuItem { get; private set; }
		public ToolStripMenuItem NormaCSSymbolToolStripMenuItem { get; private set; }
		public ToolStripMenuItem NormaCSTitleToolStripMenuItem { get; private set; }
		public ToolStripMenuItem NormaCSTextToolStripMenuItem { get; private set; }

		/// <summary>
		/// The fraction size checked in the menu.
		/// </summary>
		public RichEdit.FractionTextSize FractionSize
		{
			// Basic takes priority over OneStepLess. If neither is checked, the result is Default
			// even when Default itself is unchecked; for example, with Basic and OneStepLess both
			// checked it gives Basic.
			get
			{
				return FractionSizeBasicMenuItem.Checked ? RichEdit.FractionTextSize.Basic
					: FractionSizeOneStepLessMenuItem.Checked ? RichEdit.FractionTextSize.OneStepLess : RichEdit.FractionTextSize.Default;
			}
			// Writes all three Checked flags, so a defined value leaves exactly one checked. A
			// value outside the three clears all of them, which the getter then reads back as
			// Default. The items do not set CheckOnClick, so a click alone does not move the
			// check.
			set
			{
				FractionSizeDefaultMenuItem.Checked = value == RichEdit.FractionTextSize.Default;
				FractionSizeBasicMenuItem.Checked = value == RichEdit.FractionTextSize.Basic;
				FractionSizeOneStepLessMenuItem.Checked = value == RichEdit.FractionTextSize.OneStepLess;
			}
		}

		/// <param name="commList">The caller's items, put first; may be null.</param>
		/// <param name="initBaseComs">The standard editing items are added.</param>
		/// <param name="initSymbols">The symbol, bracket and fraction items are added.</param>
		public RichEditContextMenu(List<RichEditContextMenuElement> commList, bool initBaseComs, bool initSymbols)
		{
			// Every item is created before any placement, so the public properties are valid even
			// when both flags are false.
			MainMenuStrip = new ContextMenuStrip();
			CutToolStripMenuItem = new ToolStripMenuItem(RichEditResources.Cut);
			CopyToolStripMenuItem = new ToolStripMenuItem(RichEditResources.Copy);
			PasteToolStripMenuItem = new ToolStripMenuItem(RichEditResources.Paste);
			DeleteToolStripMenuItem = new ToolStripMenuItem(RichEditResources.Delete);
			SelectAllToolStripMenuItem = new ToolStripMenuItem(RichEditResources.SelectAll);
			InsertBigBracketsMenuItem = new ToolStripMenuItem(RichEditResources.InsertBigBrackets);
			FractionSizeDefaultMenuItem = new ToolStripMenuItem(RichEditResources.FractionSizeDefault);
			FractionSizeBasicMenuItem = new ToolStripMenuItem(RichEditResources.FractionSizeBasic);
			FractionSizeOneStepLessMenuItem = new ToolStripMenuItem(RichEditResources.FractionSizeOneStepLess);
			SymbolTableMenuItem = new ToolStripMenuItem(RichEditResources.SymbolsTable);
			SymbolToleranceMMenuItem = new ToolStripMenuItem(RichEditResources.DependentTolerance);
			SymbolTolerancePMenuItem = new ToolStripMenuItem(RichEditResources.ExtendedToleranceRange);
			SymbolDiameterMenuItem = new ToolStripMenuItem(RichEditResources.Diameter);
			SymbolDegreeMenuItem = new ToolStripMenuItem(RichEditResources.Degree);
			SymbolPlusMinusMenuItem = new ToolStripMenuItem(RichEditResources.PlusMinus);
			SymbolParagraphMenuItem = new ToolStripMenuItem(RichEditResources.Paragraph);
			SymbolOpenBracketMenuItem = new ToolStripMenuItem(RichEditResources.OpenBrackets);
			SymbolCloseBracketMenuItem = new ToolStripMenuItem(RichEditResources.CloseBracket);
			SymbolNumberMenuItem = new ToolStripMenuItem(RichEditResources.Number);
			SymbolGradientLeftMenuItem = new ToolStripMenuItem(RichEditResources.LeftInclination);
			SymbolGradientRightMenuItem = new ToolStripMenuItem(RichEditResources.RightInclination);
			SymbolTaperLeftMenuItem = new ToolStripMenuItem(RichEditResources.LeftTaper);
			SymbolTaperRightMenuItem = new ToolStripMenuItem(RichEditResources.RightTaper);
			NormaCSSearchToolStripMenuItem = new ToolStripMenuItem(RichEditResources.NormaCSSearch);
			NormaCSSymbolToolStripMenuItem = new ToolStripMenuItem(RichEditResources.NormaCSSymbolsSearch);
			NormaCSTitleToolStripMenuItem = new ToolStripMenuItem(RichEditResources.NormaCSTitlesSearch);
			NormaCSTextToolStripMenuItem = new ToolStripMenuItem(RichEditResources.NormaCSTextSeacrch);

			// The caller's items come first, in list order. A null list adds nothing.
			if (commList != null)
			{
				foreach (RichEditContextMenuElement element in commList)
					MainMenuStrip.Items.Add(element.GetMenuItem());
				// A separator is added only when there are caller items and at least one more
				// group follows, so an empty list or a menu made only of caller items gets no
				// separator.
				if (commList.Count > 0 && (initBaseComs || initSymbols))
					MainMenuStrip.Items.Add(new ToolStripSeparator());
			}
			if (initBaseComs)
			{
				// The editing group. Select all is split from the clipboard commands by its own
				// separator.
				MainMenuStrip.Items.AddRange(new ToolStripItem[] { CutToolStripMenuItem, CopyToolStripMenuItem, PasteToolStripMenuItem, DeleteToolStripMenuItem, new ToolStripSeparator(), SelectAllToolStripMenuItem });
			}
			// This group opens with a separator, so it is set apart from whatever was placed
			// before it.
			if (initSymbols)
			{
				ToolStripMenuItem symbols = new ToolStripMenuItem(RichEditResources.Symbol);
				// The submenu order (diameter, degree, plus-minus, and so on) differs from the
				// property order. The symbol table goes last, after a separator.
				symbols.DropDownItems.AddRange(new ToolStripItem[] { SymbolDiameterMenuItem, SymbolDegreeMenuItem, SymbolPlusMinusMenuItem, SymbolParagraphMenuItem, SymbolNumberMenuItem, SymbolOpenBracketMenuItem, SymbolCloseBracketMenuItem, SymbolToleranceMMenuItem, SymbolTolerancePMenuItem, SymbolGradientLeftMenuItem, SymbolGradientRightMenuItem, SymbolTaperLeftMenuItem, SymbolTaperRightMenuItem, new ToolStripSeparator(), SymbolTableMenuItem });
				ToolStripMenuItem fractions = new ToolStripMenuItem(RichEditResources.FractionTextSize);
				fractions.DropDownItems.AddRange(new ToolStripItem[] { FractionSizeDefaultMenuItem, FractionSizeBasicMenuItem, FractionSizeOneStepLessMenuItem });
				MainMenuStrip.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), symbols, InsertBigBracketsMenuItem, fractions });
			}
			// The search submenu depends on initBaseComs, not initSymbols. It is added after the
			// symbols block, so with both flags set it is the last group.
			if (initBaseComs)
			{
				// Each construction fills the dropdown of its own new search item, so its three
				// entries are added only once.
				NormaCSSearchToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { NormaCSSymbolToolStripMenuItem, NormaCSTitleToolStripMenuItem, NormaCSTextToolStripMenuItem });
				MainMenuStrip.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), NormaCSSearchToolStripMenuItem });
			}
		}
	}

	/// <summary>
	/// The context menu of an embedded geometry object.
	/// </summary>
	public class RichEditGeometryObjectContextMenu
	{
		public ContextMenuStrip MainMenuStrip { get; private set; }
		public ToolStripMenuItem EditObjectToolStripMenuItem { get; private set; }
		public ToolStripMenuItem FitInRowToolStripMenuItem { get; private set; }
		public ToolStripMenuItem UseOriginalStyleMenuItem { get; private set; }
		public ToolStripMenuItem ExtractObjectToolStripMenuItem { get; private set; }
		public ToolStripMenuItem AlignBottomToolStripRadioButtonMenuItem { get; private set; }
		public ToolStripMenuItem AlignCenterToolStripRadioButtonMenuItem { get; private set; }
		public ToolStripMenuItem AlignTopToolStripRadioButtonMenuItem { get; private set; }
		public ToolStripMenuItem DeleteObjectToolStripMenuItem { get; private set; }

		/// <param name="hasClassInfo">The object can be edited.</param>
		public RichEditGeometryObjectContextMenu(bool hasClassInfo, bool isZoomed, bool isOwnStyle, VerticalAlignment alignment)
		{
			MainMenuStrip = new ContextMenuStrip();
			// Without class info the edit item is still shown, but it is disabled.
			EditObjectToolStripMenuItem = new ToolStripMenuItem(RichEditResources.EditObject) { Enabled = hasClassInfo };
			// CheckOnClick lets a click toggle the check by itself, so the owner can read Checked
			// after a click. Use original style works the same way.
			FitInRowToolStripMenuItem = new ToolStripMenuItem(RichEditResources.FitInRow) { CheckOnClick = true, Checked = isZoomed };
			UseOriginalStyleMenuItem = new ToolStripMenuItem(RichEditResources.UseOriginalGeomStyle) { CheckOnClick = true, Checked = isOwnStyle };
			ExtractObjectToolStripMenuItem = new ToolStripMenuItem(RichEditResources.ExtractObject);
			// The three alignment items do not use CheckOnClick. Only the item that matches
			// alignment starts checked; a value that matches none leaves all three unchecked.
			// Clicking does not move the check.
			AlignBottomToolStripRadioButtonMenuItem = new ToolStripMenuItem(RichEditResources.AlignGeomBottom) { Checked = alignment == VerticalAlignment.Bottom };
			AlignCenterToolStripRadioButtonMenuItem = new ToolStripMenuItem(RichEditResources.AlignGeomCenter) { Checked = alignment == VerticalAlignment.Center };
			AlignTopToolStripRadioButtonMenuItem = new ToolStripMenuItem(RichEditResources.AlignGeomTop) { Checked = alignment == VerticalAlignment.Top };
			DeleteObjectToolStripMenuItem = new ToolStripMenuItem(RichEditResources.DeleteEmbd);
			ToolStripMenuItem geometry = new ToolStripMenuItem(RichEditResources.Geometry);
			// The submenu lists Top, Center, Bottom, which is the reverse of the order in which
			// the items are created.
			geometry.DropDownItems.AddRange(new ToolStripItem[] { AlignTopToolStripRadioButtonMenuItem, AlignCenterToolStripRadioButtonMenuItem, AlignBottomToolStripRadioButtonMenuItem });
			// The separator splits the edit and state items from the extract and delete actions.
			MainMenuStrip.Items.AddRange(new ToolStripItem[] { EditObjectToolStripMenuItem, FitInRowToolStripMenuItem, UseOriginalStyleMenuItem, geometry, new ToolStripSeparator(), ExtractObjectToolStripMenuItem, DeleteObjectToolStripMenuItem });
		}
	}

	/// <summary>
	/// The RichEdit's own clipboard format: its RTF as it is.
	/// </summary>
	[Serializable]
	public class RichEditTextFormat
	{
		/// <summary>
		/// Holds the string exactly as it was passed to the constructor. The Serializable attribute
		/// lets the clipboard serialize an instance together with this value.
		/// </summary>
		public string Content { get; set; }

		public RichEditTextFormat(string content)
		{
			Content = content;
		}
	}
}
