/*
 * Declares the editor's enums for edit modes, save-tab results and document formats, plus helpers
 * that run work inside a new application domain. IsolatedDOCXSave.Execute creates a domain with
 * copied evidence and a MyComputer zone, creates an IsolatedDOCXSave there, calls SaveDocument to
 * copy a Word package to a file, then unloads the domain. IsolatedTestExecution.Execute creates a
 * domain granted only execution permission, creates an instance there and calls TestExecution.
 * IsolatedTestExecutionWrapper is serializable evidence carrying one string.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using SingleFeeder;
namespace sfEditor_ {
   public partial class Editor : System.Windows.Controls.UserControl, SingleFeeder.IEditorImageClient, System.Windows.Markup.IComponentConnector {
      private enum EditMode {
         NONE,
         DELETED,
         INSERTED,
         ALL
      }
      public enum SaveTabsResult {
         Saved,
         Async,
         Aborted
      }
      private enum enuDocumentType {
         DOCX,
         HTML,
         PDF,
         RTF,
         TXT,
         XAML
      }
   }
}

namespace SingleFeeder {
   [System.Serializable()]
   class IsolatedDOCXSave {
      /// <summary>
      /// Each part of the source document is re-added under its original relationship id, so the
      /// copied package keeps the source's relationship ids; disposing the package at the end of
      /// the using block closes it.
      /// </summary>
      private void SaveDocument(DocumentFormat.OpenXml.Packaging.WordprocessingDocument DOCXDocument , System.String filepath) {
         // Create a new word package.
         using (var package = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Create(filepath , DocumentFormat.OpenXml.WordprocessingDocumentType.Document)) {
            foreach (var part in DOCXDocument.Parts)
               package.AddPart(part.OpenXmlPart , part.RelationshipId);
         }
      }

      public void Execute(DocumentFormat.OpenXml.Packaging.WordprocessingDocument DOCXDocument , System.String filepath) {
         //Create Application Domain Setup Information.
         AppDomainSetup domainSetup = new AppDomainSetup();
         // Pointing the new domain at the current base directory lets it load this assembly by the
         // name given to CreateInstanceAndUnwrap.
         domainSetup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
         // The evidence starts as a copy of the current domain's evidence, then gets this
         // assembly's name and a MyComputer zone added.
         Evidence adevidence           = new Evidence(AppDomain.CurrentDomain.Evidence);
         adevidence.AddAssembly(System.Reflection.Assembly.GetExecutingAssembly().FullName);
         adevidence.AddHost(new Zone(System.Security.SecurityZone.MyComputer));
         // Create the Application Domain.
         AppDomain domain = AppDomain.CreateDomain("IsolatedDOCXSave" , adevidence , domainSetup);
         try {
            // Now we have to Create an instance of IsolatedDOCXSave inside the AppDomain
            IsolatedDOCXSave instance = (domain.CreateInstanceAndUnwrap(myType.Assembly.FullName , myType.FullName)) as IsolatedDOCXSave;
            // Save the document through that instance.
            instance.SaveDocument(DOCXDocument , filepath);
         }
         finally {
            // Unloading in finally tears the domain down even when creating the instance or saving
            // throws.
            AppDomain.Unload(domain);
         }
      }

      /// <summary>
      /// Supplies the assembly and type names used to create the instance inside the new domain.
      /// </summary>
      System.Type myType = typeof(IsolatedDOCXSave);
   }

   /// <summary>
   /// This is class we'll be creating in the other AppDomain.
   /// </summary>
   [System.Serializable()]
   class IsolatedTestExecution : MarshalByRefObject {
      private void TestExecution() {
         // Prints the current domain's hash code, which can be compared with the one printed while
         // preparing, then waits two seconds.
         System.Console.WriteLine("Executing Isolated Test: {0}" , System.AppDomain.CurrentDomain.GetHashCode());
         System.Threading.Thread.Sleep(TimeSpan.FromSeconds(2));
      }

      /// <summary>
      /// This is our public interface.
      /// </summary>
      public void Execute() {
         System.Console.WriteLine("Preparing Isolated Test: {0}" , System.AppDomain.CurrentDomain.GetHashCode());
         //Create Application Domain Setup Information.
         AppDomainSetup domainSetup = new AppDomainSetup();
         domainSetup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
         Evidence adevidence           = new Evidence(AppDomain.CurrentDomain.Evidence);
         // The grant starts from no permissions and adds only the right to execute code.
         PermissionSet permissions     = new PermissionSet(PermissionState.None);
         permissions.AddPermission(new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.Execution));
         // The strong name of this class's assembly, if it has one, is passed as the list of
         // assemblies given full trust in the new domain.
         StrongName fullTrustAssembly = myType.Assembly.Evidence.GetHostEvidence<StrongName>();
         // Create the Application Domain.
         AppDomain domain = AppDomain.CreateDomain("IsolatedTestExecution" , adevidence , domainSetup , permissions , fullTrustAssembly);
         //Create Application Domain Setup Information.
         AppDomainSetup domainSetup2 = new AppDomainSetup();
         domainSetup2.ApplicationBase = System.IO.Path.GetFullPath(".");
         // Now we have to Create an instance of IsolatedTestExecution inside the AppDomain
         IsolatedTestExecution instance = (domain.CreateInstanceAndUnwrap(myType.Assembly.FullName , myType.FullName)) as IsolatedTestExecution;
         // Invoke the TestExecution inside the AppDomain.
         instance.TestExecution();
      }

      System.Type myType = typeof(IsolatedTestExecution);
   }

   [System.Serializable()]
   public class IsolatedTestExecutionWrapper : System.Security.Policy.EvidenceBase {
      System.String aim;

      public System.String TestString {
         get {
            // Reads and writes the aim field directly, with no checks.
            return aim;
         }
         set {
            aim = value;
         }
      }

      /// <summary>
      /// MemberwiseClone makes a shallow copy, so the clone shares the same string reference, and
      /// strings cannot be changed in place.
      /// </summary>
      [System.Security.SecuritySafeCritical]
      public virtual System.Security.Policy.EvidenceBase Clone() {
         return this.MemberwiseClone() as System.Security.Policy.EvidenceBase;
      }
   }
}
