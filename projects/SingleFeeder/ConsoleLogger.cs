/*
 * Redirects Console output and error streams into two append-mode log files in the user's
 * SingleFeeder\Logs folder, creating the folder if needed. After the first successful call,
 * Console.WriteLine calls across the program go to these files, and repeated calls do nothing.
 */
using System;
using System.IO;

namespace SingleFeeder
{
    public class ConsoleLogger
    {
        static StreamWriter consoleWriter = null;
        static StreamWriter consoleErrorWriter = null;

        public static bool LoggingActive { get; private set; } = false;

        public static void InitLogging(string logFileName, string errorLogFileName)
        {
            if (!LoggingActive)
            {
                var directory = new DirectoryInfo(SimpleHelper.GetUserDirectory(SingleFeeder.UserDirectoryPart.SingleFeeder, SingleFeeder.UserDirectoryPart.Logs));

                if (!directory.Exists)
                {
                    directory.Create();
                }
                
                // AutoFlush writes each line to disk at once, so the log is complete even if the
                // process ends abruptly; Append keeps entries from earlier runs.
                consoleWriter = new StreamWriter(
                    new FileStream(Path.Combine(directory.FullName, logFileName),
                    FileMode.Append)) { AutoFlush = true };

                consoleErrorWriter = new StreamWriter(
                    new FileStream(Path.Combine(directory.FullName, errorLogFileName),
                    FileMode.Append)) { AutoFlush = true };

                Console.SetOut(consoleWriter);
                Console.SetError(consoleErrorWriter);

                Console.WriteLine();
                Console.WriteLine("Logging starts at {0}", DateTime.Now);
                Console.WriteLine("------------------------------------------------------------------------------------------------");

                // Set last, so the guard above only skips setup once both writers are installed.
                LoggingActive = true;
            }
        }
    }
}
