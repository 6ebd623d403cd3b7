/*
 * Holds a variable's name and id, built either directly or from a row dictionary keyed by
 * TblVariableColumn. valueString and valueId are not set by either constructor.
 */
using System;
using System.Collections.Generic;

namespace SingleFeeder
{
    public class VariableNode
    {
        public string name;
        public int ID;
        public string valueString;
        public int valueId;

        public VariableNode(string name, int ID)
        {
            this.name = name;
            this.ID = ID;
        }

        public VariableNode(Dictionary<Enum, object> item)
        {
            // A missing or null id becomes -1, and a missing or null name becomes an empty string.
            this.ID = (item.ContainsKey(TblVariableColumn.id_variables) && null != item[TblVariableColumn.id_variables])
                ? (Int32)item[TblVariableColumn.id_variables]
                : -1;

            this.name = (item.ContainsKey(TblVariableColumn.name) && null != item[TblVariableColumn.name])
                ? (string)item[TblVariableColumn.name]
                : string.Empty;
        }

        /// <summary>
        /// Builds one node per row, in row order.
        /// </summary>
        public static List<VariableNode> NewList(List<Dictionary<Enum, object>> items)
        {
            var list = new List<VariableNode>();

            foreach (var item in items)
            {
                list.Add(new VariableNode(item));
            }

            return list;
        }
    }
}
