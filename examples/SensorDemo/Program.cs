using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using DalveMex;

namespace SensorDemo
{
    /// <summary>
    /// SensorDemo INDEX:SUBINDEX...  e.g. SensorDemo 0:0 2:3 5:0 5:2
    /// Enables each named sensor, prints every reading the library calls back with, polls the enabled proximity
    /// sub-indexes, then disables the sensors and uninitializes the library. The library logs to DalveMex.log.
    /// </summary>
    internal static unsafe class Program
    {
        /// <summary>Structure the library calls back with, by sensor index and sub-index.</summary>
        private static readonly Dictionary<(uint, uint), Type> DataTypes = new Dictionary<(uint, uint), Type>
        {
            { (0, 0), typeof(ASL_AccelDefaultData) }, { (0, 1), typeof(ASL_AccelSimpleOrientationData) }, { (0, 2), typeof(ASL_AccelRawCustomData) },
            { (1, 0), typeof(ASL_GyroDefaultData) },
            { (2, 0), typeof(ASL_MagDefaultData) }, { (2, 1), typeof(ASL_MagRotVectorData) }, { (2, 2), typeof(ASL_MagRawCustomData) }, { (2, 3), typeof(ASL_MagCompassData) },
            { (3, 0), typeof(ASL_SRADefaultData) },
            { (4, 0), typeof(ASL_ACSDefaultData) }, { (4, 1), typeof(ASL_ACSCustomData) },
            { (5, 0), typeof(ASL_PRXDefaultData) }, { (5, 1), typeof(ASL_PRXCustomDefaultData) }, { (5, 2), typeof(ASL_PRXRecorderData) },
            { (5, 3), typeof(ASL_PRXFaceInfo) }, { (5, 4), typeof(ASL_PRXGesturePostureInfo) },
            { (7, 0), typeof(ASL_Gyro2CustomDefaultData) },
            { (16, 1), typeof(ASL_VirtualCustomData) },
        };

        private static readonly CBOnEvent Callback = OnEvent;

        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: SensorDemo INDEX:SUBINDEX...   (e.g. 0:0 2:3 5:0 5:2)");
                return 2;
            }
            using (FileStream log = new FileStream("DalveMex.log", FileMode.Create))
            {
                Console.WriteLine("LanletraLibInitialize -> " + Status(LanletraSensorSupportFunc.LanletraLibInitialize(Callback, log, null)));
                List<ASL_ARG_IN> enabled = new List<ASL_ARG_IN>();
                foreach (string arg in args)
                {
                    string[] parts = arg.Split(':');
                    ASL_ARG_IN inArg = new ASL_ARG_IN { uiSensorIdx = uint.Parse(parts[0]), uiSensorSubIdx = parts.Length > 1 ? uint.Parse(parts[1]) : 0 };
                    uint status = LanletraSensorSupportFunc.LanletraLibEnableSensor(&inArg);
                    Console.WriteLine("LanletraLibEnableSensor " + arg + " -> " + Status(status));
                    if (status == 0)
                        enabled.Add(inArg);
                }

                Thread.Sleep(1000);

                foreach (ASL_ARG_IN sensor in enabled)
                {
                    ASL_ARG_IN inArg = sensor;
                    if (inArg.uiSensorIdx != 5)
                        continue;
                    byte* buffer = stackalloc byte[Marshal.SizeOf(DataTypes[(5, inArg.uiSensorSubIdx)])];
                    ASL_ARG_OUT outArg = new ASL_ARG_OUT { uiBufferData = buffer };
                    uint status = LanletraSensorSupportFunc.LanletraLibGetSensorData(&inArg, &outArg);
                    Console.WriteLine("LanletraLibGetSensorData 5:" + inArg.uiSensorSubIdx + " -> " + Status(status) + (status == 0 ? " " + Describe(DataTypes[(5, inArg.uiSensorSubIdx)], buffer) : ""));
                }

                foreach (ASL_ARG_IN sensor in enabled)
                {
                    ASL_ARG_IN inArg = sensor;
                    Console.WriteLine("LanletraLibDisableSensor " + inArg.uiSensorIdx + ":" + inArg.uiSensorSubIdx + " -> " + Status(LanletraSensorSupportFunc.LanletraLibDisableSensor(&inArg)));
                }
                Console.WriteLine("LanletraLibUninitialize -> " + Status(LanletraSensorSupportFunc.LanletraLibUninitialize()));
            }
            return 0;
        }

        private static string Status(uint status) => status == 0 ? "success" : "failure";

        private static uint OnEvent(void* pInParam, void* pOutParam)
        {
            ASL_ARG_IN* inArg = (ASL_ARG_IN*)pInParam;
            ASL_ARG_OUT* outArg = (ASL_ARG_OUT*)pOutParam;
            string data = DataTypes.TryGetValue((inArg->uiSensorIdx, inArg->uiSensorSubIdx), out Type type)
                ? Describe(type, (byte*)outArg->uiBufferData)
                : outArg->uiLength + " bytes";
            Console.WriteLine("event " + inArg->uiSensorIdx + ":" + inArg->uiSensorSubIdx + " " + data);
            return 0;
        }

        /// <summary>The fields of the structure at p, as name=value (arrays without their trailing zeros).</summary>
        private static string Describe(Type type, byte* p)
        {
            List<string> fields = new List<string>();
            foreach (FieldInfo field in type.GetFields())
            {
                byte* q = p + (int)Marshal.OffsetOf(type, field.Name);
                FixedBufferAttribute buffer = field.GetCustomAttribute<FixedBufferAttribute>();
                if (buffer != null)
                {
                    List<object> values = new List<object>();
                    for (int i = 0; i < buffer.Length; i++)
                        values.Add(Read(buffer.ElementType, q + i * Marshal.SizeOf(buffer.ElementType)));
                    while (values.Count > 0 && Convert.ToDouble(values[values.Count - 1]) == 0)
                        values.RemoveAt(values.Count - 1);
                    fields.Add(field.Name + "=[" + string.Join(",", values) + "]");
                }
                else
                    fields.Add(field.Name + "=" + (field.FieldType.IsPrimitive ? Read(field.FieldType, q) : "{" + Describe(field.FieldType, q) + "}"));
            }
            return string.Join(" ", fields);
        }

        private static object Read(Type type, byte* q)
        {
            if (type == typeof(float)) return *(float*)q;
            if (type == typeof(int)) return *(int*)q;
            if (type == typeof(ulong)) return *(ulong*)q;
            return *(uint*)q;
        }
    }
}
