// Stand-in for System.Management (WMI), only as GalneNor and JaltaRia call it: a query
// "SELECT * FROM <class> [WHERE <property> LIKE '<pattern>']" over Win32_OperatingSystem (this
// machine's OS name) and Win32_PnPEntity (the simulated hub of the hub file, shared/HOST.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HostStubs;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> Properties)
        {
            properties = new Dictionary<string, object>(Properties, StringComparer.OrdinalIgnoreCase);
        }

        public object GetPropertyValue(string PropertyName)
        {
            if (!properties.ContainsKey(PropertyName)) throw new ManagementException("Not found");
            return properties[PropertyName];
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string Message) : base(Message) { }
    }

    public class ManagementObjectCollection : List<ManagementObject> { }

    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string Query)
        {
            query = Query;
        }

        public ManagementObjectCollection Get()
        {
            // Only SELECT * FROM a class with at most one WHERE ... LIKE test is parsed here. Real
            // WQL also takes property lists, other operators and AND/OR, and these throw
            // ManagementException in this stub.
            Match select = Regex.Match(query, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s+LIKE\s+'((?:[^'\\]|\\.)*)')?\s*$", RegexOptions.IgnoreCase);
            if (!select.Success) throw new ManagementException("Invalid query");

            ManagementObjectCollection result = new ManagementObjectCollection();
            foreach (Dictionary<string, object> instance in Instances(select.Groups[1].Value))
            {
                if (select.Groups[2].Success)
                {
                    object value;
                    if (!instance.TryGetValue(select.Groups[2].Value, out value) || !Like(Convert.ToString(value), select.Groups[3].Value))
                        continue;
                }
                result.Add(new ManagementObject(instance));
            }
            return result;
        }

        /// <summary>WQL LIKE: '%' any run, '_' any one character, '\' escapes the next one; case-insensitive.</summary>
        private static bool Like(string Value, string Pattern)
        {
            string regex = "";
            for (int i = 0; i < Pattern.Length; i++)
            {
                char c = Pattern[i];
                if (c == '\\' && i + 1 < Pattern.Length) regex += Regex.Escape(Pattern[++i].ToString());
                else if (c == '%') regex += ".*";
                else if (c == '_') regex += ".";
                else regex += Regex.Escape(c.ToString());
            }
            return Regex.IsMatch(Value, "^" + regex + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static IEnumerable<Dictionary<string, object>> Instances(string ClassName)
        {
            // Win32_OperatingSystem gives one instance with only a Caption, read from
            // /etc/os-release, where Windows gives its own name and many more properties.
            if (ClassName.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                string caption = "Linux";
                if (File.Exists("/etc/os-release"))
                {
                    string line = File.ReadAllLines("/etc/os-release").FirstOrDefault(l => l.StartsWith("PRETTY_NAME="));
                    if (line != null) caption = line.Substring("PRETTY_NAME=".Length).Trim('"');
                }
                yield return new Dictionary<string, object> { { "Caption", caption } };
            }
            else if (ClassName.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
            {
                List<string[]> hub = HubFile.Read();
                if (hub == null) yield break;
                string deviceId = HubFile.Value(hub, "connection") == "i2c" ? @"ACPI\SMO91D0\1"
                    : @"USB\VID_0483&PID_" + (HubFile.Value(hub, "mode") == "bootloader" ? "91D0" : "91D1") + @"\1";
                // Win32_PnPEntity yields at most this one device, while Windows lists every Plug
                // and Play device.
                yield return new Dictionary<string, object> { { "DeviceID", deviceId }, { "ConfigManagerErrorCode", (uint)0 }, { "Status", "OK" } };
            }
        }
    }
}
