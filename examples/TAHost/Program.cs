using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using HPAExternalAppLib.Model;
using HPAExternalAppLib.Model.ExternalConnectors;

namespace TAHost
{
    /// <summary>
    /// Does the host's part for the plug-in in TelemetryTAWrapper.dll: load, start, print and acknowledge
    /// each delivery, then stop and dispose on Enter (or after the number of seconds given as argument).
    /// </summary>
    internal class Program : ISender
    {
        public string Name => "TAHost";

        private static int Main(string[] args)
        {
            string pluginFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TelemetryTAWrapper.dll");
            Type pluginType = Assembly.LoadFrom(pluginFile).GetTypes().First(t => typeof(IExternalEventMonitor).IsAssignableFrom(t));
            var plugin = (IExternalEventMonitor)Activator.CreateInstance(pluginType);
            var host = new Program();

            if (!plugin.OnLoad(null))
            {
                Console.WriteLine(plugin.Name + ": OnLoad failed");
                return 1;
            }

            plugin.NotifyEvent += (sender, data) =>
            {
                Console.WriteLine(string.Join(",", data.OutputMetadata.DataClassID) + " " + data.OutputMetadata.DataOutputChannel + " " + data.OutputMetadata.OutputDataKind);
                Console.WriteLine(data.JsonData);
                ((IAcknowledge)sender).OnComplete(host);
            };
            bool started = plugin.OnStart(null);
            Console.WriteLine(plugin.Name + ": OnStart " + started);

            if (args.Length > 0)
            {
                Thread.Sleep(int.Parse(args[0]) * 1000);
            }
            else
            {
                Console.ReadLine();
            }

            Console.WriteLine(plugin.Name + ": Stop " + plugin.Stop());
            plugin.Dispose();
            return started ? 0 : 1;
        }
    }
}
