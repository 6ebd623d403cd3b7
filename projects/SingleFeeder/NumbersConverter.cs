using System;

namespace SingleFeeder
{
    /// <summary>
    /// Stand-in for the missing NumbersConverter, the converter of the licence and trial keys
    /// that NumberWindow, NumbersValidator and SharedControls check. It decodes and makes no
    /// key: no key converts, none is the default key, none is valid, so the checks stay in force.
    /// </summary>
    public static class NumbersConverter
    {
        public static bool ConvertNumbers(string number, out string convertedNumber)
        {
            convertedNumber = null;
            return false;
        }

        public static bool IsDefaultINumber(string iNumber)
        {
            return false;
        }

        public static bool IsDev(string developer)
        {
            return false;
        }

        public static bool IsNTri(string noTrial)
        {
            return false;
        }

        /// <summary>
        /// No trial days remain on any key.
        /// </summary>
        public static int ReadINumberCounter(string iNumber)
        {
            return 0;
        }

        public static DateTime ReConvertINumber(string iNumber)
        {
            throw new NotSupportedException();
        }

        public static string[] SplitINumber(string iNumber)
        {
            throw new NotSupportedException();
        }

        public static string CreateNewINumber()
        {
            throw new NotSupportedException();
        }

        public static string UpdateINumberCounter(string iNumber, int count)
        {
            throw new NotSupportedException();
        }

        public static string ConvertInINumber(DateTime datetime)
        {
            throw new NotSupportedException();
        }
    }
}
