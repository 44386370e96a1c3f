// Stand-in for WMI (System.Management), which Mono does not implement, and for the laptop
// firmware's WMI class BRIVERIAManagement in root\WMI. The device is the text file that the
// environment variable BRIVERIA_DEVICE names, holding the control value as a number (bit 0
// switch-on, bit 1 low voltage): while the file exists the class has one instance, named after
// the file, and its device_status method returns the file's value as ctrl_param.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// The firmware device behind BRIVERIAManagement.
    /// </summary>
    static class BriveriaDevice
    {
        public const string Scope = @"root\WMI";
        public const string ClassName = "BRIVERIAManagement";
        public const string Method = "device_status";

        /// <summary>
        /// Name of the one instance, or null while the device file is missing.
        /// </summary>
        public static string InstanceName
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("BRIVERIA_DEVICE");
                return !String.IsNullOrEmpty(file) && File.Exists(file) ? Path.GetFullPath(file) : null;
            }
        }

        public static string PathOf(string instanceName)
        {
            return String.Format("{0}.InstanceName='{1}'", ClassName, instanceName);
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ObjectGetOptions
    {
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementBaseObject : IDisposable
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!m_Properties.TryGetValue(propertyName, out value))
                    throw new ManagementException("Not found");
                return value;
            }
            set { m_Properties[propertyName] = value; }
        }

        public void Dispose()
        {
            m_Properties.Clear();
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly string m_Scope;
        private readonly string m_Path;

        public ManagementObject(string scopeString, string pathString, ObjectGetOptions options)
        {
            m_Scope = scopeString;
            m_Path = pathString;
        }

        internal ManagementObject(string instanceName) : this(BriveriaDevice.Scope, BriveriaDevice.PathOf(instanceName), null)
        {
            this["InstanceName"] = instanceName;
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            // Binds to the instance on use, as WMI does: it must be there now.
            string instanceName = BriveriaDevice.InstanceName;
            if (instanceName == null || !String.Equals(m_Scope, BriveriaDevice.Scope, StringComparison.OrdinalIgnoreCase)
                || m_Path != BriveriaDevice.PathOf(instanceName))
                throw new ManagementException("Not found");
            if (methodName != BriveriaDevice.Method)
                throw new ManagementException("Method not found");

            ManagementBaseObject inParameters = new ManagementBaseObject();
            inParameters["device_id"] = (UInt32)0;
            return inParameters;
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            GetMethodParameters(methodName);
            if (!(inParameters["device_id"] is UInt32))
                throw new ManagementException("Type mismatch");

            ManagementBaseObject outParameters = new ManagementBaseObject();
            try
            {
                outParameters["ctrl_param"] = UInt32.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("BRIVERIA_DEVICE")).Trim());
            }
            catch (Exception ex)
            {
                throw new ManagementException(ex.Message);
            }
            return outParameters;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObjectSearcher
    {
        private readonly string m_Scope;
        private readonly string m_Query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            m_Scope = scope;
            m_Query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection found = new ManagementObjectCollection();
            string instanceName = BriveriaDevice.InstanceName;
            if (instanceName != null && String.Equals(m_Scope, BriveriaDevice.Scope, StringComparison.OrdinalIgnoreCase)
                && String.Equals(m_Query.Trim(), "SELECT * FROM " + BriveriaDevice.ClassName, StringComparison.OrdinalIgnoreCase))
                found.Add(new ManagementObject(instanceName));
            return found;
        }
    }
}
