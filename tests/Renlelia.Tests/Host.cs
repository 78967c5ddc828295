using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Engine;
using Pelvira.Symbols.Tables;
using Xunit;

namespace Renlelia.Tests
{
	/// <summary>renlelia loaded in the host stand-in, with a new drawing.</summary>
	internal static class Host
	{
		public static void Start()
		{
			NativeHost.Start();
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(PlacingService.PlacingService).Assembly.Location));
			Database.Reset();
			DataService.Reset();
			Database.NewDocument("Drawing1.dwg");
		}

		/// <summary>A marker template in the data service: a position note with one leader branch.</summary>
		public static long MarkerTemplate(string text)
		{
			Pelvira.Symbols.McNotePosition note = new Pelvira.Symbols.McNotePosition { FirstLine = text };
			note.Leader.AddSegment(Pelvira.Geometry.Point3d.Origin, Pelvira.Geometry.Point3d.Origin);
			Pelvira.DataServices.Element element = new Pelvira.DataServices.Connection().GetRoot("Markers", true).CreateElement(text, Pelvira.DataServices.DbDataTypes.Markers);
			DataService.FindElement(element.ID).Object = note;
			return element.ID;
		}

		/// <summary>A position marker of the equipment lists in the drawing (a universal marker named ТХ_Позиция) of the category Equipment.</summary>
		public static void PositionMarker(string position, string name, string quantity)
		{
			Pelvira.Symbols.McUMarker marker = new Pelvira.Symbols.McUMarker();
			Assert.True(marker.DbEntity.AddToCurrentDocument());
			marker.DbEntity.ObjectProperties["Name"] = "ТХ_Позиция";
			marker.DbEntity.ObjectProperties["sPosition"] = position;
			marker.DbEntity.ObjectProperties["sName"] = name;
			marker.DbEntity.ObjectProperties["sQuantity"] = quantity;
			marker.DbEntity.ObjectProperties["sCategory"] = "Equipment";
		}

		/// <summary>
		/// A template table of the catalogue with its id (which a program's parameter names, when
		/// one is given): its heading rows, then the rows of markers that are copied for each row written.
		/// </summary>
		public static void TableTemplate(int parameter, long id, params string[][] rows)
		{
			McTable template = new McTable();
			template.Columns.AddRange(0, rows[0].Length);
			template.Rows.AddRange(0, rows.Length);
			for (int r = 0; r < rows.Length; r++)
				for (int c = 0; c < rows[r].Length; c++)
					template[r, c].Value = rows[r][c];
			DataElement stored = DataService.CreateElement(DataService.Root, "Template " + parameter, 0);
			stored.Id = id;
			stored.Object = template;
			if (parameter != 0)
				McParamManager.SetParam(id, parameter);
		}

		/// <summary>The handle of an object as a prompt reads it.</summary>
		public static string Handle(McObjectId id)
		{
			long handle = 0;
			McObjectId document = McObjectId.Null;
			id.ToHandle(ref handle, ref document);
			return handle.ToString("X");
		}

		/// <summary>
		/// Runs a command by name with the typed answers. Each dialog it shows is handed, once
		/// open, to the handler; a dialog that the handler leaves open is closed. Returns what the
		/// host printed; what the handler threw is thrown once the command has ended.
		/// </summary>
		public static string Run(string command, string typed, Action<Form> onForm = null)
		{
			StringWriter output = new StringWriter();
			NativeHost.Output = output;
			NativeHost.Input = new StringReader(typed);
			HashSet<Form> handled = new HashSet<Form>();
			Exception failure = null;
			EventHandler idle = (sender, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && handled.Add(f)).ToList())
				{
					try
					{
						if (onForm != null)
							onForm(form);
					}
					catch (Exception exception)
					{
						failure = failure ?? exception;
					}
					if (!form.IsDisposed && form.Visible && form.DialogResult == DialogResult.None)
						form.Close();
				}
			};
			Application.Idle += idle;
			try
			{
				NativeHost.RunCommand(command);
			}
			finally
			{
				Application.Idle -= idle;
			}
			if (failure != null)
				throw failure;
			return output.ToString();
		}

		/// <summary>Answers a file dialog (the dialog of Mono's WinForms) with a file.</summary>
		public static bool ChooseFile(Form dialog, string path)
		{
			Label label = dialog.Controls.OfType<Label>().FirstOrDefault(l => l.Text == "File name:");
			if (label == null)
				return false;
			dialog.Controls.OfType<ComboBox>().OrderBy(c => Math.Abs(c.Top - label.Top)).First().Text = path;
			dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
			return true;
		}

		/// <summary>The control of a form (at any depth) by its name.</summary>
		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).First();
		}
	}
}
