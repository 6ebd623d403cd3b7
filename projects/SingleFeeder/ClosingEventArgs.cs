using System;

namespace SingleFeeder
{
    /// <summary>
    /// Used to enable the extended handle of the clsoing event with the signal success/ no sucess.
    /// </summary>
    public class ClosingEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor, so every handler reads the value the raiser chose.
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        /// CTor.
        /// </summary>
        /// <param name="success">true: request the clsoing of the app with database synchronizization. 
        /// false: canel clocing of the app at all</param>
        public ClosingEventArgs(bool success)
        {
            this.Success = success;
        }
    }
}
