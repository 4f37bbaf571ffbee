/*
 * Stand-in for a WMI object: named property values, read through the indexer or
 * Properties[name].Value.
 */
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        public Dictionary<string, PropertyData> Properties { get; } = new Dictionary<string, PropertyData>();

        // 이름, 값, 이름, 값, ...
        internal ManagementObject(params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
                Properties[(string)namesAndValues[i]] = new PropertyData { Value = namesAndValues[i + 1] };
        }

        public object this[string propertyName] => Properties[propertyName].Value;
    }

    public class PropertyData
    {
        public object Value { get; set; }
    }
}
