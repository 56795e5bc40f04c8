/*
 * Loads the signed JSON configuration file that sits next to the executing assembly, once per
 * process, and gives read access to its values by JSON path. On first access, Instance builds the
 * object. LoadConfig reads the raw text through Read, has SignatureHelper check the signature, and
 * parses only the validated content into config. Every failure is logged and leaves config null.
 * GetString and GetInt handle a null config and return null and 0 instead.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace DateCollection.Common
{
    public class ConfigurationManager
    {
        private static ConfigurationManager Inst;

        public JObject config;

        private ConfigurationManager()
        {
            this.config = LoadConfig();
        }

        public static ConfigurationManager Instance
        {
            get
            {
                // The instance is created lazily without a lock. Later calls return the same
                // object, so the file is read only once and later edits to it are not seen.
                if (Inst == null)
                {
                    Inst = new ConfigurationManager();
                }

                return Inst;
            }
        }

        private static string AssemblyDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private static string Read(FileInfo info)
        {
            string content = string.Empty;
            try
            {
                if (info != null)
                {
                    info.Refresh();
                    if (info.Exists)
                    {
                        // FileShare.ReadWrite lets the read succeed while another process still
                        // has the file open for writing. A missing file or any exception gives an
                        // empty string instead.
                        using (FileStream file = info.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (StreamReader reader = new StreamReader(file))
                            {
                                content = reader.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FILE_NOT_EXIST + info.FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_READ_FILE + ex.Message);
            }

            return content;
        }

        private JObject LoadConfig()
        {
            try
            {
                // Plain concatenation is used here. GetDirectoryName normally returns no trailing
                // separator, so the separator has to come from DATA_CONFIG_FILENAME.
                string configFile = AssemblyDirectory() + Constants.DATA_CONFIG_FILENAME;
                if (!File.Exists(configFile))
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, Constants.CONFIG_FIL_FOR_MSI);
                    return null;
                }

                FileInfo configFileInfo = new FileInfo(configFile);
                // The raw file text goes to SignatureHelper. Only a valid signature lets
                // GetContent's output be parsed; an invalid one returns null and nothing is
                // parsed.
                SignatureHelper signedHelper = new SignatureHelper(Read(configFileInfo));
                if (signedHelper.ValidSignature)
                {
                    string content = signedHelper.GetContent();

                    Logger.Instance.WriteLog(ErrorLevel.Debug, content);
                    return JObject.Parse(content);
                }
                else
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, Constants.SIG_VALID_FAIL);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_LOAD_CONFIG + ex.Message);
            }

            return null;
        }

        public string GetString(string key)
        {
            // SelectToken takes a JSON path such as "a.b[0]". A null config or a missing token
            // both give null.
            return this.config?.SelectToken(key)?.ToString();
        }

        public int GetInt(string key)
        {
            if (this.config != null)
            {
                JToken result = this.config.SelectToken(key);
                // A missing key and a null config both return 0, so the caller cannot tell either
                // case apart from a stored 0.
                if (result == null)
                {
                    return 0;
                }

                // The explicit cast throws for a token that cannot convert to int. That exception
                // is not caught here.
                return (int)result;
            }

            return 0;
        }
    }
}
