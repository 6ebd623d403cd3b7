namespace DatabaseManagement
{
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;

    /// <summary>
    /// Defines the <see cref="Component2" />
    /// </summary>
    internal class Component2
    {
        /// <summary>
        /// The InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// The components
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="Component2"/> class.
        /// </summary>
        public Component2()
        {
        }
    }
}
