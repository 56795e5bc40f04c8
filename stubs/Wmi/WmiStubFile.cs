// Stand-in for the WMI repository off Windows: reads the JSON description file named by WMI_STUB_FILE.
// { "classes": { "<Class>": [ { "<Property>[:<wmi type>]": value, ... }, ... ] }, "ec": { ... } }
// A query answers with the instances of the class after FROM, filtered by a simple WHERE (=, <>, LIKE, AND, OR).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    internal static class WmiStubFile
    {
        internal static readonly object FileLock = new object();

        private static readonly Dictionary<string, Type> WmiTypes = new Dictionary<string, Type>
        {
            { "uint8", typeof(byte) }, { "sint8", typeof(sbyte) }, { "uint16", typeof(ushort) }, { "sint16", typeof(short) },
            { "uint32", typeof(uint) }, { "sint32", typeof(int) }, { "uint64", typeof(ulong) }, { "sint64", typeof(long) },
            { "real32", typeof(float) }, { "real64", typeof(double) }, { "boolean", typeof(bool) }, { "string", typeof(string) },
        };

        private static string FilePath => Environment.GetEnvironmentVariable("WMI_STUB_FILE");

        // No file: a machine whose WMI has no instances.
        internal static JObject Load()
        {
            var path = FilePath;
            return string.IsNullOrEmpty(path) || !File.Exists(path) ? new JObject() : JObject.Parse(File.ReadAllText(path));
        }

        // Replaces the file in one step, so that a reader never sees it half written.
        internal static void Save(JObject file)
        {
            var temp = FilePath + ".tmp";
            File.WriteAllText(temp, file.ToString(Formatting.Indented));
            File.Replace(temp, FilePath, null);
        }

        internal static List<ManagementBaseObject> Query(string query)
        {
            var match = Regex.Match(query, @"\bFROM\s+(\w+)(?:\s+WHERE\s+(.+))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                throw new ManagementException("Invalid query");
            }
            JObject file;
            lock (FileLock)
            {
                file = Load();
            }
            var instances = (file["classes"] as JObject)?.GetValue(match.Groups[1].Value, StringComparison.OrdinalIgnoreCase) as JArray;
            var result = new List<ManagementBaseObject>();
            foreach (JObject instance in instances ?? new JArray())
            {
                var obj = ToObject<ManagementObject>(instance);
                if (!match.Groups[2].Success || Matches(obj, match.Groups[2].Value))
                {
                    result.Add(obj);
                }
            }
            return result;
        }

        // OR of AND-terms, no parentheses; string comparisons ignore case as WQL does.
        private static bool Matches(ManagementBaseObject obj, string where)
        {
            bool any = false, all = true;
            var terms = Regex.Matches(where, @"(\w+)\s*(<>|!=|=|\bLIKE\b)\s*('(?:[^'\\]|\\.)*'|""(?:[^""\\]|\\.)*""|[^\s()]+)|\b(AND|OR)\b", RegexOptions.IgnoreCase);
            foreach (Match term in terms)
            {
                if (term.Groups[4].Success)
                {
                    if (term.Groups[4].Value.Equals("OR", StringComparison.OrdinalIgnoreCase))
                    {
                        any |= all;
                        all = true;
                    }
                    continue;
                }
                var literal = term.Groups[3].Value;
                if (literal[0] == '\'' || literal[0] == '"')
                {
                    literal = Regex.Replace(literal.Substring(1, literal.Length - 2), @"\\(.)", "$1");
                }
                var value = Convert.ToString(obj[term.Groups[1].Value], CultureInfo.InvariantCulture) ?? string.Empty;
                var op = term.Groups[2].Value.ToUpperInvariant();
                bool result;
                if (op == "LIKE")
                {
                    var pattern = "^" + Regex.Escape(literal).Replace("%", ".*").Replace("_", ".") + "$";
                    result = Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }
                else
                {
                    result = value.Equals(literal, StringComparison.OrdinalIgnoreCase) == (op == "=");
                }
                all &= result;
            }
            return any | all;
        }

        internal static T ToObject<T>(JObject json) where T : ManagementBaseObject, new()
        {
            var obj = new T();
            foreach (var property in json.Properties())
            {
                var colon = property.Name.IndexOf(':');
                var name = colon < 0 ? property.Name : property.Name.Substring(0, colon);
                obj[name] = ToValue(property.Value, colon < 0 ? null : property.Name.Substring(colon + 1));
            }
            return obj;
        }

        // JSON string/bool/integer/float/array/object -> string/bool/int/double/array/embedded object; a WMI type fixes the CLR type.
        private static object ToValue(JToken token, string wmiType)
        {
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            if (wmiType != null)
            {
                var isArray = wmiType.EndsWith("[]");
                var type = WmiTypes[isArray ? wmiType.Substring(0, wmiType.Length - 2) : wmiType];
                return token.ToObject(isArray ? type.MakeArrayType() : type);
            }
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ToObject<ManagementBaseObject>((JObject)token);
                case JTokenType.Array:
                    var items = token.Children().ToList();
                    if (items.Count > 0 && items[0].Type == JTokenType.Object)
                    {
                        return items.Select(item => ToObject<ManagementBaseObject>((JObject)item)).ToArray();
                    }
                    var elementType = items.Count == 0 || items[0].Type == JTokenType.String ? typeof(string)
                        : items[0].Type == JTokenType.Integer ? typeof(int)
                        : items[0].Type == JTokenType.Float ? typeof(double) : typeof(bool);
                    return token.ToObject(elementType.MakeArrayType());
                case JTokenType.Integer:
                    var number = (long)token;
                    return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token;
                default:
                    return (string)token;
            }
        }
    }
}
