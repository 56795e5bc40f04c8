// Stand-in for the embedded controller (EC) behind the BIOS WMI interface method off Windows. It keeps its state in the
// "ec" section of the description file named by WMI_STUB_FILE:
//   "ec": { "registers": { "0x0A": 7, "0x0B": 1 },   register file: a write sets a register, a read returns it (missing: 0)
//           "readOnly": [ "0x0B" ],                   registers that keep their value on a write (optional)
//           "notify": "00 01 0C ..." }                notification buffer (hex bytes), returned by the read-notify command
// Writes are saved back to the file. Commands (in InData): CommandType 0x45 with Command 1 = read (Data: offset, count),
// Command 2 = write (Data: offset, count, values); CommandType 0 with Command 0x20019 = read the notification buffer.
// The output size is the number at the end of the method name (hpqBIOSInt128 -> 128 bytes).
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    internal static class EmbeddedController
    {
        private const uint CommandTypeEC = 0x45;
        private const uint CommandRead = 1;
        private const uint CommandWrite = 2;
        private const uint CommandTypeNotify = 0;
        private const uint CommandReadNotify = 0x20019;
        private const uint ReturnCodeInvalidCommand = 3;

        internal static ManagementBaseObject Invoke(string methodName, ManagementBaseObject inParameters)
        {
            var inData = (ManagementBaseObject)inParameters["InData"];
            var command = Convert.ToUInt32(inData["Command"]);
            var commandType = Convert.ToUInt32(inData["CommandType"]);
            var data = (byte[])inData["hpqBData"];
            var outData = new byte[int.Parse("0" + Regex.Match(methodName, @"\d*$").Value)];
            uint returnCode = 0;
            lock (WmiStubFile.FileLock)
            {
                var file = WmiStubFile.Load();
                var ec = file["ec"] as JObject ?? throw new ManagementException("Invalid method " + methodName);
                var registers = ec["registers"] as JObject ?? new JObject();
                if (commandType == CommandTypeEC && command == CommandRead)
                {
                    for (var i = 0; i < data[1] && i < outData.Length; i++)
                    {
                        outData[i] = (byte)(registers.Properties().FirstOrDefault(r => Offset(r.Name) == data[0] + i)?.Value ?? 0);
                    }
                }
                else if (commandType == CommandTypeEC && command == CommandWrite)
                {
                    for (var i = 0; i < data[1]; i++)
                    {
                        var offset = data[0] + i;
                        if (ec["readOnly"]?.Any(r => Offset(r.ToString()) == offset) == true)
                        {
                            continue;
                        }
                        registers.Properties().Where(r => Offset(r.Name) == offset).ToList().ForEach(r => r.Remove());
                        registers["0x" + offset.ToString("X2")] = data[2 + i];
                    }
                    ec["registers"] = registers;
                    WmiStubFile.Save(file);
                }
                else if (commandType == CommandTypeNotify && command == CommandReadNotify)
                {
                    var buffer = NotifyBytes(ec);
                    Array.Copy(buffer, outData, Math.Min(buffer.Length, outData.Length));
                }
                else
                {
                    returnCode = ReturnCodeInvalidCommand;
                }
            }
            var dataOut = new ManagementBaseObject();
            dataOut["rwReturnCode"] = returnCode;
            dataOut["Data"] = outData;
            var result = new ManagementBaseObject();
            result["OutData"] = dataOut;
            return result;
        }

        // The notification buffer as it stands in the file now, or null while the file cannot be read.
        internal static string ReadNotifyBuffer()
        {
            try
            {
                var ec = WmiStubFile.Load()["ec"] as JObject;
                return ec == null ? string.Empty : BitConverter.ToString(NotifyBytes(ec));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static byte[] NotifyBytes(JObject ec)
        {
            var hex = Regex.Replace((string)ec["notify"] ?? string.Empty, @"\s", string.Empty);
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private static int Offset(string key)
        {
            return key.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(key.Substring(2), 16) : int.Parse(key);
        }
    }
}
