// Stand-in for VSTO (Microsoft.Office.Tools[.Word/.Ribbon], Microsoft.VisualStudio.Tools.Applications.Runtime): the add-in base the host drives.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    /// <summary>
    /// Cached data of a document; the stand-in host has none (AddInBase.DataHost is null).
    /// </summary>
    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }

    /// <summary>
    /// The add-in as the host sees it: Load runs Initialize, FinishInitialization (where the add-in
    /// calls OnStartup) and InitializeDataBindings; RequestRibbon asks for the ribbon; Unload runs OnShutdown.
    /// </summary>
    public abstract class AddInBase : ISupportInitialize
    {
        private readonly IServiceProvider serviceProvider;

        protected AddInBase(Word.ApplicationFactory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            // Only the service provider is kept; the factory, the cookie and the identifier are
            // ignored here, while VSTO's base keeps and uses them.
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected ICachedDataHost DataHost
        {
            get { return null; }
        }

        public void Load()
        {
            Initialize();
            FinishInitialization();
            InitializeDataBindings();
        }

        public IRibbonExtensibility RequestRibbon()
        {
            return CreateRibbonExtensibilityObject();
        }

        public void Unload()
        {
            OnShutdown();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        /// <summary>
        /// The host object (Word's Application) from the host's service provider.
        /// </summary>
        protected T GetHostItem<T>(Type type, string cookie)
        {
            // The cookie is ignored, and whatever the provider returns for type is cast to T. A
            // provider without that service gives null where T is a reference type.
            return (T)serviceProvider.GetService(type);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// Only the ISupportInitialize and IDisposable members exist, and all of them are empty. Unlike
    /// VSTO's collection, it has no Add, Remove or indexer, so no task pane can be created.
    /// </summary>
    public class CustomTaskPaneCollection : ISupportInitialize, IDisposable
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
        }
    }

    public class SmartTagCollection : ISupportInitialize, IDisposable
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.Office.Tools.Word
{
    public class ApplicationFactory
    {

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object container,
            string name, string identifier, object owner)
        {
            // All arguments are ignored and an empty collection comes back.
            return new CustomTaskPaneCollection();
        }

        public SmartTagCollection CreateSmartTagCollection(IServiceProvider serviceProvider, object container,
            string name, string identifier, object owner)
        {
            return new SmartTagCollection();
        }

        public RibbonFactory GetRibbonFactory()
        {
            return RibbonFactory.Default;
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public interface IRibbonExtension
    {
    }

    /// <summary>
    /// Keeps the ribbons handed to the ribbon manager; the host has one (Default).
    /// </summary>
    public class RibbonFactory
    {
        internal static readonly RibbonFactory Default = new RibbonFactory();

        internal List<IRibbonExtension> Ribbons { get; } = new List<IRibbonExtension>();

        public RibbonTab CreateRibbonTab()
        {
            return new RibbonTab();
        }

        public RibbonGroup CreateRibbonGroup()
        {
            return new RibbonGroup();
        }

        public RibbonButton CreateRibbonButton()
        {
            return new RibbonButton();
        }

        public IRibbonExtensibility CreateRibbonManager(IRibbonExtension[] ribbons)
        {
            Ribbons.AddRange(ribbons);
            return new RibbonManager();
        }

        /// <summary>
        /// Empty: it supplies no ribbon XML or callbacks to the host, unlike VSTO's ribbon manager.
        /// The ribbons are reached only through Ribbons of the factory.
        /// </summary>
        private class RibbonManager : IRibbonExtensibility
        {
        }
    }

    /// <summary>
    /// A ribbon of the add-in (its designer class derives from this); Word shows its tabs.
    /// </summary>
    public abstract class RibbonBase : IRibbonExtension
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }

        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonControl
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public string ScreenTip { get; set; }
    }

    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        internal RibbonControlEventArgs(RibbonControl control)
        {
            Control = control;
        }

        public RibbonControl Control { get; }
    }

    public class RibbonButton : RibbonControl
    {
        public event RibbonControlEventHandler Click;

        /// <summary>
        /// The user's click, as Word passes it on: a disabled button does nothing.
        /// </summary>
        public void PerformClick()
        {
            if (Enabled)
                Click?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        protected RibbonCollectionBase(RibbonFactory factory = null)
        {
            this.factory = factory ?? RibbonFactory.Default;
        }

        protected T GetRibbon<T>() where T : IRibbonExtension
        {
            return factory.Ribbons.OfType<T>().FirstOrDefault();
        }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int number)
        {
        }
    }
}
