/*
 * Holds one record of five values as plain get/set properties over private fields, with no
 * validation, so every value, including null strings, is stored exactly as given.
 */
using System;

namespace sfEditor_
{
    public class DemoClass
    {
        private int id;
        private string name;
        private string company;
        private bool isComplete;
        /// <summary>
        /// Until assigned, dueDate stays DateTime.MinValue and isComplete stays false.
        /// </summary>
        private DateTime dueDate;
        public int ID
        {
            get => id;
            set => id = value;
        }

        public string Name
        {
            get => name;
            set => name = value;
        }

        public string Company
        {
            get => company;
            set => company = value;
        }

        public bool IsComplete
        {
            get => isComplete;
            set => isComplete = value;
        }

        public DateTime DueDate
        {
            get => dueDate;
            set => dueDate = value;
        }
    }
}
