/*
 * Stand-in for System.Management (WMI) off Windows, built into the program only there. It holds
 * the types and members that H_WMI calls, with the firmware's APGeAction object of \\.\root\wmi
 * behind them: SetFunction stores the charge status and low limit from uiInput, and GetFunction
 * with uiInput 4 answers from them. The state lives in the running process and starts as the
 * firmware's does, charging on AC only (31) with limit 0.
 */
using System;
using System.Collections.Generic;

namespace System.Management
{
    public class ConnectionOptions
    {
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementScope
    {
        public string Path { get; private set; }

        public ManagementScope(string path, ConnectionOptions options)
        {
            Path = path;
        }

        public void Connect()
        {
        }
    }

    public class ObjectQuery
    {
        public string QueryString { get; private set; }

        public ObjectQuery(string query)
        {
            QueryString = query;
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private ManagementScope scope;
        private ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        /// <summary>
        /// Finds the one APGeAction object for "SELECT * FROM APGeAction" in \\.\root\wmi, and no
        /// object for any other class or scope.
        /// </summary>
        public List<ManagementObject> Get()
        {
            List<ManagementObject> found = new List<ManagementObject>();
            string className = query.QueryString.Substring(query.QueryString.LastIndexOf(' ') + 1);
            if (string.Equals(scope.Path, @"\\.\root\wmi", StringComparison.OrdinalIgnoreCase) &&
                string.Equals(className, "APGeAction", StringComparison.OrdinalIgnoreCase))
            {
                found.Add(new ManagementObject());
            }
            return found;
        }

        public void Dispose()
        {
        }
    }

    public class PropertyData
    {
        public object Value { get; set; }
    }

    public class ManagementBaseObject
    {
        public Dictionary<string, PropertyData> Properties { get; } = new Dictionary<string, PropertyData>();

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
            set { Properties[propertyName] = new PropertyData { Value = value }; }
        }
    }

    /// <summary>
    /// The APGeAction object. uiInput holds the command in bits 0-7; for command 4, SetFunction
    /// takes the charge status from bits 8-15 and the low limit from bits 16-23. uiOutput is 0 in
    /// the low byte on success, and GetFunction adds the status and limit at the same bits.
    /// </summary>
    public class ManagementObject
    {
        private static ulong chargeStatus = 31;
        private static ulong lowLimit = 0;

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            ulong input = Convert.ToUInt64(inParameters["uiInput"]);
            ulong output = 1;
            if ((input & 0xFF) == 4 && methodName == "SetFunction")
            {
                chargeStatus = (input >> 8) & 0xFF;
                lowLimit = (input >> 16) & 0xFF;
                output = 0;
            }
            else if ((input & 0xFF) == 4 && methodName == "GetFunction")
            {
                output = chargeStatus << 8 | lowLimit << 16;
            }
            ManagementBaseObject result = new ManagementBaseObject();
            result["uiOutput"] = output;
            return result;
        }
    }
}
