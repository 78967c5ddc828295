using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestSQL;

namespace TestSQL.Tests
{
	// Form1 as Program creates it, shown, in a working folder of its own that holds what the program
	// finds beside it (sql/, UnionBase.sqlite); its controls and handlers reached by their names.
	sealed class Driven : IDisposable
	{
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "testsql-" + Guid.NewGuid().ToString("N"));
		public readonly Form1 Form;
		// the texts of the message boxes that the form showed (each closed at once)
		public readonly List<string> Messages = new List<string>();
		readonly string previous = Environment.CurrentDirectory;

		public Driven()
		{
			var bin = Path.GetDirectoryName(typeof(Form1).Assembly.Location);
			Directory.CreateDirectory(Path.Combine(Folder, "sql"));
			foreach (var file in Directory.GetFiles(Path.Combine(bin, "sql")))
				File.Copy(file, Path.Combine(Folder, "sql", Path.GetFileName(file)));
			File.Copy(Path.Combine(bin, "UnionBase.sqlite"), Path.Combine(Folder, "UnionBase.sqlite"));
			Environment.CurrentDirectory = Folder;
			Form = new Form1();
			Form.Show();
		}

		public T Get<T>(string name) => (T)typeof(Form1).GetField(name, all).GetValue(Form);

		public void Set(string name, object value) => typeof(Form1).GetField(name, all).SetValue(Form, value);

		public object Call(string name, params object[] arguments) => typeof(Form1).GetMethod(name, all).Invoke(Form, arguments);

		// Runs a handler of the form; a message box that it opens is read and closed, a folder dialog
		// is answered with the folder given.
		public void Click(string handler, EventArgs e = null, string folder = null)
		{
			var box = typeof(MessageBox).GetNestedType("MessageBoxForm", all);
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (sender, args) =>
				{
					foreach (var open in Application.OpenForms.Cast<Form>().Where(form => form.GetType() == box).ToList())
					{
						Messages.Add((string)box.GetField("msgbox_text", all).GetValue(open));
						open.Close();
					}
					foreach (var tree in Application.OpenForms.Cast<Form>().SelectMany(form => form.Controls.OfType<TreeView>()).Where(tree => tree.GetType().Name == "FolderBrowserTreeView").ToList())
					{
						var dialog = tree.GetType().GetField("parentDialog", all).GetValue(tree);
						dialog.GetType().GetField("selectedPath", all).SetValue(dialog, folder);
						((Button)dialog.GetType().GetField("okButton", all).GetValue(dialog)).PerformClick();
					}
				};
				timer.Start();
				Call(handler, Form, e ?? EventArgs.Empty);
			}
		}

		public void Text(string control, string text) => Get<Control>(control).Text = text;

		public void Choose(string combo, int index) => Get<ComboBox>(combo).SelectedIndex = index;

		public void Check(string radio) => Get<RadioButton>(radio).Checked = true;

		// A base of resources (table R) in the working folder, chosen as base 1 or 2.
		public string Base(string name, bool second, params object[][] rows)
		{
			var path = Path.Combine(Folder, name + ".sqlite");
			using (var connection = new SQLiteConnection($"Data Source={path}"))
			{
				connection.Open();
				new SQLiteCommand("create table R(Raw_Tex_ID integer, Name, Comment, File, Y_24, YD_24, Views, Only3D, Label, Label_U, English, Russian)", connection).ExecuteNonQuery();
				foreach (var row in rows)
				{
					var insert = new SQLiteCommand("insert into R(Raw_Tex_ID, Name, File, Y_24, YD_24, Views, Only3D) values (@0, @1, @2, @3, @4, @5, @6)", connection);
					for (int i = 0; i < row.Length; i++)
						insert.Parameters.AddWithValue("@" + i, row[i]);
					insert.ExecuteNonQuery();
				}
			}
			ChooseBase(path, second);
			return path;
		}

		public void ChooseBase(string path, bool second)
		{
			Set(second ? "basefilename1" : "basefilename", path);
			Text(second ? "txtUnion" : "txtBase", path);
		}

		// Runs the "Запустить" button with the output folder out/.
		public void Run()
		{
			Directory.CreateDirectory(Path.Combine(Folder, "out"));
			Text("txtFolder", Path.Combine(Folder, "out"));
			Click("btnTestRun_Click");
		}

		// The files of the resources that a script of out/ copies.
		public string[] Copies(string script) =>
			File.ReadAllLines(Path.Combine(Folder, "out", script + ".cmd")).Where(line => line.StartsWith("copy")).Select(line => line.Split('"')[1]).ToArray();

		public void Dispose()
		{
			Form.Dispose();
			Environment.CurrentDirectory = previous;
			Directory.Delete(Folder, true);
		}
	}
}
