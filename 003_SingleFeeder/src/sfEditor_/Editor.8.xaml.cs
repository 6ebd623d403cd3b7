using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using ConfigManager;
namespace sfEditor_ {
   public partial class Editor : System.Windows.Controls.UserControl, GartaFen.IEditorImageClient, System.Windows.Markup.IComponentConnector {
      private sealed partial class eo {
         public void bbh(System.Object sender , System.EventArgs e) {
            // Stops the timer so the restore runs once per rebuild.
            restoreScrollingTimer.IsEnabled = false;

            if (bbg.tempVerticalOffset > 0d) {
               int tempFirstVisibleTranslationID = bbg.tempFirstVisibleTranslationId;
               int tempFirstVisiblePosNumber     = bbg.tempFirstVisiblePosNumber;

               double tempVerticalOffset = bbg.tempVerticalOffset;

               // The saved values are cleared before scrolling, so a later tick cannot apply the
               // same restore again.
               bbg.tempFirstVisibleTranslationId = -1;
               bbg.tempVerticalOffset            = -1;

               // Falls back to the raw offset when unit-based restore is off, no unit id was saved
               // (ids start at 1), or scrolling to the unit fails. ScrollBackToTranslationUnit is
               // called only when the first two checks pass.
               if (!bbg.restoreByTranslationUnit || tempFirstVisibleTranslationID < 1 || !bbg.ScrollBackToTranslationUnit(tempFirstVisibleTranslationID, tempFirstVisiblePosNumber))
                  bbg.ScrollBackToOffset(tempVerticalOffset);
            }

            // PointF.Empty means no caret point was saved, so the caret is placed by translation
            // id and span index instead.
            if (bbg.tempCaretPos != Telerik.Windows.Documents.Model.PointF.Empty) {
               bbg.richTextBox_editor.Document.CaretPosition.SetPosition(bbg.tempCaretPos);

               // After placing the caret at the saved point, it is moved forward
               // tempCaretPosNumber steps. A value of 0 leaves it at that point.
               for (int j = 0 ; j < bbg.tempCaretPosNumber ; j++)
                  bbg.richTextBox_editor.Document.CaretPosition.MoveToNext();

               bbg.richTextBox_editor.Focus();
            }
            else {
               if (bbg.tempCaretPosTranslationId > 0) {
                  System.Collections.Generic.List<Telerik.Windows.Documents.Model.Span> inlinesWithTranslationId = bbg.GetSpansWithTranslationId(bbg.tempCaretPosTranslationId);

                  // tempCaretPosNumber is a zero-based index into the spans of that unit. If it is
                  // out of range, the caret is not moved and the editor does not get focus.
                  if (inlinesWithTranslationId.Count > bbg.tempCaretPosNumber) {
                     bbg.richTextBox_editor.Document.CaretPosition.MoveToInline(inlinesWithTranslationId[bbg.tempCaretPosNumber]);
                     bbg.richTextBox_editor.Focus();
                  }
               }
            }
         }
      }

      private sealed class eq {
         public System.String existingPart;

         public System.String notFoundPart;

         public eq() {
         }

         /// <summary>
         /// Matches spans whose tag contains either part. Spans with a null tag are excluded before
         /// Contains is called.
         /// </summary>
         public System.Boolean bbi(Telerik.Windows.Documents.Model.Span span) => span.Tag != null && (span.Tag.Contains(this.existingPart) || span.Tag.Contains(this.notFoundPart));
      }

      private sealed class er {
         public System.Double scrollOffset;

         public er() {
         }

         /// <summary>
         /// Matches spans whose first layout box starts strictly below the scroll offset and that
         /// hold visible text, so whitespace-only spans are skipped.
         /// </summary>
         public System.Boolean bbj(Telerik.Windows.Documents.Model.Span span) => span.FirstLayoutBox.BoundingRectangle.Top > this.scrollOffset && !System.String.IsNullOrWhiteSpace(span.Text);
      }

      private sealed class es {
         public GartaFen.DOCXMainInterface docxMainInterface;

         public es() {
         }

         /// <summary>
         /// Shows the warnings collected during the DOCX import.
         /// </summary>
         public void bbk() => GartaFen.WarningsDisplayer.ShowDOCXWarnings(this.docxMainInterface.warningsSave, GartaFen.DOCXWarningSource.IMPORT);
      }

      private sealed class et {
         public Editor bbl;

         public System.Boolean addInMode;

         public System.Boolean neverOpen;

         public System.Boolean canCancelDueToNotFounds;

         public et() {
         }

         /// <summary>
         /// Passes the captured mode flags to the export worker, because DoWork receives only
         /// sender and arguments.
         /// </summary>
         public void bbm(System.Object sender , System.ComponentModel.DoWorkEventArgs e) => this.bbl.bgwExportDOCX_DoWork(sender , e , this.addInMode , this.canCancelDueToNotFounds);

         /// <summary>
         /// Passes the captured flags to the completion handler in the same way.
         /// </summary>
         public void bbn(System.Object sender , System.ComponentModel.RunWorkerCompletedEventArgs e) => this.bbl.bgwExportDOCX_RunWorkerCompleted(sender , e , this.addInMode , this.neverOpen);
      }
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

namespace GartaFen {
   [System.Serializable()]
   class IsolatedDOCXSave {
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
         // The new domain loads assemblies from the same base directory as the current one.
         domainSetup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
         // The new domain starts with a copy of the current domain's evidence plus this assembly
         // and the MyComputer zone.
         Evidence adevidence           = new Evidence(AppDomain.CurrentDomain.Evidence);
         adevidence.AddAssembly(System.Reflection.Assembly.GetExecutingAssembly().FullName);
         adevidence.AddHost(new Zone(System.Security.SecurityZone.MyComputer));
         // Create the Application Domain.
         AppDomain domain = AppDomain.CreateDomain("IsolatedDOCXSave" , adevidence , domainSetup);
         // Now we have to Create an instance of IsolatedDOCXSave inside the AppDomain
         IsolatedDOCXSave instance = (domain.CreateInstanceAndUnwrap(myType.Assembly.FullName , myType.FullName)) as IsolatedDOCXSave;
         // Save the document through that instance.
         instance.SaveDocument(DOCXDocument , filepath);
      }

      System.Type myType = typeof(IsolatedDOCXSave);
   }

   /// <summary>
   /// This is class we'll be creating in the other AppDomain.
   /// </summary>
   [System.Serializable()]
   class IsolatedTestExecution : MarshalByRefObject {
      private void TestExecution() {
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
         // The sandbox grants only permission to execute code. The strong name of this assembly is
         // passed as full-trust, so it is exempt from that limit.
         PermissionSet permissions     = new PermissionSet(PermissionState.None);
         permissions.AddPermission(new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.Execution));
         StrongName fullTrustAssembly = myType.Assembly.Evidence.GetHostEvidence<StrongName>();
         // Create the Application Domain.
         AppDomain domain = AppDomain.CreateDomain("IsolatedTestExecution" , adevidence , domainSetup , permissions , fullTrustAssembly);
         //Create Application Domain Setup Information.
         AppDomainSetup domainSetup2 = new AppDomainSetup();
         // This setup object is built but never passed to CreateDomain.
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
            return aim;
         }
         set {
            aim = value;
         }
      }

      [System.Security.SecuritySafeCritical]
      public virtual System.Security.Policy.EvidenceBase Clone() {
         // MemberwiseClone makes a shallow copy, so the clone shares the same TestString
         // reference.
         return this.MemberwiseClone() as System.Security.Policy.EvidenceBase;
      }
   }
}
