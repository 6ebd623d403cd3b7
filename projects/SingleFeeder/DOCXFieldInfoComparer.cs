/*
 * Treats two DOCXFieldInfo objects as equal when both are null, or when their Code and Value
 * joined into one string match. It hashes that same joined string, so equal items give equal hash
 * codes in sets and dictionaries.
 */
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    class DOCXFieldInfoComparer : IEqualityComparer<DOCXFieldInfo>
    {
        public bool Equals(DOCXFieldInfo x, DOCXFieldInfo y)
        {
            // True when both or neither are null; a single null gives false.
            if ((x == null) == (y == null))
            {
                if (x == null) //--- Both are Nulls.
                    return true;
                else
                {
                    return (JoinData(x) == JoinData(y));
                }
            }
            else
            {
                return false;
            }
        }

        public int GetHashCode(DOCXFieldInfo obj)
        {
            return (JoinData(obj).GetHashCode());
        }

        private string JoinData(DOCXFieldInfo obj)
        {
            if (obj == null)
                return (string.Empty);
            else
                return (string.Concat(obj.Code, obj.Value));
        }
    }
}
