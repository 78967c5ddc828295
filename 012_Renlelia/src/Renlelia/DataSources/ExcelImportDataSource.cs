/*
 * Imports a range of an Excel worksheet as a SimpleDataSource. When the source is attached to a
 * table element, it copies the range's merged-cell layout and its horizontal and vertical
 * alignment into that table. It also swaps the inherited configuration feature for one that offers
 * an Excel-specific configuration control.
 */
using System;
using Renlelia.DataSources;
using Microsoft.Office.Interop.Excel;
using excel = Microsoft.Office.Interop.Excel;

namespace Renlelia.DataSources
{
    [Serializable]
	public class ExcelImportDataSource : SimpleDataSource
	{
		/// <summary>
		/// Not serialized, so a deserialized source has no range and OnAttached does nothing.
		/// </summary>
		[NonSerialized]
		internal excel.Range _SourceRange;



		public override Features.DataSourceFeature[] Features
		{
			get
			{
				var fs = base.Features;
				// Each ConfigurationFeature entry of the base array is replaced in place with a
				// Configurator targeting this source.
				for (int i = 0; i < fs.Length; i++)
					if (fs[i] is Features.ConfigurationFeature)
						fs[i] = new Configurator(this);
				return fs;
			}
		}

		protected override void OnAttached(IDataSourceConsumer consumer)
		{
			if (_SourceRange != null && consumer is Entities.Table.TableElement)
			{
				int n = _SourceRange.Rows.Count;
				int m = _SourceRange.Columns.Count;
				for (int i = 0; i < n; i++)
				{
					for (int j = 0; j < m; j++)
					{
						// Excel ranges are 1-based, while table cells are 0-based.
						var cell = _SourceRange[i + 1, j + 1] as excel.Range;
						var ma = cell.MergeArea;
						// Only the top-left cell of a merge area applies the span and formatting.
						// For example, if B2:C2 is merged in a range starting at B2, then (0,0)
						// calls MergeCells(0,0,2,1) and C2 is skipped. An unmerged cell is its own
						// 1x1 area.
						if (ma.Row == cell.Row && ma.Column == cell.Column)
						{
							(consumer as Entities.Table.TableElement).MergeCells(i, j, ma.Columns.Count, ma.Rows.Count);
							// Alignments other than the three listed leave the table cell's format
							// unchanged.
							switch ((XlHAlign)cell.HorizontalAlignment)
							{
								case excel.XlHAlign.xlHAlignRight:
									(consumer as Entities.Table.TableElement).Cells[i, j].Format.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Right;
									break;
								case excel.XlHAlign.xlHAlignLeft:
									(consumer as Entities.Table.TableElement).Cells[i, j].Format.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Left;
									break;
								case excel.XlHAlign.xlHAlignCenter:
									(consumer as Entities.Table.TableElement).Cells[i, j].Format.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Center;
									break; 
							}
							switch ((XlVAlign)cell.VerticalAlignment)
							{
								case excel.XlVAlign.xlVAlignTop:
									(consumer as Entities.Table.TableElement).Cells[i, j].Format.VerticalAlignment = Pelvira.Text.VerticalAlignment.Top;
									break;
								case excel.XlVAlign.xlVAlignCenter:
									(consumer as Entities.Table.TableElement).Cells[i, j].Format.VerticalAlignment = Pelvira.Text.VerticalAlignment.Center;
									break;
								case excel.XlVAlign.xlVAlignBottom:
									(consumer as Entities.Table.TableElement).Cells[i, j].Format.VerticalAlignment = Pelvira.Text.VerticalAlignment.Bottom;
									break; 
							}
						}
					}
				}
			}
		}

		[Serializable]
		class Configurator : Features.ConfigurationFeature
		{
			public override string Name
			{
				get { return "Excel import configuration"; }
			}

			public override Features.IConfigurationControl ConfigurationControl
			{
				get { return new ExcelImportDataSourceConfigurator(this.Target as ExcelImportDataSource); }
			}

			public Configurator(DataSource parent)
				: base(parent)
			{ }
		}
	}
}
