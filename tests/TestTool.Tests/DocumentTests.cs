/*
 * Runs TestTool's document commands in the host: closing all or the active drawing, saving and
 * reopening, setting an option by number, running a shell command and acting on windows.
 */
using System.IO;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Xunit;

namespace TestTool.Tests
{
	[Collection("host")]
	public class DocumentTests : Host
	{
		[Fact]
		public void CloseAllLeavesOneNewDrawingWhichCloseActiveCloses()
		{
			McDocument first = McDocumentsManager.GetActiveDoc();
			McDocument second = McDocumentsManager.CreateDocument();
			Run("T_CLOSEALL");
			McDocument left = Assert.Single(McDocumentsManager.GetDocuments());
			// The one document left is a new drawing, neither of those open before.
			Assert.NotEqual(first.ID, left.ID);
			Assert.NotEqual(second.ID, left.ID);
			Run("T_CLOSEACTIVE");
			Assert.Empty(McDocumentsManager.GetDocuments());
		}

		[Fact]
		public void DrawingIsSavedAsAFileThatOpens()
		{
			McObjectId id = AddPoint(0, 0);
			string file = Path.Combine(Folder, "saved.dwg");
			File.Delete(file);
			Run("T_SAVE", file);
			// The saved file starts with the point's handle in hex, without its 0x prefix,
			// followed by a space.
			Assert.StartsWith(Hex(id).Substring(2) + " ", File.ReadAllText(file));
			Assert.Contains("TESTSUCCES", Run("T_OPEN", file));
			Assert.Equal(file, McDocumentsManager.GetActiveDoc().Path);
			// Opening adds a document beside the current one rather than replacing it.
			Assert.Equal(2, McDocumentsManager.GetDocuments().Count);
		}

		[Fact]
		public void OptionIsSetById()
		{
			Run("T_SETOPTION", "1054", "true");
			Assert.True(McParamManager.GetBoolParam(1054));
		}

		[Fact]
		public void ExecRunsTheCommandProcessorAndTempFileIsDeleted()
		{
			string file = Path.Combine(Path.GetTempPath(), "TestTool.Tests.exec");
			File.Delete(file);
			// The answer is run as a shell command line, so its redirection writes the file.
			Run("T_EXEC", "echo done > " + file);
			Assert.Equal("done", File.ReadAllText(file).Trim());
			// Only the file name is given, and the command finds it in the temporary folder.
			Run("T_DELETE_TEMP_FILE", "TestTool.Tests.exec");
			Assert.False(File.Exists(file));
		}

		[Fact]
		public void WindowActionFindsNoDialogInTheConsoleHost()
		{
			Assert.Contains("No window \"Редактировать размер\"", Run("T_WINACTION", "Редактировать размер/#32770/0/go>ОК/Button/0/bc0"));
		}
	}
}
