// Stand-in for System.ServiceProcess.ServiceController, which Mono does not implement. A service's state is the State
// of the Win32_Service instance with that Name in the description file named by WMI_STUB_FILE, read at each call.
using System.ComponentModel;
using System.Management;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    public class ServiceController : Component
    {
        private readonly string name;

        public ServiceController(string name) { this.name = name; }

        // Win32_Service reports "Running", "Stop Pending"...; a service that is not listed does not exist.
        public ServiceControllerStatus Status
        {
            get
            {
                var services = WmiStubFile.Query("SELECT * FROM Win32_Service WHERE Name = '" + name.Replace("'", "\\'") + "'");
                if (services.Count == 0)
                {
                    throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
                }
                return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), Convert.ToString(services[0]["State"]).Replace(" ", ""), true);
            }
        }
    }
}
