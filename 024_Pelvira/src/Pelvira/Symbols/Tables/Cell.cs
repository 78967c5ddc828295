namespace Pelvira.Symbols.Tables
{
	using System;
	using Pelvira.Symbols;
	using Pelvira;
	using Pelvira.Geometry;
	using System.Drawing;
	using Pelvira.Runtime;
	using System.Collections.Generic;
	
	
	//Summary: Cell in Model McTable. 
	public partial class Cell: System.IDisposable
	{
		
		// Summary: SetBorderColor real default value
		public static Color BorderColorDefault = global::Module1.ConvertUIntToColor(4227858432u);
		// Summary: GetBorderColor real inconsistent value
		public static Color BorderColorInconsistent = global::Module1.ConvertUIntToColor(3221225472u);
		/// <summary>
		/// Fill colour value kept as a static field; because it is public and not readonly, any
		/// caller can reassign it for the whole process.
		/// </summary>
		public static Color FillColorNone = global::Module1.ConvertUIntToColor(16711679u);
		/// <summary>
		/// Row and column are fixed at construction, so a Cell keeps pointing at the same indices
		/// even after rows or columns are inserted or removed in the owner table.
		/// </summary>
		internal int ownerRow;
		internal int ownerColumn;
		/// <summary>
		/// Every member forwards to this table; the Cell stores no cell state of its own, so two
		/// Cell instances for the same indices always see the same data.
		/// </summary>
		internal McTable owner;
		//Summary: Creates McTable.Cell object with specified parameters.
		//	Parameters: 
		//	Arg: ownCol
		//		Index of column that contains a new cell.
		//	Arg: ownRow
		//		Index of row that contains a new cell.
		//	Arg: own
		//		Instance of McTable for this cell. Must be valid.
		//	Remarks: 
		//	#The created Cell instance can be used when calling methods Dispose(), Valid and others.
		internal Cell(int ownCol, int ownRow, McTable own)
		{
			// The owner is stored without a null check, so a null table only fails on the first
			// property access.
			ownerRow = ownRow;
			ownerColumn = ownCol;
			owner = own;
		}
		//Summary: The cell value.
		public string Value
		{
			get	{
				// Each read goes to the table, so repeated reads are not cached and reflect later
				// edits made through any other path.
				return owner.GetCellText(ownerRow, ownerColumn);}
			set	{
				
				owner.SetCellText(ownerRow, ownerColumn, value);
				
				
			}
		}
		
		//Summary: The cell formula.
		public string ValueFormula
		{
			get	{
				return owner.GetCellFormula(ownerRow, ownerColumn);}
			set	{
				
				owner.SetCellFormula(ownerRow, ownerColumn, value);
				
				
			}
		}
		
		//Summary: The cell comment.
		public string ValueComment
		{
			get	{
				return owner.GetCellComment(ownerRow, ownerColumn);}
			set	{
				
				owner.SetCellComment(ownerRow, ownerColumn, value);
				
				
			}
		}
		
		//Summary: The cell size.
		public System.Drawing.SizeF Size
		{
			get	{
				
				// Width comes from the column and height from the row, so a merged cell reports
				// only the size of its own row and column, not of the merged area.
				System.Drawing.SizeF size_float0=new System.Drawing.SizeF((float)owner.GetColumnWidth(ownerColumn), (float)owner.GetRowHeight(ownerRow));
				return size_float0;
				
			}
		}
		
		/// <summary>
		/// Zero-based or one-based indexing follows whatever was passed to the constructor; no
		/// conversion is done here.
		/// </summary>
		public int RowIndex
		{
			get	{
				return ownerRow;}
		}
		
		public int ColumnIndex
		{
			get	{
				return ownerColumn;}
		}
		
		//Summary: The cell text horizontal alignment.
		public Pelvira.Geometry.HorizTextAlign HorizontalTextAlign
		{
			get	{
				return owner.GetCellHorizAlign(ownerRow, ownerColumn);}
			set	{
				
				// The table setters take the value first and then row and column, while the text
				// setters take row and column first; keep this order when adding members.
				owner.SetCellHorizAlign(value, ownerRow, ownerColumn);
				
				
			}
		}
		
		//Summary: The cell text vertical algnment.
		public Pelvira.Geometry.VertTextAlign VerticalTextAlign
		{
			get	{
				return owner.GetCellVertAlign(ownerRow, ownerColumn);}
			set	{
				
				owner.SetCellVertAlign(value, ownerRow, ownerColumn);
				
				
			}
		}
		
		//Summary: Behaviour of the text inside the Cell when the width of row is changed
		public HorizontalFitsEnum HorzFits
		{
			get	{
				return owner.GetCellHorzFit(ownerRow, ownerColumn);}
			set	{
				// The value is passed straight through with no range check on the enum.
				owner.SetCellHorzFit(value, ownerRow, ownerColumn);
				
			}
		}
		
		// Summary: Behaviour of the text inside the Cell when the height of row is changed
		public VerticalFitsEnum VertFits
		{
			get	{
				return owner.GetCellVertFit(ownerRow, ownerColumn);}
			set	{owner.SetCellVertFit(value, ownerRow, ownerColumn);}
		}
		
		//Summary: name of textstyle
		public string TextStyle
		{
			get	{
				return owner.GetCellTextStyle(ownerRow, ownerColumn);}
			set	{
				
				owner.SetCellTextStyle(value, ownerRow, ownerColumn);
				
				
			}
		}
		
		//Summary: text size 
		public double TextHeight
		{
			get	{
				return (double)owner.GetCellTextHeight(ownerRow, ownerColumn);}
			// No validation of zero or negative heights happens here; acceptance is left to the
			// table.
			set	{owner.SetCellTextHeight(value, ownerRow, ownerColumn);}
		}
		
		//Summary: Koeff for text width expansion
		public double TextXScale
		{
			get	{
				return (double)owner.GetCellTextScale(ownerRow, ownerColumn);}
			set	{owner.SetCellTextScale(value, ownerRow, ownerColumn);}
		}
		
		public double TextIndent
		{
			get	{
				return (double)owner.GetCellTextIndent(ownerRow, ownerColumn);}
			set	{owner.SetCellTextIndent(value, ownerRow, ownerColumn);}
		}
		
		/// <summary>
		/// Backed by the table's text weight, not a measured width, so it is an integer style value
		/// rather than a length.
		/// </summary>
		public int TextWidth
		{
			get	{
				return owner.GetCellTextWeight(ownerRow, ownerColumn);}
			set	{owner.SetCellTextWeight(value, ownerRow, ownerColumn);}
		}
		
		public System.Drawing.Color TextColor
		{
			get	{
				return owner.GetCellTextColor(ownerRow, ownerColumn);}
			set	{owner.SetCellTextColor(value, ownerRow, ownerColumn);}
		}
		
		public double TextAngle
		{
			get	{
				return (double)owner.GetCellTextAngle(ownerRow, ownerColumn);}
			set	{owner.SetCellTextAngle(value, ownerRow, ownerColumn);}
		}
		
		/// <summary>
		/// Read-only here: there is no matching setter call on the table.
		/// </summary>
		public double TextOblique
		{
			get	{
				return (double)owner.GetCellTextOblique(ownerRow, ownerColumn);}
		}
		
		//Summary: Determines lineweight of the cell border(s)
		//	Parameters: 
		//	Arg: borders
		//		Border(s) to get lineweight. Can be combination of the borders flags.
		//	returns: 
		//	Remarks: 
		//	#The lineweight is returned in lineweight code terms.
		//	#The cell located in another absent row may get incorrect value, but no errors. 
		public int GetBorderLineweight(Pelvira.Symbols.Tables.BorderTypesEnum borders)
		{
			// Uses effective properties, so inherited or merged values are resolved rather than
			// returned as unset.
			return GetBorderLineweight(borders, true);
		}
		
		//Summary: Determines lineweight of the spec. cell border(s)
		//	Parameters: 
		//	Arg: borders
		//		Border(s) to get lineweight. Can be combination of the borders flags.
		//	Arg: Efective
		//		Indicates whether to get efective border properies or specifically this cell's properies. 
		//			Specifying true will cause all properies to be reported in integer form, rather than as NULL (unless such properties are truly indeterminate, 
		//	as may be the case for a cell that spans multiple rows, columns, or both)
		//	returns: 
		//	Remarks: 
		//	#The lineweight is returned in lineweight code terms.
		//	#The cell located in another absent row may get incorrect value, but no errors.
		public int GetBorderLineweight(Pelvira.Symbols.Tables.BorderTypesEnum borders, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool Efective)
		{
			// The spelling of the parameter name is part of the public signature; renaming it
			// breaks callers that use named arguments.
			return owner.GetCellBorderAbs(ownerRow, ownerColumn, borders, Efective);
		}
		
		//Summary: Determines lineweight of the cell border(s)
		//	Parameters: 
		//	Arg: borders
		//		Border(s) to get lineweight. Can be combination of the borders flags.
		//	Arg: lineWeight
		//		Value of new lineweight in _mcLW... notation. 
		//	returns: 
		//	Remarks: 
		//	#The cell located in another absent row may get incorrect value, but no errors.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SetBorderLineweight(Pelvira.Symbols.Tables.BorderTypesEnum borders, int lineWeight)
		{
			return owner.SetCellBorderAbs(borders, ownerRow, ownerColumn, lineWeight);
		}
		
		//Summary: Determines color of the cell border(s)
		//	Parameters: 
		//	Arg: borders
		//		Border(s) to get color. Can be combination of the borders flags.
		//	returns: 
		//	Remarks: 
		//	#If border color is varies than BorderColorInconsistent will be returned. If the border(s) have default color BorderColorDefault value returned.
		public System.Drawing.Color GetBorderColor(Pelvira.Symbols.Tables.BorderTypesEnum borders)
		{
			// Defaults to effective properties, like the lineweight overload.
			return GetBorderColor(borders, true);
		}
		
		//Summary: Determines color of the cell border(s)
		//	Parameters: 
		//	Arg: borders
		//		 Border(s) to get color. Can be combination of the borders flags.
		//	Arg: Efective
		//		Indicates whether to get efective border properies or specifically this cell's properies. 
		//			Specifying true will cause all properies to be reported in integer form, rather than as NULL (unless such properties are truly indeterminate, 
		//	as may be the case for a cell that spans multiple rows, columns, or both)
		//	returns: 
		//	Remarks: 
		//	#If border color is varies than borderColorInconsistent will be returned. If the border(s) have default color borderColorDefault value returned.
		public System.Drawing.Color GetBorderColor(Pelvira.Symbols.Tables.BorderTypesEnum borders, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool Effective)
		{
			return owner.GetCellColorAbs(ownerRow, ownerColumn, borders, Effective);
		}
		
		//Summary: Draws geometry in the cell
		//	Parameters: 
		//	Arg: geoms
		//		Source geometry. Must have several greater zeros size.
		//	Arg: shrink
		//		If the parameter is true than the last cell geometry will removed, else the new geometry will append to exist.
		//	Arg: objectStyle
		//		If true the geometry will get properties of the McTable instance when geometry will attached to the cell (see EntityGeometry.SetLayerStyle and EntityGeometry.SetBlockStyle), else the geometry will get own properties. 
		//	returns: 
		//	Remarks: 
		//	#The algorithm automatically calculates geometry fitting to the cell.
		//	#Parameter objectStyle does not have means when shrink==true.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SetCellGraphics(System.Collections.Generic.ICollection<Pelvira.Geometry.EntityGeometry> geoms, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool shrink, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool objectStyle)
		{
			// The boolean flags are marshalled as one byte each, matching the table's native
			// boolean layout.
			return owner.SetCellGraphics(ownerRow, ownerColumn, geoms, shrink, objectStyle);
		}
		
		//Summary: Draws geometry in the cell
		//	Parameters: 
		//	Arg: geoms
		//		Source geometry. Must have several greater zeros size.
		//	Arg: shrink
		//		If true the last cell geometry will removed, if false the new geometry will append to exists.
		//	returns: 
		//	Remarks: 
		//	#The algorithm automatically calculates geometry fitting to the cell.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SetCellGraphics(System.Collections.Generic.ICollection<Pelvira.Geometry.EntityGeometry> geoms, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool shrink)
		{
			// This overload leaves the object style choice to the table's own default.
			return owner.SetCellGraphics(ownerRow, ownerColumn, geoms, shrink);
		}
		
		//Summary: Determines color of the cell border(s)
		//	Parameters: 
		//	Arg: borders
		//		Border(s) to get color. Can be combination of the borders flags.
		//	Arg: color
		//		New border color.
		//	returns: 
		//	Remarks: 
		//	#If border color is varies than borderColorInconsistent will be returned. If the border(s) have default color borderColorDefault value returned.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SetBorderColor(Pelvira.Symbols.Tables.BorderTypesEnum borders, System.Drawing.Color color)
		{
			// The return value reports whether the table accepted the colour; callers should check
			// it, because an invalid index does not throw here.
			return owner.SetCellColorAbs(ownerRow, ownerColumn, borders, color);
		}
		/// <summary>
		/// The address format is produced entirely by the table.
		/// </summary>
		public string AddressOfCell()
		{
			return owner.AddressOfCell(ownerRow, ownerColumn);
		}
		
		// Summary: returns the ObjectId of the embeded block (if any)
		//	Parameters: 
		//	Arg: row
		//		row number
		//	Arg: col
		//		column of cell
		public McObjectId GetEmbededBlockId(int row, int col)
		{
			// Uses the row and column arguments instead of this cell's own indices, so it can
			// query any cell in the owning table.
			return owner.GetEmbededBlockId(row, col);
		}
		
		// Summary: returns the name of the embeded block or an empty string (if not embeded)
		//	Parameters: 
		//	Arg: row
		//		row number
		//	Arg: col
		//		column
		public string GetEmbededBlockName(int row, int col)
		{
			// Same as above: the indices passed in, not this cell's, select the cell.
			return owner.GetEmbededBlockName(row, col);
		}
		
		// Summary: returns the file name of the embeded block or an empty string (if not embeded)
		//	Parameters: 
		//	Arg: row
		//		row number
		//	Arg: col
		//		column
		public string GetEmbededBlockFileName(int row, int col)
		{
			// Same as above: the indices passed in, not this cell's, select the cell.
			return owner.GetEmbededBlockFileName(row, col);
		}
		
		//Summary: Embedes block into the cell
		//	Parameters: 
		//	Arg: Id
		//		Id of the block. 
		//	returns: 
		//	Remarks: 
		//	#Method does not check existence of block. If block deleted then embedded block will deleted too.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool EmbedBlock(Pelvira.McObjectId Id)
		{
			return owner.SetCellBlockAbs(ownerRow, ownerColumn, Id);
		}
		
		//Summary: Embedes block into the cell
		//	Parameters: 
		//	Arg: name
		//		name of the block
		//	returns: true on success
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool EmbedBlock(string name)
		{
			// An empty file name means the block is looked up only among blocks already loaded.
			return owner.SetCellBlockAbs(ownerRow, ownerColumn, name, string.Empty);
		}
		
		//Summary: Embedes block into the cell
		//	Parameters: 
		//	Arg: name
		//		block name
		//	Arg: fileName
		//		file name the block should be loaded from if not already loaded
		//	returns: true on success
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool EmbedBlock(string name, string fileName)
		{
			return owner.SetCellBlockAbs(ownerRow, ownerColumn, name, fileName);
		}
		
		/// <summary>
		/// Compare against FillColorNone to detect an unfilled cell.
		/// </summary>
		public System.Drawing.Color FillColor
		{
			get	{
				return owner.GetCellFillColor(ownerRow, ownerColumn);}
			set	{owner.SetCellFillColor(ownerRow, ownerColumn, value);}
		}
		
		public CellFormatEnum Type
		{
			get	{
				return owner.GetCellType(ownerRow, ownerColumn);}
			set	{owner.SetCellType(ownerRow, ownerColumn, value);}
		}
		
		public CellPrecisionEnum Precision
		{
			get	{
				return owner.GetCellPrecision(ownerRow, ownerColumn);}
			set	{owner.SetCellPrecision(ownerRow, ownerColumn, value);}
		}
		
		/// <summary>
		/// Boolean properties use one-byte marshalling on both get and set to match the native
		/// interface.
		/// </summary>
		public bool Zeros
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get	{
				return owner.GetCellZeros(ownerRow, ownerColumn);}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set	{owner.SetCellZeros(ownerRow, ownerColumn, value);}
		}
		
		public bool Enabled
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get	{
				return owner.GetCellEnabled(ownerRow, ownerColumn);}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set	{owner.SetCellEnabled(ownerRow, ownerColumn, value);}
		}
		
		/// <summary>
		/// Read-only from this API; there is no setter that forwards to the table.
		/// </summary>
		public bool ReadOnly
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get	{
				return owner.GetCellReadOnly(ownerRow, ownerColumn);}
		}
		
		public bool Wipeout
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get	{
				return owner.GetCellWipeout(ownerRow, ownerColumn);}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set	{owner.SetCellWipeout(ownerRow, ownerColumn, value);}
		}
		
		//Summary: Resets the cell to the default state
		//	returns: True on success.
		//	Remarks: 
		//	#This method affects merged cells as well as top left cell of merged cells rectangle (no matter of check "this" instance).
		//	#The method resets all properties that can be reseted except cell geometry. To remove geometry McTable.Cell.SetCellGraphics must be called.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool Reset()
		{
			// Graphics survive a reset; clear them separately with SetCellGraphics.
			return owner.ResetCell(ownerRow, ownerColumn);
		}
		
		/// <summary>
		/// Marker identifying this cell in graphics selection; the table defines its meaning.
		/// </summary>
		public int GSMarker
		{
			get	{
				return owner.GetGSMarkerOfCell(ownerRow, ownerColumn);}
		}
		
		/// <summary>
		/// Integer rectangle, so fractional table coordinates are rounded or truncated by the table
		/// call.
		/// </summary>
		public System.Drawing.Rectangle Rect
		{
			get	{
				return owner.GetCellRectAbs(ownerRow, ownerColumn);}
		}
		
		// Summary: internal (not part of API)
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
		}
	
		/// <summary>
		/// The disposing overload is empty, so disposing releases nothing and leaves the owner
		/// table untouched.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
