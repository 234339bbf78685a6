// Stand-in for System.Management (WMI: ManagementClass, ManagementObjectSearcher and their results).
// Linux has no WMI and Mono's System.Management throws NotImplementedException, so every class and
// query here has no instances: GetInstances() and Get() return empty collections.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    internal class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public PropertyDataCollection Properties => new PropertyDataCollection(this);

        public object this[string propertyName] => GetPropertyValue(propertyName);

        public object GetPropertyValue(string propertyName)
        {
            // An unknown property throws KeyNotFoundException in this stub. System.Management
            // throws ManagementException instead.
            if (!values.TryGetValue(propertyName, out object value))
                throw new KeyNotFoundException(propertyName);
            return value;
        }
    }

    internal class ManagementObject : ManagementBaseObject
    {
    }

    internal class PropertyData
    {
        private readonly ManagementBaseObject owner;

        internal PropertyData(ManagementBaseObject owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; }

        public object Value => owner.GetPropertyValue(Name);
    }

    internal class PropertyDataCollection
    {
        private readonly ManagementBaseObject owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            this.owner = owner;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!owner.values.ContainsKey(propertyName))
                    throw new KeyNotFoundException(propertyName);
                return new PropertyData(owner, propertyName);
            }
        }
    }

    internal class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            this.items = items;
        }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(items);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// This does nothing here, while System.Management releases the underlying COM objects.
        /// </summary>
        public void Dispose()
        {
        }

        internal class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementBaseObject> items;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> items)
            {
                this.items = items;
            }

            public ManagementBaseObject Current => items[index];

            object IEnumerator.Current => Current;

            public bool MoveNext() => ++index < items.Count;

            public void Reset() => index = -1;

            public void Dispose()
            {
            }
        }
    }

    internal class ManagementClass : ManagementObject
    {
        public ManagementClass(string path)
        {
        }

        // No WMI repository on this platform: a class has no instances.
        public ManagementObjectCollection GetInstances() =>
            new ManagementObjectCollection(new List<ManagementBaseObject>());
    }

    internal class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        // No WMI repository on this platform: a query has no results.
        public ManagementObjectCollection Get() =>
            new ManagementObjectCollection(new List<ManagementBaseObject>());
    }
}
