/*
 * Keeps a per-collector record of which agents are running in an encrypted JSON status file, and
 * also offers file-name and sample-retention helpers. The status JSON maps each CollectorType name
 * to an array of objects holding an agent name and a start time. The mutating methods first
 * validate the file with CheckStatus and delete it when it is invalid. They then load it through
 * ReadStatusFile, change it in memory, and persist it through WriteStatusFile, which encrypts the
 * indented JSON and stores it as Base64. ReadStatusFile returns an empty object rather than null
 * when the file is missing, empty or unreadable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DateCollection.Common
{
    public class FileUtil
    {
        /// <summary>
        /// status file
        /// </summary>
        private const string DATACOLLECTIONSTATUS_FILENAME = "C:\\ProgramData\\IXVEVO\\TelemetryDataCollector\\TelemetryStatus.json";

        /// <summary>
        /// Add file name suffix
        /// </summary>
        public static string AddSuffix(string filename, string suffix)
        {
            // The suffix is inserted before the extension. For "dir\a.json" with suffix "x", the
            // result is dir\a + UNDER_LINE + x + .json.
            string path = Path.GetDirectoryName(filename);
            string name = Path.GetFileNameWithoutExtension(filename);
            string ext = Path.GetExtension(filename);
            return Path.Combine(path, name + Constants.UNDER_LINE + suffix + ext);
        }

        /// <summary>
        /// delete sample data files older than the retension period
        /// </summary>
        /// <param name="lastestDateTime">lastest datatime</param>
        /// <param name="retensionMonths">retension month</param>
        /// <param name="rootDir">root file path</param>
        public static void RecycleSampleData(DateTime lastestDateTime, int retensionMonths, string rootDir)
        {
            try
            {
                // A negative AddMonths moves the cutoff back. With retensionMonths 3, files
                // stamped more than three months before lastestDateTime are deleted.
                DateTime retensionDateTime = lastestDateTime.AddMonths(-retensionMonths);

                // Only the top level of rootDir is scanned; subdirectories are left alone.
                string[] files = Directory.GetFiles(rootDir);
                foreach (string file in files)
                {
                    string filename = Path.GetFileNameWithoutExtension(file);
                    // The timestamp is taken as the text after the last underscore. A name with no
                    // underscore gives -1 + 1 = 0, so the whole name is parsed.
                    string dateTimeString = filename.Substring(filename.LastIndexOf('_') + 1);
                    DateTime dateTime;
                    // Names that do not match FILE_NAME_DATETIME_FORMAT exactly are kept. The
                    // cutoff is strict, so a file stamped exactly at retensionDateTime survives.
                    if (DateTime.TryParseExact(dateTimeString, Constants.FILE_NAME_DATETIME_FORMAT, null, System.Globalization.DateTimeStyles.None, out dateTime) && dateTime < retensionDateTime)
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                // One failing File.Delete ends the whole pass, so the remaining files are not
                // checked.
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAIL_TO_RECYCLE_DATA + ex.Message);
            }
        }

        /// <summary>
        /// is the agent has been started or not
        /// </summary>
        public static bool IsStarted(string agent, CollectorType ctype)
        {
            // This reads the file fresh on each call. The collector is found by the enum's name,
            // and the agent by exact, case-sensitive string match.
            JObject startedStatus = ReadStatusFile();
            string collector = ctype.ToString();
            if (startedStatus != null && startedStatus.ContainsKey(collector))
            {
                JArray agents = (JArray)startedStatus[collector];
                foreach (JObject obj in agents)
                {
                    if (obj[Constants.AGENT_NAME]?.ToString() == agent)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Set the agent to start status
        /// </summary>
        public static void SetStartStatus(string agent, CollectorType ctype)
        {
            try
            {
                // An entry without an agent name or start time makes the whole file invalid. It is
                // deleted, so every previously recorded agent is lost and the file is rebuilt from
                // this agent alone.
                if (!CheckStatus(ctype))
                {
                    File.Delete(DATACOLLECTIONSTATUS_FILENAME);
                    Logger.Instance.WriteLog(ErrorLevel.Info, Constants.DEUBG_FILE_EXIST_BUT_INVALID);
                }

                // This branch creates the collector's array with the first entry. The else branch
                // appends an entry only when the agent is not already listed, so a repeated start
                // adds no duplicate and keeps the original start time.
                JObject startedStatus = ReadStatusFile() ?? new JObject();

                string collector = ctype.ToString();
                if (!startedStatus.ContainsKey(collector))
                {
                    JArray jarray = new JArray();
                    JObject jobj = new JObject();
                    jobj[Constants.AGENT_NAME] = agent;
                    jobj[Constants.AGENT_START_TIME] = DateTime.Now;
                    jarray.Add(jobj);
                    startedStatus[collector] = jarray;
                }
                else if (!IsStarted(agent, ctype))
                {
                    JArray agents = (JArray)startedStatus[collector];
                    JObject jobj = new JObject();
                    jobj[Constants.AGENT_NAME] = agent;
                    jobj[Constants.AGENT_START_TIME] = DateTime.Now;
                    agents.Add(jobj);
                }

                // The file is rewritten even when nothing changed, for example when the agent was
                // already listed.
                WriteStatusFile(startedStatus);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_SET_STATUS + ex.Message);
                // After any failure the status file is removed rather than left half-updated. This
                // delete sits outside a try, so its own failure propagates.
                File.Delete(DATACOLLECTIONSTATUS_FILENAME);
            }
        }

        /// <summary>
        /// Whether is the last one
        /// </summary>
        public static bool IsTheLastOneStatus(string agent, CollectorType ctype)
        {
            JObject startedStatus = ReadStatusFile();
            string collector = ctype.ToString();
            if (startedStatus != null && startedStatus.ContainsKey(collector))
            {
                JArray agents = (JArray)startedStatus[collector];
                // True when the collector's array holds exactly one entry. An empty array or a
                // missing collector gives false.
                if (agents.Count == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// remove the agent start status
        /// </summary>
        public static void RemoveStartStatus(string agent, CollectorType ctype)
        {
            try
            {
                // With no file there is nothing to remove, and the method returns before
                // validation.
                if (!File.Exists(DATACOLLECTIONSTATUS_FILENAME))
                {
                    return;
                }

                // An invalid file is deleted and the method returns, since every entry in it is
                // discarded anyway.
                if (!CheckStatus(ctype))
                {
                    File.Delete(DATACOLLECTIONSTATUS_FILENAME);
                    Logger.Instance.WriteLog(ErrorLevel.Info, Constants.DEUBG_FILE_EXIST_BUT_INVALID);
                    return;
                }

                JObject jobj = ReadStatusFile();
                string collector = ctype.ToString();

                if (jobj != null && jobj.ContainsKey(collector))
                {
                    JArray agents = (JArray)jobj[collector];
                    // The array is rebuilt without the agent, which drops every entry with that
                    // name, duplicates included. The collector key stays even when its array ends
                    // up empty.
                    JArray remainingAgents = new JArray();
                    foreach (JObject obj in agents)
                    {
                        if (obj[Constants.AGENT_NAME]?.ToString() != agent)
                        {
                            remainingAgents.Add(obj);
                        }
                    }
                    jobj[collector] = remainingAgents;

                    WriteStatusFile(jobj);
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_REMOVE_STATUS + ex.Message);
                File.Delete(DATACOLLECTIONSTATUS_FILENAME);
            }
        }

        private static bool CheckStatus(CollectorType ctype)
        {
            try
            {
                bool keyExists = true;
                // A null decrypt result counts as invalid.
                string content = SecurityUtil.DecryptDataBytes(DATACOLLECTIONSTATUS_FILENAME);
                if (content == null)
                {
                    keyExists = false;
                    Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_CHECK_STATUS_DECRYPT);
                }
                else if (content != Constants.STATUS_BLANK)
                {
                    // Content equal to STATUS_BLANK skips parsing and counts as valid. Only the
                    // given collector's entries are checked; other collectors in the file are
                    // ignored.
                    var jobj = JObject.Parse(content);
                    string collector = ctype.ToString();
                    if (jobj.ContainsKey(collector))
                    {
                        JArray agents = (JArray)jobj[collector];
                        // The loop does not stop at the first bad entry, so every missing key is
                        // logged. Any one of them makes the result false.
                        foreach (JObject agent in agents)
                        {
                            if (!agent.ContainsKey(Constants.AGENT_NAME))
                            {
                                Logger.Instance.WriteLog(ErrorLevel.Info, Constants.STATUS_MISS_AGENT);
                                keyExists = false;
                            }
                            else if (!agent.ContainsKey(Constants.AGENT_START_TIME))
                            {
                                Logger.Instance.WriteLog(ErrorLevel.Info, Constants.STATUS_MISS_START_TIME);
                                keyExists = false;
                            }
                        }
                    }
                }

                // Parse errors and a non-array collector value land in the catch block and also
                // return false.
                return keyExists;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_CHECK_STATUS + ex.Message);
                return false;
            }
        }

        private static JObject ReadStatusFile()
        {
            // Callers can use the result directly. Missing, empty or undecryptable content and
            // parse errors each yield an empty JObject, never null.
            if (!File.Exists(DATACOLLECTIONSTATUS_FILENAME))
            {
                return new JObject();
            }

            try
            {
                string content = SecurityUtil.DecryptDataBytes(DATACOLLECTIONSTATUS_FILENAME);
                if (string.IsNullOrEmpty(content))
                {
                    return new JObject();
                }
                return JObject.Parse(content);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_READ_STATUS + ex.Message);
                return new JObject();
            }
        }

        /// <summary>
        /// A typed view of one status entry. JsonProperty names used when the entry is serialized
        /// through Json.NET.
        /// </summary>
        [Serializable]
        public class StartStatus
        {
            [JsonProperty("agent")]
            public string agent { get; set; }
            [JsonProperty("startTime")]
            public DateTime startTime { get; set; }
        }

        private static Dictionary<CollectorType, List<StartStatus>> CreateStatusDictionary()
        {
            if (!File.Exists(DATACOLLECTIONSTATUS_FILENAME))
            {
                return new Dictionary<CollectorType, List<StartStatus>>();
            }

            try
            {
                JObject jobj = ReadStatusFile();
                Dictionary<CollectorType, List<StartStatus>> collectDict = new Dictionary<CollectorType, List<StartStatus>>();
                // Only names of defined CollectorType values are copied. Keys in the file that
                // match no enum value are left out of the dictionary.
                CollectorType[] collectorTypes = (CollectorType[])Enum.GetValues(typeof(CollectorType));
                foreach (var collectorType in collectorTypes)
                {
                    string collector = collectorType.ToString();
                    if (jobj.ContainsKey(collector))
                    {
                        var statusList = new List<StartStatus>();
                        foreach (JObject obj in (JArray)jobj[collector])
                        {
                            // A missing agent name gives null. A missing start time is replaced
                            // with the current time.
                            StartStatus status = new StartStatus()
                            {
                                agent = obj[Constants.AGENT_NAME]?.ToString(),
                                startTime = obj[Constants.AGENT_START_TIME]?.ToObject<DateTime>() ?? DateTime.Now,
                            };
                            statusList.Add(status);
                        }
                        collectDict[collectorType] = statusList;
                    }
                }
                return collectDict;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FALIED_TO_CREATE_STATUS_DICT + ex.Message);
                return new Dictionary<CollectorType, List<StartStatus>>();
            }
        }

        private static void WriteStatusFile(JObject jobj)
        {
            try
            {
                // The payload is the indented JSON text, encrypted, then written as Base64 text. A
                // null result from encryption writes nothing and leaves the old file in place.
                byte[] encryptContents = SecurityUtil.EncryptDataBytes(jobj.ToString(Formatting.Indented));
                if (encryptContents != null)
                {
                    File.WriteAllText(DATACOLLECTIONSTATUS_FILENAME, Convert.ToBase64String(encryptContents));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_WRITE_STATUS + ex.Message);
            }
        }

        private static void WriteStatusFile(Dictionary<CollectorType, List<StartStatus>> startedDict)
        {
            try
            {
                // Collectors in the dictionary replace their arrays in the file, and any other
                // top-level properties already in the file are carried over unchanged.
                JObject jobj = ReadStatusFile();
                JObject newJObj = new JObject();
                foreach (var dictItem in startedDict)
                {
                    string collectorName = dictItem.Key.ToString();
                    JArray jarray = new JArray();

                    foreach (var agentItem in dictItem.Value)
                    {
                        JObject agentEntry = new JObject();
                        agentEntry[Constants.AGENT_NAME] = agentItem.agent;
                        agentEntry[Constants.AGENT_START_TIME] = agentItem.startTime;
                        jarray.Add(agentEntry);
                    }

                    newJObj[collectorName] = jarray;
                }

                // The merge happens after the dictionary entries are added, so on a name clash the
                // dictionary's version wins.
                foreach (var objItem in jobj.Properties())
                {
                    if (!newJObj.ContainsKey(objItem.Name))
                    {
                        newJObj[objItem.Name] = objItem.Value;
                    }
                }

                WriteStatusFile(newJObj);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_WRITE_STATUS + ex.Message);
            }
        }

        private static Dictionary<CollectorType, List<StartStatus>> ReadStartedStatus()
        {
            try
            {
                // CreateStatusDictionary already catches its own errors, so in the shown code this
                // catch gives a second empty-dictionary fallback.
                return CreateStatusDictionary();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_READ_STATUS + ex.Message);
                return new Dictionary<CollectorType, List<StartStatus>>();
            }
        }
    }
}
