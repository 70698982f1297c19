// Stand-in for the WMI classes of System.Management that DevicePresenceMonitor calls (Mono's own
// throws for every WMI call). It evaluates no query: the attached devices are the *.txt files in
// the device folder (DeviceFolder), each line a property as name=value, and an event arrives
// whenever that folder changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class WqlEventQuery
    {
        public WqlEventQuery(string queryText)
        {
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher : IDisposable
    {
        private FileSystemWatcher folderWatcher;

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(WqlEventQuery query)
        {
        }

        /// <summary>
        /// Watches nothing while the device folder is unset or missing.
        /// </summary>
        public void Start()
        {
            string root = DeviceFolder.Root;
            if (folderWatcher != null || string.IsNullOrEmpty(root) || !Directory.Exists(root))
                return;
            folderWatcher = new FileSystemWatcher(root);
            FileSystemEventHandler changed = (sender, e) => EventArrived?.Invoke(this, new EventArrivedEventArgs());
            folderWatcher.Created += changed;
            folderWatcher.Changed += changed;
            folderWatcher.Deleted += changed;
            folderWatcher.Renamed += (sender, e) => changed(sender, e);
            folderWatcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            if (folderWatcher != null)
                folderWatcher.EnableRaisingEvents = false;
        }

        public void Dispose()
        {
            if (folderWatcher != null)
                folderWatcher.Dispose();
            folderWatcher = null;
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        internal ManagementObject(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                    properties[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
        }

        public object this[string propertyName]
        {
            get { return properties.TryGetValue(propertyName, out string value) ? value : null; }
        }

        /// <summary>
        /// The properties were read in full, so no handle is left to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly ManagementObject[] objects;

        internal ManagementObjectCollection(ManagementObject[] objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator() => objects.GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(string scope, string queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            string root = DeviceFolder.Root;
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                return new ManagementObjectCollection(new ManagementObject[0]);
            string[] files = Directory.GetFiles(root, "*.txt");
            Array.Sort(files, StringComparer.Ordinal);
            return new ManagementObjectCollection(Array.ConvertAll(files, file => new ManagementObject(file)));
        }

        public void Dispose()
        {
        }
    }
}
