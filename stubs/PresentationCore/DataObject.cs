// Stands in for WPF's System.Windows.DataObject under Mono (the tests, the Satellite example): keeps
// what SetData puts under a format name and gives it back through GetData; no clipboard behind it.
using System.Collections.Generic;

namespace System.Windows
{
    public class DataObject
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public void SetData(string format, object data)
        {
            this.data[format] = data;
        }

        public object GetData(string format)
        {
            object value;
            return data.TryGetValue(format, out value) ? value : null;
        }
    }
}
