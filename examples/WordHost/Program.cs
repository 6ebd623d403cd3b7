using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Ribbon;
using SingleFeederWordAddIn;

namespace WordHost
{
    /// <summary>
    /// Plays Word's part for the add-in, and no more: starts the Word stand-in, loads ThisAddIn as
    /// the VSTO runtime does, opens the .docx named first and presses the ribbon's buttons named
    /// after it, then closes Word. Usage: WordHost document.docx [button ...]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // The add-in sends the console to its log files; Word's own output stays here.
            TextWriter console = Console.Out;
            // SF_Resolver moves the current directory to the program's folder
            string documentPath = args.Length > 0 ? Path.GetFullPath(args[0]) : null;
            var word = new Application();
            var services = new ServiceContainer();
            services.AddService(typeof(Application), word);
            var addIn = new ThisAddIn(new Microsoft.Office.Tools.Word.ApplicationFactory(), services);
            addIn.Load();
            addIn.RequestRibbon();
            if (documentPath != null)
            {
                Document document = word.Documents.Add(new Document(documentPath));
                console.WriteLine("Opened {0}", document.Name);
            }
            RibbonGroup group = addIn.Ribbon.Tabs[0].Groups[0];
            foreach (string name in args.Skip(1))
            {
                RibbonButton button = group.Items.OfType<RibbonButton>().FirstOrDefault(b => b.Name == name);
                console.WriteLine(button == null ? "No button {0}" : button.Enabled ? "Pressing {0}" : "{0} is disabled: {1}", name, button?.ScreenTip);
                button?.PerformClick();
                // The button's window runs on a thread of its own until it is closed.
                do
                {
                    Thread.Sleep(500);
                }
                while (addIn.Controller.IsWaiting());
            }
            foreach (RibbonControl button in group.Items)
            {
                console.WriteLine("{0,-22} {1}", button.Name, button.Enabled ? "enabled" : "disabled: " + button.ScreenTip);
            }
            addIn.Unload();
            return 0;
        }
    }
}
