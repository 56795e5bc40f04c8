/*
 * A process-wide file logger. It appends timestamped lines under a fixed ProgramData directory,
 * filters them by a level read from the configuration file, and rotates the file by size. The
 * constructor creates the hidden root folder if needed. It then reads the log level straight from
 * the config text without checking its signature, so logging works before ConfigurationManager has
 * validated anything. WriteLog builds a prefix from the level, the time, the optional client ID
 * and the calling method. Under a lock, it rotates an oversized file and appends the line.
 * SetClientID changes both the prefix and the file name used by later writes.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace DateCollection.Common
{
    public class Logger
    {
        private static readonly object locker = new object();
        private const string LOG_ROOT_DIR = "C:\\ProgramData\\IXVEVO\\TelemetryDataCollector";
        private const string LOG_DIR = "Logs";
        private const int MAXLOG_NUM = 2;
        /// <summary>
        /// 3145728 bytes is 3 × 1024 × 1024, so a file rotates once it reaches 3 MiB.
        /// </summary>
        private const long MAXLOGSIZE = 3145728L;

        private static Logger Inst;
        private string _fileName = Constants.LOG_FILENAME;
        /// <summary>
        /// Until the config sets a level, only Error and higher are written.
        /// </summary>
        private ErrorLevel _filterBy = ErrorLevel.Error;
        private string _mac = Constants.STATUS_BLANK;

        private Logger()
        {
            // Creating the folder through CreatePermissionFolder gives it the admin ACL and hidden
            // attribute when running as an Administrator.
            if (!Directory.Exists(LOG_ROOT_DIR))
            {
                CreatePermissionFolder.Instance.CreateHiddenFolderWithAdminPermission(LOG_ROOT_DIR);
            }

            string content = Constants.STATUS_BLANK;
            FileInfo fi = null;
            // This is the same config file that ConfigurationManager reads, but parsed here
            // without signature validation.
            string configFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Constants.DATA_CONFIG_FILENAME;

            // read error level for log filter
            if (File.Exists(configFile))
            {
                fi = new FileInfo(configFile);
                fi.Refresh();
                if (fi.Exists)
                {
                    using (FileStream file = fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (StreamReader reader = new StreamReader(file))
                        {
                            content = reader.ReadToEnd();
                        }
                    }

                    if(string.IsNullOrEmpty(content))
                    {
                        return;
                    }

                    // the JSON object ends at its last brace; a signature line may follow it
                    int index = content.LastIndexOf('}');
                    JObject jobj = JObject.Parse(content.Substring(0, index + 1));

                    // The level is applied only when the string names a defined ErrorLevel member;
                    // otherwise the Error default stays.
                    if (jobj != null && jobj.ContainsKey(Constants.LOG_LEVEL) && Enum.IsDefined(typeof(ErrorLevel), (string)jobj[Constants.LOG_LEVEL]))
                    {
                        _filterBy = (ErrorLevel)Enum.Parse(typeof(ErrorLevel), (string)jobj[Constants.LOG_LEVEL]);
                    }
                }

            }
        }
        public static Logger Instance
        {
            get
            {
                if (Logger.Inst == null)
                {
                    lock (locker)
                    {
                        if (Logger.Inst == null)
                        {
                            Logger.Inst = new Logger();
                        }
                    }
                }
                return Logger.Inst;
            }
        }

        public void SetClientID(string clientID)
        {
            _mac = clientID;
            _fileName = Constants.DATA_COLLECTION_LOG_MAC_PRE + _mac + Constants.LOG_FILE_EXTENSION;
        }

        /// <summary>
        /// log interface
        /// </summary>
        public void WriteLog(ErrorLevel level, string message)
        {
            // This depends on ErrorLevel values rising with severity. Messages below the
            // configured level are dropped before any work is done.
            if(_filterBy > level)
            {
                return;
            }

            // Frame 1 is the method that called WriteLog, so its type and method name go into the
            // prefix.
            StackFrame callStack = new StackTrace().GetFrame(1);
            string logStr = Constants.LOG_PRE_LEFT + level.ToString() + Constants.LOG_PRE_MIDDLE + DateTime.Now.ToString(Constants.TIME_FORMAT_WITH_MS) + Constants.LOG_PRE_RIGHT;
            if (!string.IsNullOrEmpty(_mac))
            {
                logStr += Constants.LOG_MAC_LEFT + _mac + Constants.LOG_PRE_RIGHT;
            }
            logStr += Constants.LOG_MAC_LEFT + callStack.GetMethod().DeclaringType.Name + Constants.LOG_PRE_RIGHT;
            logStr += Constants.LOG_MAC_MID + callStack.GetMethod().Name + Constants.LOG_MAC_RIGHT;

            // The same lock that guards singleton creation also serializes file writes within the
            // process. This keeps rotation and appending by concurrent threads from interleaving.
            lock (locker)
            try
            {
                //create the log subdirectory within the log root directory
                string logRootPath = Path.Combine(LOG_ROOT_DIR, LOG_DIR);
                if (!Directory.Exists(logRootPath))
                {
                    Directory.CreateDirectory(logRootPath);
                }

                //specify the path for the log file
                string logFile = Path.Combine(logRootPath, _fileName);
                // Rotation runs before the append, so the new line goes into a fresh file once the
                // old one has been moved away.
                this.CheckLogFileSize(logFile);

                //create the log file if the file does not exist, or open the log file if it already exists
                using (StreamWriter sw = File.AppendText(logFile))
                {
                    //write the log file
                    sw.WriteLine(logStr + message);
                }
            }
            catch (Exception ex)
            {
                // Failures go to Trace, because calling WriteLog here could fail again in the same
                // way.
                Trace.WriteLine(Constants.FAILED_TO_WRTE_LOG + ex.Message);
            }
        }

        private void CheckLogFileSize(string logFile)
        {
            if (File.Exists(logFile))
            {
                FileInfo fi = new FileInfo(logFile);
                if (fi.Length >= MAXLOGSIZE)
                {
                    string path = Path.GetDirectoryName(logFile);
                    // The rotated name is the original base name with a timestamp in
                    // LOG_TIME_FORMAT added before the extension.
                    string name = Path.GetFileNameWithoutExtension(logFile) + DateTime.Now.ToString(Constants.LOG_TIME_FORMAT) + Constants.LOG_FILE_EXTENSION;
                    string newpath = Path.Combine(path, name);

                    File.Move(logFile, newpath);

                    this.LogRecycle(path);
                }
            }
        }

        private void LogRecycle(string path)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            string searchPattern = Constants.DATA_COLLECTION_LOG_MAC_PRE + Constants.WILDCARD + Constants.LOG_FILE_EXTENSION;
            // The files are sorted newest first by creation time.
            List<FileInfo> files = dirInfo.GetFiles(searchPattern).OrderByDescending(c => c.CreationTime).ToList();

            if (files.Count > MAXLOG_NUM)
            {
                // The two newest files are kept and the rest deleted. With five matching files,
                // the first two are dropped from the list and the other three are removed.
                files.RemoveRange(0, MAXLOG_NUM);
                foreach (FileInfo fi in files)
                {
                    fi.Delete();
                }
            }
        }
    }
}
