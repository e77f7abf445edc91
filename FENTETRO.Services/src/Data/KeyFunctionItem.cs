/*
 * Holds a set of numbered function labels with an icon, and orders items by the first label value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENTETRO.Services.Data
{
    public class KeyFunctionItem : IComparable
    {
        public KeyFunctionItem()
        {
            this.Functions = new Dictionary<int, string>();
        }

        public Dictionary<int, string> Functions { get; set; }

        public String Icon { get; set; }

        /// <summary>
        /// Takes the first value of each Functions dictionary in its enumeration order and compares
        /// the two with string.CompareTo. It returns 0, so the items sort as equal, when obj is not
        /// a KeyFunctionItem or either dictionary is null or empty.
        /// </summary>
        public int CompareTo(Object obj)
        {
            var result = 0;
            if (obj is KeyFunctionItem)
            {
                var other = obj as KeyFunctionItem;
                if (other != null && other.Functions != null && other.Functions.Count > 0)
                    if (this.Functions != null && this.Functions.Count > 0)
                        if (this.Functions.Values != null)
                            result = this.Functions.Values.ElementAt(0).CompareTo(other.Functions.Values.ElementAt(0));
            }
            return result;
        }
    }
}
