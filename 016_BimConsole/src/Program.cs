/*
 * Command-line client that reads its keys, connects to a server through Gate and runs up to three
 * jobs on one connection in a fixed order: execute a JSON script, check a model against rules,
 * fetch a rules template. Main parses the arguments into local paths and one static pipe handle,
 * then calls each job whose inputs are present and disconnects after all of them, whatever their
 * results. The pipe handle is the only state shared between parsing and the jobs; when it is set,
 * the script and check jobs pass a callback that writes progress text into that pipe.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Text;
using Pelvira.Bim;
using Pelvira;

namespace BimConsole
{
	class Program
	{
		/// <summary>
		/// Native write used only by ExecuteScriptCallback to push UTF-16 text into the inherited
		/// pipe handle.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool WriteFile(IntPtr handle, byte[] buffer, uint count, ref uint written, IntPtr lpOverlapped);


		/// <summary>
		/// Each key is matched as a prefix of an argument and its value is the rest of that
		/// argument, so "/json:a.json" yields "a.json"; if a key is repeated, the last occurrence
		/// wins.
		/// </summary>
		static string ssKeyHost			= "/host:";
		static string ssKeyJson			= "/json:";
		static string ssKeyWritePipe	= "/hWritePipe:";
		static string ssKeyLayers		= "/layers:";
		/// <summary>
		/// Takes no value; it is scanned before anything else so that logging is switched off
		/// before the first message.
		/// </summary>
		static string ssKeyLogOff		= "/logoff";

		/// <summary>
		/// A model check runs only when all three of these keys are given; with one or two of them
		/// the check is quietly skipped.
		/// </summary>
		static string ssKeyCheckModel	= "/checkModel:";
		static string ssKeyCheckRules	= "/checkRules:";
		static string ssKeyCheckReport	= "/checkReport:";

		static string ssKeyGetCheckRules = "/getCheckRules:";

		/// <summary>
		/// Zero means no pipe; it stays zero when the /hWritePipe: value is not an integer, and
		/// then no progress callback is created.
		/// </summary>
		static IntPtr _handleWritePipe = IntPtr.Zero;


		static void Main(string[] args)
		{
			// Проверяем /logoff
			foreach (string sCommandLine in args)
				if (sCommandLine.StartsWith(ssKeyLogOff))
					{ Log.Off(); break; }

			// Если строка команд пуста - печатаем ключи
			if (args.Count() == 0)
				{
					// Usage printed when there are no arguments at all; unknown arguments are
					// otherwise ignored without a message.
					Console.WriteLine("McBimConsole commands:");
					Console.WriteLine(string.Format("\t {0}127.0.0.1[:5150]", ssKeyHost));
					Console.WriteLine(string.Format("\t {0}hostname[:5150]", ssKeyHost));
					Console.WriteLine(string.Format("\t {0}\"path_to_ScriptFile.json\"", ssKeyJson));
					Console.WriteLine(string.Format("\t {0}\"path_to_CheckModelFile.json\"", ssKeyCheckModel));
					Console.WriteLine(string.Format("\t {0}\"path_to_CheckRulesFile.json\"", ssKeyCheckRules));
					Console.WriteLine(string.Format("\t {0}\"path_to_CheckReportFile.json\"", ssKeyCheckReport));
					Console.WriteLine(string.Format("\t {0}\"path_to_CheckRulesTemplateFile.json\"", ssKeyGetCheckRules));
					Log.ErrorMessage("Invalid run parameters. Look console output for help.");
					return;
				}

			// Запускаемся
			Log.Message("McBimConsole started.");

			// Разбираем параметры
			string sHost			= "";
			string sJsonFilePath	= "";
			string sLayersPath		= "";
			int    nPort			= 5150;

			string sCheckModelFilePath	= "";
			string sCheckRulesFilePath	= "";
			string sCheckReportFilePath	= "";

			string sCheckRulesTemplateFilePath = "";

			// Проходим по параметрам
			foreach (string sParam in args)
				{
					// Хост
					if (sParam.StartsWith(ssKeyHost))
						{ sHost = sParam.Remove(0, ssKeyHost.Length); continue; }

					// JSON
					if (sParam.StartsWith(ssKeyJson))
						{ sJsonFilePath = sParam.Remove(0, ssKeyJson.Length); continue; }

					// Pipe
					if (sParam.StartsWith(ssKeyWritePipe))
						{
							string sValue = sParam.Remove(0, ssKeyWritePipe.Length);
							int nValue = 0;
							// The handle arrives as a decimal number, for example
							// "/hWritePipe:1234" gives handle 1234.
							if (int.TryParse(sValue, out nValue))
								_handleWritePipe = (IntPtr)nValue;
							continue;
						}

					// Слои
					if (sParam.StartsWith(ssKeyLayers))
						{
							sLayersPath = sParam.Remove(0, ssKeyLayers.Length);
							continue;
						}

					// CheckModel
					if (sParam.StartsWith(ssKeyCheckModel))
						{
							sCheckModelFilePath = sParam.Remove(0, ssKeyCheckModel.Length);
							continue;
						}

					// CheckRules
					if (sParam.StartsWith(ssKeyCheckRules))
						{
							sCheckRulesFilePath = sParam.Remove(0, ssKeyCheckRules.Length);
							continue;
						}

					// CheckReport
					if (sParam.StartsWith(ssKeyCheckReport))
						{
							sCheckReportFilePath = sParam.Remove(0, ssKeyCheckReport.Length);
							continue;
						}

					// CheckRulesTemplate
					if (sParam.StartsWith(ssKeyGetCheckRules))
						{
							sCheckRulesTemplateFilePath = sParam.Remove(0, ssKeyGetCheckRules.Length);
							continue;
						}
				}

			// В случае /host: без порта, сохраняем ранее определенный порт
			bool bHostHasPort = (!string.IsNullOrEmpty(sHost) && sHost.LastIndexOf(':') > -1);
			// The port follows the last colon: "/host:srv:6000" gives host "srv" and port 6000,
			// while "srv:abc" still cuts the host to "srv" but keeps the default port 5150.
			if (bHostHasPort)
				{
					int    nIndex		= sHost.LastIndexOf(':');
					string sHostPort	= sHost.Remove(0, nIndex + 1);
					int nHostPort		= 0;
					if (int.TryParse(sHostPort, out nHostPort))
						nPort = nHostPort;
					sHost = sHost.Remove(nIndex, sHost.Length - nIndex);
				}

			// Нечего делать?
			bool bCheckJson		= !string.IsNullOrEmpty(sJsonFilePath);
			// The program stops here only when none of the three jobs has its inputs, which also
			// covers arguments that are all unknown.
			bool bCheckModel	= !string.IsNullOrEmpty(sCheckModelFilePath) &&
								  !string.IsNullOrEmpty(sCheckRulesFilePath) &&
								  !string.IsNullOrEmpty(sCheckReportFilePath);
			bool bGetCheckRulesTemplate = !string.IsNullOrEmpty(sCheckRulesTemplateFilePath);
			if (!bCheckJson && !bCheckModel && !bGetCheckRulesTemplate)
				{ Log.ErrorMessage("No json or check parameters."); return; }

			// Подключаемся
			bool bRemoteClient = false;
			// bRemoteClient is passed by reference and afterwards decides whether JsonProcessing
			// copies files to and from the server.
			UIntPtr socket = Gate.ServerConnect(sHost, nPort, ref bRemoteClient);
			if (UIntPtr.Zero == socket)
				{ Log.ErrorMessage("Connect to server failed."); return; }
			Log.Message("Connect to server succeded.");

			// SetScript
			if (bCheckJson)
				JsonProcessing(socket, sJsonFilePath, sLayersPath, bRemoteClient);

			// CheckModel
			if (bCheckModel)
				CheckModelProcessing(socket, sCheckModelFilePath, sCheckRulesFilePath, sCheckReportFilePath);

			// CheckRulesTemplate
			if (bGetCheckRulesTemplate)
				GetCheckRulesProcessing(socket, sCheckRulesTemplateFilePath);

			// Отключаемся
			Gate.ServerDisconnect(socket);
			Log.Message("McBimConsole finished.");
		}


		//
		// Подготовка скрипта с дополнительными получениями/формированием масок чертежей
		//
		static bool JsonProcessing(UIntPtr socket, 
									string sJsonFilePath, 
									string sLayersPath, 
									bool   bRemoteClient)
		{
			// Reads and sends the script, then either writes the serialized script to the layers
			// path and stops, or maps missing relative files, uploads inputs, executes the script
			// and downloads outputs.
			if (string.IsNullOrEmpty(sJsonFilePath))
				return false;

			// Считываем JSON
			string sScript = "";
			// ValidatePath may replace the path with one under the current directory before it is
			// read.
			if (!ValidatePath(ref sJsonFilePath))
				return false;
			if (!ReadFileUTF8(sJsonFilePath, ref sScript))
				return false;

			// SetScript
			Log.Message("SetScript started...");
			if (!Gate.SetScript(socket, sScript))
				{ Log.ErrorMessage("SetScript failed."); return false; }
			Log.Message("SetScript done.");

			// layers
			if (!string.IsNullOrEmpty(sLayersPath))
				{
					// With a layers path the script is only serialized to that file; mapping,
					// copying and execution are all skipped.
					McStream stream = default(McStream);
					if (!Gate.SerializeScript(socket, ref stream))
						{ Log.ErrorMessage("SerializeScript failed."); return false; }
					if (!stream.ToFile(sLayersPath))
						{ Log.ErrorMessage("SerializeStream.ToFile() failed."); return false; }
					return true;
				}

			// Получаем списки недостающих файлов
			List<string> lstNotExiststInput  = null;
			List<string> lstNotExiststOutput = null;
			// The two lists name script files that were not found, inputs and outputs; either may
			// come back null, which the loop below tolerates.
			if (!Gate.GetScriptFilesLists(socket, ref lstNotExiststInput, ref lstNotExiststOutput))
				{ Log.ErrorMessage("GetScriptFilesLists failed."); return false; }

			// Текущий путь клиента
			string sCurrentDir	= Directory.GetCurrentDirectory();

			// Маппинг локальных файлов на файлы клиента
			Dictionary<string, string> mappingInput		= new Dictionary<string, string>();
			Dictionary<string, string> mappingOutput	= new Dictionary<string, string>();

			// Pass 0 handles inputs and pass 1 outputs, so web-published entries are skipped only
			// among inputs.
			for (int n = 0; n < 2; ++n)	// сначала входные, потом выходные
				{
					// Обрабатываемый список
					List<string> lstNotExiststFilesForMapping = (n == 0) ? lstNotExiststInput : lstNotExiststOutput;
					Dictionary<string, string>	mappingFiles		= (n == 0) ? mappingInput : mappingOutput;

					// Проверяем, есть файлы
					if (lstNotExiststFilesForMapping != null && lstNotExiststFilesForMapping.Count > 0)
						{
							// Обработка файлов для мапинга
							for (int k = 0; k < lstNotExiststFilesForMapping.Count; ++k)
								{
									string sFile = lstNotExiststFilesForMapping[k];
									if (n == 0)	// для входных файлов - пропускаем публикации
										if (IsWebPublishedFile(sFile))
											continue;
									// Проверяем, что файл есть на сервере, и пропускаем если есть
									// (эта дополнительная проверка введена в случае, когда файл доступен по UNC-пути или в случае, когда удалённый сокет - localhost)
									if (File.Exists(sFile))
										continue;
					
									// Считаем абсолютный путь, но только если путь начинается с "\\", либо ":\"
									// В противном случае неизвестно - то ли это дистрибутивный ресурс, то ли это путь между USER-SHARE
									if (sFile.StartsWith("\\\\") || 1 <= sFile.IndexOf(":\\", 0))
										continue;

									// Склеиваем
									string sClientPath = sCurrentDir;
									// Only relative paths reach here: "data\\a.ifc" with current
									// directory "C:\\work" maps to "C:\\work\\data\\a.ifc"; a
									// leading backslash or a current directory ending in one
									// suppresses the extra separator.
									if (!sClientPath.EndsWith("\\") && !sFile.StartsWith("\\"))
										sClientPath += "\\";
									sClientPath += sFile;
									// The list entry is overwritten with the absolute path, so the
									// upload and download loops below use the mapped names.
									mappingFiles.Add(sFile, sClientPath);
									// модифицируем входной/выходной список
									lstNotExiststFilesForMapping[k] = sClientPath;
					
									// Предупреждение
									Log.ErrorMessage(String.Format("File not exists [{0}]", sFile));
								}
						}
				}


			// Устанавливаем новые соответствия
			if (mappingInput.Count > 0 || mappingOutput.Count > 0)
				Gate.SetMappingRelToAbsPathes(socket, mappingInput, mappingOutput);

			// Отправляем недостающие входные файлы на сервер
			if (bRemoteClient && lstNotExiststInput != null && lstNotExiststInput.Count > 0)
				foreach (string sFile in lstNotExiststInput)
					{
						// Пропускаем публикации
						if (IsWebPublishedFile(sFile))
							continue;

						// Проверяем наличие файлов и копируем в случае необходимости
						if (!Gate.IsFileExistsAndNotChanged(socket, sFile))
							{
								Log.Message("CopyFileToServer [" + sFile + "]...");
								if (Gate.CopyFileToServer(socket, sFile) == true)
									Log.Message("CopyFileToServer succeded.");
								else
									Log.ErrorMessage("CopyFileToServer failed.");
							}
					}

			
			// Делегат
			CallbackDelegate executeScriptCallback = null;
			// The callback is created only when a pipe handle was given; otherwise null is passed
			// and no progress is forwarded.
			if (_handleWritePipe != IntPtr.Zero)
				executeScriptCallback = new CallbackDelegate(ExecuteScriptCallback);

			// ExecuteScript
			Log.Message("ExecuteScript started...");
			// Copy failures above are only logged, so execution goes ahead even when an input
			// could not be uploaded.
			if (!Gate.ExecuteScript(socket, executeScriptCallback))		// Выполняем скрипт
				{ Log.ErrorMessage("ExecuteScript failed."); return false; }
			Log.Message("ExecuteScript done.");

			// Копируем файлы с сервера
			if (bRemoteClient && lstNotExiststOutput != null && lstNotExiststOutput.Count > 0)
				foreach (string sFile in lstNotExiststOutput)
					{
						Log.Message("CopyFileFromServer [" + sFile + "]...");
						// Outputs are fetched one by one after execution; a failed copy is logged
						// and the next file is still tried.
						if (Gate.CopyFileFromServer(socket, sFile) == true)
							Log.Message("CopyFileFromServer succeded.");
						else
							Log.ErrorMessage("CopyFileFromServer failed.");
					}

			// Успешно
			return true;
		}


		//
		// Проверка модели
		//
		static bool CheckModelProcessing(UIntPtr socket, string sCheckModelJsonPath, 
														  string sCheckRulesJsonPath, string sCheckReportJsonPath)
		{
			// Проверка параметров
			if (string.IsNullOrEmpty(sCheckModelJsonPath) || 
				string.IsNullOrEmpty(sCheckRulesJsonPath) ||
				string.IsNullOrEmpty(sCheckReportJsonPath))
				return false;

			// Считываем CheckModel
			string sCheckModel = "";
			// Both the model and the rules file must exist and be non-empty before the server is
			// called; the report path is only written, never checked beforehand.
			if (!ValidatePath(ref sCheckModelJsonPath))
				return false;
			if (!ReadFileUTF8(sCheckModelJsonPath, ref sCheckModel))
				return false;

			// Считываем CheckRules
			string sCheckRules = "";
			if (!ValidatePath(ref sCheckRulesJsonPath))
				return false;
			if (!ReadFileUTF8(sCheckRulesJsonPath, ref sCheckRules))
				return false;

			// Делегат
			CallbackDelegate executeScriptCallback = null;
			if (_handleWritePipe != IntPtr.Zero)
				executeScriptCallback = new CallbackDelegate(ExecuteScriptCallback);


			// CheckModel
			Log.Message("CheckModel started...");
			// The report text comes back from the server through this reference and is written as
			// UTF-8 only when the check succeeds.
			string sCheckReport = "";
			if (!Gate.CheckModel(socket, sCheckModel, sCheckRules, ref sCheckReport, executeScriptCallback))	// Выполняем проверку
				{ Log.ErrorMessage("CheckModel failed."); return false; }
			Log.Message("CheckModel done.");

			// Пишем CheckReport
			if (!WriteFileUTF8(sCheckReportJsonPath, sCheckReport))
				{ Log.ErrorMessage("WriteFile with CheckReport failed."); return false; }

			// Успешно завершили проверку
			return true;
		}


		//
		// Получить шаблон проверок
		//
		static bool GetCheckRulesProcessing(UIntPtr socket, string sCheckRulesTemplateJsonPath)
		{
			// Проверка параметров
			if (string.IsNullOrEmpty(sCheckRulesTemplateJsonPath))
				return false;

			// GetCheckRulesTemplate
			Log.Message("GetCheckRulesTemplate started...");
			// No pipe callback is passed here, so this job sends no progress to the pipe.
			string sCheckRulesTemplate = null;
			if (!Gate.GetCheckRulesTemplate(socket, ref sCheckRulesTemplate))
				{ Log.ErrorMessage("GetCheckRulesTemplate failed."); return false; }
			Log.Message("GetCheckRulesTemplate done.");

			// Пишем CheckRulesTemplate
			if (!WriteFileUTF8(sCheckRulesTemplateJsonPath, sCheckRulesTemplate))
				{ Log.ErrorMessage("WriteFile with CheckRulesTemplate failed."); return false; }

			// Успешно получили шаблон
			return true;
		}



		//
		// Проверка пути
		//
		static bool ValidatePath(ref string sFilePath)
		{
			// Проверяем пути
			if (File.Exists(sFilePath))
				return true;

			// Пробуем путь относительно текущей директории
			string sDir = Directory.GetCurrentDirectory();
			// The path is appended directly to the current directory without a separator, so
			// "\\in.json" under "C:\\work" becomes "C:\\work\\in.json"; on success the caller's
			// path is replaced.
			if (File.Exists(sDir + sFilePath))
			{
				sFilePath = sDir + sFilePath;
				return true;
			}

			// Не нашли
			Log.ErrorMessage(String.Format("File now found or not available [{0}]", sFilePath));

			// Ошибка параметра
			return false;
		}

		//
		// Чтение файла в UTF-8
		//
		static bool ReadFileUTF8(string sFilePath, ref string sContent)
		{
			// An empty file counts as failure as well, so callers never send an empty script or
			// rule set to the server.
			sContent = "";
			try
				{ sContent = File.ReadAllText(sFilePath, Encoding.UTF8); }
			catch (Exception ex)
				{ Log.ErrorMessage("Read input file failed: " + ex.Message); return false; }
			if (string.IsNullOrEmpty(sContent))
				{ Log.ErrorMessage("Empty script"); return false; }

			return true;
		}

		//
		// Запись файла в UTF-8
		//
		static bool WriteFileUTF8(string sFilePath, string sContent)
		{
			// Encoding.UTF8 makes File.WriteAllText write a byte order mark before the text; an
			// existing file is overwritten.
			try
				{ File.WriteAllText(sFilePath, sContent, Encoding.UTF8); }
			catch(Exception ex)
				{ Log.ErrorMessage(String.Format("Write file at [{0}] failed: {1}", sFilePath, ex.Message)); return false; }

			return true;
		}

		//
		// Проверка на веб-публикацию
		static bool IsWebPublishedFile(string sFilePath)
		{
			// Only the http, https and ftp schemes count as web-published; such inputs are neither
			// mapped nor uploaded.
			CultureInfo culture = CultureInfo.InvariantCulture;
			string sFilePathLowerCase = sFilePath.ToLower();
			if (sFilePathLowerCase.StartsWith("https://", true, culture) ||
				sFilePathLowerCase.StartsWith("http://",  true, culture) ||
				sFilePathLowerCase.StartsWith("ftp://",   true, culture))
				return true;
			return false;
		}

		//
		// Колбек (в pipe-сервер) лога выполнения скрипта
		//
		static void ExecuteScriptCallback(string sParam)
		{
			// Проверяем, что канал доступен  
			if (_handleWritePipe == IntPtr.Zero)
				return;

			// Пишем в канал (в BimNet) вместе с завершающим нулём
			byte[] arrParam = UnicodeEncoding.Unicode.GetBytes(sParam + "\0");
			// Text and a trailing null are encoded as UTF-16, so "Hello" becomes six characters
			// and twelve bytes.
			uint length = 0;
			// Where the pipe cannot be written (no kernel32 outside Windows), the progress is not
			// sent and the run goes on.
			try
				{ WriteFile(_handleWritePipe, arrParam, (uint)arrParam.Length, ref length, IntPtr.Zero); }
			catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
				{ }
    }
  }
}
