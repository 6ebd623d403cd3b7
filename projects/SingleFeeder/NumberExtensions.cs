using System;
using System.Drawing;

namespace SingleFeeder
{
    /// <summary>
    /// Unit conversions of numbers.
    /// </summary>
    public static class NumberExtensions
    {
        /// <summary>
        /// Device-independent pixels (1/96 inch) in pixels of the current screen.
        /// </summary>
        public static double DipsToCurrentUnit(this double dips)
        {
            using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
            {
                return dips * screen.DpiY / 96.0;
            }
        }
    }
}
