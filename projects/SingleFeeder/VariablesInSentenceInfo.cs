using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Positions of the variables in a simplified sentence. The first sentence of a span fills it
    /// (and activates it); every other sentence must show its variables at the same indexes.
    /// </summary>
    public class VariablesInSentenceInfo
    {
        public class Item
        {
            public int Index { get; set; }
            public string VariableName { get; set; }
        }

        public VariablesInSentenceInfo()
        {
            Items = new List<Item>();
        }

        public List<Item> Items { get; private set; }
        public bool Active { get; private set; }

        public void Activate()
        {
            Active = true;
        }

        public void Add(int index, string variableName)
        {
            Items.Add(new Item { Index = index, VariableName = variableName });
        }

        public bool IndexesEqual(VariablesInSentenceInfo other)
        {
            return other != null && Items.Select(item => item.Index).OrderBy(i => i).SequenceEqual(other.Items.Select(item => item.Index).OrderBy(i => i));
        }
    }
}
