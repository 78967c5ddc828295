using System;
using System.IO;
using System.Linq;

namespace LorreVan.Tests
{
	/// <summary>The program's data folder (019_Pelvira/Data) and the files the tests write.</summary>
	internal static class Data
	{
		internal static readonly string Repository = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Data).Assembly.Location), ".."));

		/// <summary>The program finds its data one folder above its main assembly's, in Data.</summary>
		internal static void Init()
		{
			AppDomain.CurrentDomain.SetData("MCS_MAIN_ASSEMBLY_PATH", Path.Combine(Repository, "019_Pelvira", "Bins").Replace('/', '\\'));
		}

		internal static string TempFile(string name)
		{
			var dir = Path.Combine(Path.GetTempPath(), "lorrevan-tests");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}

		/// <summary>The data section of an IFC file.</summary>
		internal static string Body(string file)
		{
			var text = File.ReadAllText(file);
			return text.Substring(text.IndexOf("DATA;", StringComparison.Ordinal));
		}
	}
}
