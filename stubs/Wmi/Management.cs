// Stand-in for System.Management (WMI), which Mono does not implement. Query results, method answers and events come
// from the description file named by the environment variable WMI_STUB_FILE (see WmiStubFile.cs and EmbeddedController.cs).
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException() { }
        public ManagementException(string message) : base(message) { }
    }

    public class ConnectionOptions
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Authority { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path) { }
        public ManagementScope(string path, ConnectionOptions options) { }
        public void Connect() { }
    }

    public abstract class ManagementQuery
    {
        public virtual string QueryString { get; set; }
    }

    public class ObjectQuery : ManagementQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class EventQuery : ManagementQuery
    {
        public EventQuery(string query) { QueryString = query; }
    }

    public class ManagementObjectSearcher : Component
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString) { query = queryString; }
        public ManagementObjectSearcher(string scope, string queryString) { query = queryString; }
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { this.query = query.QueryString; }

        public ManagementObjectCollection Get() => new ManagementObjectCollection(WmiStubFile.Query(query));
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items) { this.items = items; }

        public int Count => items.Count;
        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(items);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementBaseObject> items;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> items) { this.items = items; }

            public ManagementBaseObject Current => items[index];
            object IEnumerator.Current => Current;
            public bool MoveNext() => ++index < items.Count;
            public void Reset() { index = -1; }
            public void Dispose() { }
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // A property the description file does not give reads as null (a property without value).
        public object this[string propertyName]
        {
            get { values.TryGetValue(propertyName, out var value); return value; }
            set { values[propertyName] = value; }
        }

        public PropertyDataCollection Properties => new PropertyDataCollection(this);
        public object GetPropertyValue(string propertyName) => this[propertyName];
        public void SetPropertyValue(string propertyName, object propertyValue) => this[propertyName] = propertyValue;
        public void Dispose() { }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject owner;

        internal PropertyDataCollection(ManagementBaseObject owner) { this.owner = owner; }

        public PropertyData this[string propertyName] => new PropertyData(owner, propertyName);
    }

    public class PropertyData
    {
        private readonly ManagementBaseObject owner;

        internal PropertyData(ManagementBaseObject owner, string name) { this.owner = owner; Name = name; }

        public string Name { get; }
        public object Value { get => owner[Name]; set => owner[Name] = value; }
    }

    public class InvokeMethodOptions { }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementBaseObject GetMethodParameters(string methodName) => new ManagementBaseObject();

        // An instance that holds a property named like the method answers with it; otherwise the method is the
        // BIOS interface method, answered by the embedded-controller emulation.
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            return this[methodName] as ManagementBaseObject ?? EmbeddedController.Invoke(methodName, inParameters);
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path) { }

        public ManagementObject CreateInstance() => new ManagementObject();
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs { }

    // Raises EventArrived when the EC notification buffer ("ec"."notify") changes in the description file.
    public class ManagementEventWatcher : Component
    {
        private const int PollMilliseconds = 250;
        private Timer timer;
        private string seen;

        public ManagementEventWatcher(ManagementScope scope, EventQuery query) { }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            lock (this)
            {
                seen = EmbeddedController.ReadNotifyBuffer();
                timer = timer ?? new Timer(Poll, null, PollMilliseconds, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                timer?.Dispose();
                timer = null;
            }
        }

        private void Poll(object state)
        {
            var now = EmbeddedController.ReadNotifyBuffer();
            if (now != null)
            {
                bool changed = seen != null && now != seen;
                seen = now;
                if (changed)
                {
                    EventArrived?.Invoke(this, new EventArrivedEventArgs());
                }
            }
            lock (this)
            {
                timer?.Change(PollMilliseconds, Timeout.Infinite);
            }
        }

        protected override void Dispose(bool disposing)
        {
            Stop();
            base.Dispose(disposing);
        }
    }
}
