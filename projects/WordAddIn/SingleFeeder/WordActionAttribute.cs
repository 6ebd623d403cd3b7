/*
 * Tags a class with the single WordAction it serves; the value is fixed at construction.
 */
using System;

namespace SingleFeeder
{
    public class WordActionAttribute : Attribute
    {
        public WordAction Action { get; private set; }

        public WordActionAttribute(WordAction action)
        {
            this.Action = action;
        }
    }
}
