using System;

namespace SingleFeeder
{
    /// <summary>
    /// Exception raised while installing
    /// </summary>
    public class SFInstallerException : Exception
    {
        /// <summary>
        /// Constructor with the default installation error message
        /// </summary>
        public SFInstallerException()
            : base(SharedTextResources.Message_ErrorDuringInstallation)
        {
        }

        /// <summary>
        /// Constructor with a custom message
        /// </summary>
        /// <param name="message">error message</param>
        public SFInstallerException(string message)
            : base(message)
        {
        }
    }
}
