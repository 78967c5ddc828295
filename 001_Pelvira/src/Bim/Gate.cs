using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelvira.Engine;

namespace Pelvira.Bim
{
    /// <summary>
    /// Клиент BIM-сервера (скрипты, файлы, проверка моделей): управляемая сторона клиентской
    /// библиотеки хоста. Соединение - это сокет, который дает ServerConnect.
    /// </summary>
    public static class Gate
    {
        /// <summary>
        /// Connects to the server at the host (this machine where it is empty) and port; zero where
        /// it cannot. bRemoteClient tells whether the server keeps its files apart from the
        /// client's, so that input files are copied to it and outputs back.
        /// </summary>
        public static UIntPtr ServerConnect(string host, int port, ref bool bRemoteClient)
        {
            return NativeBimClient.Connect(host, port, out bRemoteClient);
        }

        public static void ServerDisconnect(UIntPtr socket)
        {
            NativeBimClient.Disconnect(socket);
        }

        /// <summary>Gives the server the script (JSON) to work on; the connection keeps it too.</summary>
        public static bool SetScript(UIntPtr socket, string script)
        {
            if (Ask(socket, null, "script", script) == null)
                return false;
            NativeBimClient.SetScript(socket, script);
            return true;
        }

        /// <summary>The script set on the connection, serialized into a new stream.</summary>
        public static bool SerializeScript(UIntPtr socket, ref McStream stream)
        {
            string script = NativeBimClient.GetScript(socket);
            if (script == null)
                return false;
            stream = new McStream();
            return stream.PutString(script);
        }

        /// <summary>The input and output files of the script that the server does not have.</summary>
        public static bool GetScriptFilesLists(UIntPtr socket, ref List<string> notExistingInput, ref List<string> notExistingOutput)
        {
            string[] answer = Ask(socket, null, "files");
            if (answer == null)
                return false;
            notExistingInput = Lines(answer[1]);
            notExistingOutput = Lines(answer[2]);
            return true;
        }

        /// <summary>Tells the server the client's paths of the script's relative input and output files.</summary>
        public static bool SetMappingRelToAbsPathes(UIntPtr socket, Dictionary<string, string> input, Dictionary<string, string> output)
        {
            Func<Dictionary<string, string>, string> pairs = map => string.Join("\n", map.Select(p => p.Key + "\t" + p.Value));
            return Ask(socket, null, "map", pairs(input), pairs(output)) != null;
        }

        /// <summary>Whether the server has the client's file as it is now (the same SHA-256).</summary>
        public static bool IsFileExistsAndNotChanged(UIntPtr socket, string path)
        {
            string hash = NativeBimAccess.FileHash(path);
            string[] answer = hash == null ? null : Ask(socket, null, "same", path, hash);
            return answer != null && answer[1] == "1";
        }

        public static bool CopyFileToServer(UIntPtr socket, string path)
        {
            if (!File.Exists(path))
            {
                Log.ErrorMessage("No file " + path);
                return false;
            }
            return Ask(socket, null, "put", path, Convert.ToBase64String(File.ReadAllBytes(path))) != null;
        }

        /// <summary>Writes the server's copy of the file at the client's path.</summary>
        public static bool CopyFileFromServer(UIntPtr socket, string path)
        {
            string[] answer = Ask(socket, null, "get", path);
            if (answer == null)
                return false;
            File.WriteAllBytes(path, Convert.FromBase64String(answer[1]));
            return true;
        }

        /// <summary>Has the server execute the script; its progress goes to the callback.</summary>
        public static bool ExecuteScript(UIntPtr socket, CallbackDelegate callback)
        {
            return Ask(socket, callback, "execute") != null;
        }

        /// <summary>Has the server check the model (JSON) against the rules (JSON) and gives its report.</summary>
        public static bool CheckModel(UIntPtr socket, string model, string rules, ref string report, CallbackDelegate callback)
        {
            string[] answer = Ask(socket, callback, "check", model, rules);
            if (answer == null)
                return false;
            report = answer[1];
            return true;
        }

        /// <summary>The template of the checking rules of the server's check tool.</summary>
        public static bool GetCheckRulesTemplate(UIntPtr socket, ref string template)
        {
            string[] answer = Ask(socket, null, "template");
            if (answer == null)
                return false;
            template = answer[1];
            return true;
        }

        /// <summary>The server's answer to a request; null (its reason logged) where it refused or the connection failed.</summary>
        private static string[] Ask(UIntPtr socket, CallbackDelegate callback, params string[] request)
        {
            string[] answer = NativeBimClient.Request(socket, callback == null ? null : new Action<string>(callback), request);
            if (answer == null)
                Log.ErrorMessage("No answer from the server.");
            else if (answer[0] != "ok")
                Log.ErrorMessage(answer[1]);
            return answer == null || answer[0] != "ok" ? null : answer;
        }

        private static List<string> Lines(string text)
        {
            return text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
