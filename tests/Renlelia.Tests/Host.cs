using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Engine;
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

		/// <summary>The handle of an object as a prompt reads it.</summary>
		public static string Handle(McObjectId id)
		{
			long handle = 0;
			McObjectId document = McObjectId.Null;
			id.ToHandle(ref handle, ref document);
			return handle.ToString("X");
		}

		/// <summary>
		/// Runs a command by name with the typed answers; each form it shows (a dialog) is handed,
		/// once open, to the handler, which closes it. Returns what the host printed.
		/// </summary>
		public static string Run(string command, string typed, Action<Form> onForm = null)
		{
			StringWriter output = new StringWriter();
			NativeHost.Output = output;
			NativeHost.Input = new StringReader(typed);
			EventHandler idle = (sender, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
				{
					if (onForm != null)
						onForm(form);
					if (!form.IsDisposed && form.Visible)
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
			return output.ToString();
		}
	}
}
