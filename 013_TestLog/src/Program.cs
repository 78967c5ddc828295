/*
 * Appends HTML-styled lines to a log file whose name is kept in the registry value "logName",
 * driven by command-line arguments handled left to right. Each argument is split at its first '='
 * into a command name, matched case-insensitively, and a value. Style commands set the static
 * fields weight, tag and color, and a later text or append command passes its text to sendLog,
 * which writes with those fields and then resets them. A style therefore applies only to the next
 * entry: "bold text=Hi text=Bye" makes only "Hi" bold.
 */
using System;
using System.Text;
using System.Diagnostics;
using TestTool;
using System.IO;

namespace TestLog
{
    class Program
    {
        /// <summary>
        /// Style state shared by Main and sendLog; these starting values are the same defaults
        /// sendLog restores after every write.
        /// </summary>
        public static String weight = "normal";
        public static String tag="p";
        public static String color = "#000";
        public static String logName = "default.htm";

        static void Main(string[] args)
        {
            if (Test.IsDebug())
            {
                Console.WriteLine(">>Args");

                foreach (string arg in args)
                {
                    Console.WriteLine(arg);
                }
            }
          
            logName = Windows.GetRegistryValue("logName");
            // An empty registry value falls back to default.htm and stores it, so later runs find
            // a name.
            if(logName=="")
            {
                logName = "default.htm";
                Windows.SetRegistryValue("logName", logName);
            }


            foreach (string arg in args)
            {
                
                string[] parts = new string[2];
                int index = arg.IndexOf('=');

                // An argument without '=' gets an empty value, e.g. "bold" gives ["bold", ""].
                if (index == -1)
                {
                    parts[0] = arg;
                    parts[1] = "";
                }
                else
                {
                    // Only the first '=' splits, so "append=a=b" keeps "a=b" as the value.
                    parts[0] = arg.Substring(0, arg.IndexOf('='));
                    parts[1] = arg.Substring(arg.IndexOf('=') + 1);
                }

                if (parts[0].ToUpper() == "HELP")
                {
                    Console.WriteLine("clear - чистим текущий лог");
                    Console.WriteLine("newlog - название нового файла логирования");
                    Console.WriteLine("bold - сделать следующий вставляемый текст жирным, по умолчанию нормальный");
                    Console.WriteLine("tag - поместить следующий вставляемый текст в определенный тег, по умолчанию \"p\"");
                    Console.WriteLine("color - изменить цвет следующего вставляемого текста, по умолчанию #000 ");
                    Console.WriteLine("text - вставка текста");
                    Console.WriteLine("append - вставка текста, получаемого вызовом другого приложения, например append=\"ipconfig.exe /all\" ");
                    
                }


                if (parts[0].ToUpper() == "BOLD")
                    weight = "bold";

                // An empty tag, as in "tag=", makes sendLog write the next text bare, without any
                // element.
                if (parts[0].ToUpper() == "TAG")
                    tag = parts[1];

                if (parts[0].ToUpper() == "COLOR")
                    color = parts[1];

                if (parts[0].ToUpper() == "CLEAR")
                {
                    try
                    {
                        // Opening with append set to false truncates the file, which empties the
                        // current log; an error is printed and the remaining arguments still run.
                        using (StreamWriter writer = new StreamWriter(logName, false, Encoding.Default))
                        {
                            writer.Write("");
                        }

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }

                if (parts[0].ToUpper() == "NEWLOG")
                {
                    // The new name is used by later arguments in this run and is saved to the
                    // registry even if creating the file failed.
                    logName = parts[1];
                    try
                    {
                        using (StreamWriter writer = new StreamWriter(logName, false, Encoding.Default))
                        {
                            writer.Write("");
                        }

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }



                    Windows.SetRegistryValue("logName", logName);
                    
                }

                if (parts[0].ToUpper() == "TEXT")
                {
                    sendLog(parts[1]);
                }


                if (parts[0].ToUpper() == "APPEND")
                {
                    
                    
                    
                    Console.WriteLine(">>>>>");
                    Console.WriteLine(">>>>> "+parts[1]);
                    Console.WriteLine(">>>>>");

                    ProcessStartInfo procStartInfo = new ProcessStartInfo();
                    procStartInfo.FileName = "cmd.exe";
                    // "/c" makes cmd.exe run the given command line and then exit; standard output
                    // is redirected so it can be read below.
                    procStartInfo.Arguments = "/c "+parts[1];

                    procStartInfo.RedirectStandardOutput = true;
                    procStartInfo.UseShellExecute = false;


                    Process proc = Process.Start(procStartInfo);
                    // ReadToEnd blocks until the child closes its output, and the whole output
                    // then becomes a single log entry inside one tag.
                    string result = proc.StandardOutput.ReadToEnd();
                    sendLog(result);
                }

            }


        }


        /// <summary>
        /// Appends one entry with the current style fields, creating the file if it is absent; the
        /// text is inserted as is.
        /// </summary>
        public static void sendLog(String text)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(logName, true, Encoding.Default))
                {
                    if (tag == "")
                    {
                        writer.WriteLine(text);
                    }
                    else
                    {
                        writer.WriteLine("<" + tag + " style=\"color:" + color + ";font-weight:" + weight + "\">" + text + "</" + tag + ">");
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            // The reset runs even when writing failed, so a style never carries past one entry.
            weight = "normal";
            tag = "p";
            color = "#000";
        }
    }
}
