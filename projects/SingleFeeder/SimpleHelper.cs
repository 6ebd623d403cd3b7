/*
 * Static helpers used across the application: file handling (lock detection, name sanitizing,
 * background deletion of temp files), font size conversion between points and pixels, filling WPF
 * controls and searching the visual tree, user folder and resource lookup, Console logging, and an
 * ACL check for directory rights. The only shared state is a cached FontSizeConverter and a fixed
 * list of database names. Logging goes to whatever Console.Out currently is, which ConsoleLogger
 * may have redirected to a file. Temp file deletion runs on its own thread, so callers return
 * before the file is gone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Globalization;
using System.Collections;
using System.Windows.Input;
using System.Windows.Markup;
using SingleFeeder.Properties;
using System.Security.Cryptography;
using System.IO.Packaging;

namespace SingleFeeder
{
    public class SimpleHelper
    {
        /// <summary>
        /// Ermittelt den für Docx oder Modulics gültigen Präfix
        /// </summary>
        /// <param name="bookId">Document (Book) Id</param>
        /// <param name="tree">DokumenttTree</param>
        /// <returns>Prefix</returns>
        public static string GetParagraphGlobalUniquePrefix(int bookId, DocumentTree tree)
        {
            const string prefixFormat = "{0}{1}_";

            // Example: bookId 7 gives "M_7_" for Module, "7_" for Document and "T_7_" for any
            // other tree.
            string prefixPart = tree switch
            {
                DocumentTree.Module => "M_",
                DocumentTree.Document => string.Empty,
                _ => "T_"
            };

            return string.Format(prefixFormat, prefixPart, bookId);
        }
        
        /// <summary>
        /// Tries to open the file read-write; if that succeeds there is no lock, and the stream is
        /// closed at once. Only IOExceptions whose code marks a sharing or lock violation count as
        /// locked, so a missing file (FileNotFoundException) also returns false.
        /// </summary>
        public static bool IsFileLocked(string filePath)
        {
            try
            {
                using var fileStream = File.Open(filePath, FileMode.Open);
            }
            catch (UnauthorizedAccessException)
            {
                // Missing write permission or a read-only file is not a lock.
                return false;
            }
            catch (IOException ioException)
            {
                return IsFileLockedException(ioException);
            }

            return false;
        }

        public static bool IsFileLockedException(IOException e)
        {
            // The low 16 bits of the HRESULT hold the Win32 error code; 32 and 33 are the
            // sharing-violation and lock-violation codes.
            int errorCode = Marshal.GetHRForException(e) & 0x0000FFFF;

            return errorCode is 32 or 33;
        }

        public static string GetSafeFileName(string unsafeFileName)
        {
            string safeFileName = unsafeFileName;

            // Each character that is invalid in file names is replaced by an underscore, so
            // "a:b?.txt" becomes "a_b_.txt" and the length never changes.
            new List<char>(Path.GetInvalidFileNameChars()).ForEach(c => safeFileName = safeFileName.Replace(c, '_'));

            return safeFileName;
        }        

        /// <summary>
        /// Logs and then throws ArgumentException with a localized message, first for a null or
        /// empty path, then for a path that doesn't exist; the flag picks the pictures or modules
        /// wording.
        /// </summary>
        public static void ThrowOnInvalidDirectory(string directoryToCheck, bool forPictureOrModule)
        {
            var foldername = forPictureOrModule ? Resources.pictures : Resources.modules;
            var title = forPictureOrModule ? "Pictures" : "Modules";

            if (string.IsNullOrEmpty(directoryToCheck))
            {
                Console.WriteLine("{1}: targetDirectory is empty: \"{0}\"", directoryToCheck, title);

                throw new ArgumentException(string.Format(Resources.SimpleHelper_ExNoSharedFolder_Format, foldername));
            }
            if (!Directory.Exists(directoryToCheck))
            {
                Console.WriteLine("{1}: targetDirectory does not exist: \"{0}\"", directoryToCheck, title);

                throw new ArgumentException(string.Format(Resources.SimpleHelper_ExSharedFolderNotFound_Format, directoryToCheck, foldername));
            }
        }

        /// <summary>
        /// Walks the InnerException chain recursively, printing each exception under an INNER
        /// EXCEPTION header.
        /// </summary>
        public static void ConsoleWriteLine(Exception ex)
        {
            Console.WriteLine(ex);           

            if (ex.InnerException != null)
            {
                Console.WriteLine("\r\nINNER EXCEPTION:\r\n");

                ConsoleWriteLine(ex.InnerException);
            }
        }
        
        public static void DeleteTempFile(string tempPath)
        {
            DeleteTempFile(tempPath, true);
        }

        public static void DeleteTempFile(FileInfo fileInfo)
        {
            DeleteTempFile(fileInfo, true);
        }

        private static void DeleteTempFile(object fileObject, bool isPrivate)
        {
            // Deletion runs on a new non-background thread so the retries don't block the caller;
            // the process stays alive until that thread finishes.
            ParameterizedThreadStart threadStartDeleteTempFile = new(TryDeleteAndWait);

            new Thread(threadStartDeleteTempFile)
            {
                Name = nameof(SimpleHelper) + '.' + nameof(DeleteTempFile)
            }.Start(fileObject);
        }
        /// <summary>
        /// Makes up to 10 attempts, sleeping 2 seconds after each failure, so a file held by
        /// another process gets about 20 seconds to be released before the failure is only logged.
        /// An object that is neither a string nor a FileInfo is treated as done after the first
        /// pass.
        /// </summary>
        private static void TryDeleteAndWait(object fileObject)
        {
            int tries = 0;
            while (tries < 10)
            {
                try
                {
                    if (fileObject is string)
                    {
                        File.Delete((string)fileObject);
                    }
                    else if (fileObject is FileInfo)
                    {
                        ((FileInfo)fileObject).Delete();
                    }
                    return;
                }
                catch (Exception)
                {
                    Thread.Sleep(2000); // wait 2 Sec.
                }
                ++tries;
            }
            Console.WriteLine("Helper: Error while deleting temp file {0}", fileObject );
        }

        /// <summary>
        /// CreatePartUri requires a relative URI and escapes characters not allowed in a package
        /// part name, e.g. "my file.png" becomes "/my%20file.png"; the leading slash is then
        /// trimmed.
        /// </summary>
        public static string GetPackagingSafeFileName(string fileName)
        {
            // Erzeugt einen SafeFileName, der z.B. Leerzeichen ersetzt
            fileName =
                PackUriHelper.CreatePartUri(new Uri(fileName, UriKind.Relative)).ToString()
                .TrimStart(new char[] { '/' });

            return fileName;
        }

        static FontSizeConverter fontSizeConverter = new FontSizeConverter();

        /// <summary>
        /// Builds a "…pt" string and lets WPF's FontSizeConverter convert it to device-independent
        /// pixels at 96 per inch, so 12 points gives 16 and 22.25 gives about 29.67.
        /// </summary>
        public static double PointsToPixels(double fontSizePoints)
        {
            // Die FormatProvider als Parameter der ToString-Aufrufe sind erforderlich,
            // damit auch in anderen Kulturen mit MueeEach-Format wie de-DE oder en-GB
            // Double-Werte wie (z.B.) 22.25 erkannt werden.
            string fontSizeString = String.Format("{0}pt", fontSizePoints.ToString(CultureInfo.InvariantCulture));

            return (double)fontSizeConverter.ConvertFromInvariantString(fontSizeString);
        }

        /// <summary>
        /// Invariant formatting keeps a dot decimal separator in the returned text, matching what
        /// PixelsToPoints parses.
        /// </summary>
        public static string FormatPointsToPixels(double fontSizePoints)
        {
            return PointsToPixels(fontSizePoints).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses with invariant culture and NumberStyles.Any, which also accepts thousands
        /// separators, signs and currency symbols, then divides by SFConstants.FontSizeMultiplier;
        /// null or unparseable text returns SFConstants.standardFontSizeD.
        /// </summary>
        public static double PixelsToPoints(string fontSizePixels)
        {
            double dRetSize = 0;

            bool bSuccess = double.TryParse(fontSizePixels, NumberStyles.Any, CultureInfo.InvariantCulture, out dRetSize);

            if (bSuccess)
            {
                dRetSize /= SFConstants.FontSizeMultiplier;
            }
            else
            {
                return SFConstants.standardFontSizeD;
            }

            return dRetSize;
        }

        static string[] standardMysqlDbNames = {
                "information_schema",
                "cdcol",
                "mysql",
                "performance_schema",
                "phpmyadmin",
                "webauth",
                "test"
            };
        /// <summary>
        /// A name is rejected only on an exact, case-sensitive match with one of these built-in
        /// database names.
        /// </summary>
        public static bool IsValidDatabaseName(string name)
        {
            // check for standard dbs
            return !standardMysqlDbNames.Contains(name);
        }

        /// <summary>
        /// Uses a file dialog to pick a folder. Without a containedFileName, the name box is
        /// prefilled with a placeholder and existence isn't checked, so confirming inside a folder
        /// returns that folder; with one, the user must pick that existing file. Returns the chosen
        /// file's directory, or null when the dialog is cancelled.
        /// </summary>
        public static string ShowFolderBrowserDialog(
            string title, 
            string containedFileName = null, 
            string filter = null,
            string startfolder = null)
        {
            // OpenFileDialog has the better UI/Usability...
            OpenFileDialog dialog = new()
            {
                CheckPathExists = true,
                Title = title
            };

            if (!String.IsNullOrEmpty(containedFileName))
            {
                dialog.CheckFileExists = true;
                dialog.FileName = containedFileName;                
            }
            else
            {
                dialog.CheckFileExists = false;
                dialog.FileName = Resources.SimpleHelper_ChooseFolder;
            }

            if (!string.IsNullOrEmpty(filter))
            {
                dialog.Filter = filter;
            }

            // A start folder that doesn't exist is ignored, leaving the dialog at its default
            // location.
            if (!string.IsNullOrEmpty(startfolder) && Directory.Exists(startfolder))
            {
                dialog.InitialDirectory = startfolder;
            }

            bool? dialogResult = dialog.ShowDialog();

            if ((dialogResult.HasValue) && dialogResult.Value)
            {
                return Path.GetDirectoryName(dialog.FileName);
            }

            return null;
        }

        #region simple helper

        /// <summary>
        /// Finds the public method by name, closes its generic type parameter with typeArgument and
        /// invokes it; pass null as objectWithMethod for a static method. GetMethod throws
        /// AmbiguousMatchException when the name is overloaded.
        /// </summary>
        public static object RunGenericMethod(object objectWithMethod, Type objectType, string methodName, Type typeArgument, object[] parameters)
        {
            MethodInfo mi = objectType.GetMethod(methodName);
            MethodInfo miConstructed = mi.MakeGenericMethod(typeArgument);
            return miConstructed.Invoke(objectWithMethod, parameters);
        }

        /// <summary>
        /// Replaces all items with one per pair, with the key in Tag and the value as Content; the
        /// item whose key equals defaultSelected starts selected, and none is selected if no key
        /// matches.
        /// </summary>
        public static void AddDictionaryAsListBoxItems<TKey, TValue>(
            System.Windows.Controls.ListBox target, 
            Dictionary<TKey, TValue> dict, 
            TKey defaultSelected)
        {
            target.Items.Clear();

            foreach (KeyValuePair<TKey, TValue> pair in dict)
            {
                target.Items.Add(new System.Windows.Controls.ListBoxItem()
                {
                    Tag = pair.Key,
                    Content = pair.Value,
                    IsSelected = pair.Key.Equals(defaultSelected)
                });
            }
        }
        /// <summary>
        /// Same scheme as the ListBox variant, so SetSelectedComboBoxItem and
        /// GetSelectedComboBoxItemKey can read keys back from Tag.
        /// </summary>
        public static void AddDictionaryAsComboBoxItems<TKey, TValue>(
            ComboBox target, 
            Dictionary<TKey, TValue> dict, 
            TKey defaultSelected)
        {
            target.Items.Clear();

            foreach (KeyValuePair<TKey, TValue> pair in dict)
            {
                target.Items.Add(new ComboBoxItem()
                {
                    Tag = pair.Key,
                    Content = pair.Value,
                    IsSelected = pair.Key.Equals(defaultSelected)
                });
            }
        }
        public static void SetSelectedComboBoxItem<TKey>(
            ComboBox target,
            TKey key)
        {
            // If no Tag matches, the result is null, which clears the selection.
            target.SelectedItem =
                // Matches ComboBoxItems from list of all ComboBoxItems where its Tag equals Key
                target.Items.OfType<ComboBoxItem>().FirstOrDefault(item => item.Tag != null && item.Tag.Equals(key));
        }
        /// <summary>
        /// Retrieves the selected item key (the Tag) from a combobox, if it is of the requested type
        /// </summary>
        /// <typeparam name="TKey">Type of the Tag</typeparam>
        /// <param name="target"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool GetSelectedComboBoxItemKey<TKey>(ComboBox target, out TKey key)
        {
            key = default;
            // The Tag's runtime type must equal TKey exactly: an int Tag read as long, or a Tag of
            // a derived type, returns false and leaves key at default.
            if (target.SelectedItem is ComboBoxItem selection && selection.Tag != null && selection.Tag.GetType() == typeof(TKey))
            {
                key = (TKey)selection.Tag;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Depth-first search in child order that returns the first descendant of type T whose Tag
        /// and Name match; a null tag or name is not checked. A T that doesn't match is still
        /// searched below, and null is returned when nothing matches.
        /// </summary>
        public static T GetVisualChild<T>(System.Windows.Media.Visual parent, object tag = null, string name = null) where T : FrameworkElement
        {
            T child = default;

            for (int i = 0, childcount = VisualTreeHelper.GetChildrenCount(parent); i < childcount; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null || (tag != null && !tag.Equals(child.Tag)) || (name != null && !name.Equals(child.Name)))
                {
                    child = GetVisualChild<T>(v, tag, name);
                }
                if (child != null && (tag == null || tag.Equals(child.Tag)) && (name == null || name.Equals(child.Name)))
                {
                    break;
                }
            }
            return child;
        }
        
        /// <summary>
        /// Starts from the Personal special folder (the user's Documents) and appends each enum
        /// member name as a folder, so (SingleFeeder, Logs) gives Documents\SingleFeeder\Logs.
        /// </summary>
        public static string GetUserDirectory(params UserDirectoryPart[] parts)
        {
            List<string> list = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal).GetList();
            list.AddRange(parts.Select(p => p.ToString()));

            return Path.Combine(list.ToArray());
        }

        public static Uri GetSharedImageUri(string imageName)
        {
            // Pack URI into the Images folder of the referenced SharedControls assembly.
            return new Uri(String.Format("pack://application:,,,/SharedControls;component/Images/{0}", imageName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // since we get the calling method from the stack
        public static void LogExceptionAndMethod(Exception ex )
        {
            // Frame 0 is this method and frame 1 is its caller, whose declaring type and name are
            // logged after the timestamp.
            var methb = new StackFrame(1, true).GetMethod();

            Console.WriteLine("{3} - Exception in {0}.{1}:\r\n{2}\r\n\r\n", methb.DeclaringType.Name, methb.Name, ex, DateTime.Now);
        }

        /// <summary>
        /// Returns true only when every requested right is granted by an Allow rule for the current
        /// user's SID or one of their group SIDs, with inherited rules included. A right first met
        /// in a Deny rule stays denied even if a later rule allows it. Errors or a missing ACL
        /// return false. With no rights passed, both masks are 0 and the result is true.
        /// </summary>
        public static bool HasWritePermissionOnDir(string path, params FileSystemRights[] rights)
        {
            Console.WriteLine("Check write permissions for: {0}" ,path );
            try
            {
                DirectorySecurity ds = Directory.GetAccessControl(path);

                if( ds == null )
                {
                    Console.WriteLine("could not get access control list");
                    return false;
                }

                // The SecurityIdentifier form makes IdentityReference values comparable with the
                // SID strings collected below.
                AuthorizationRuleCollection rules = ds.GetAccessRules(true, true, typeof(SecurityIdentifier));

                if(rules == null )
                {
                    Console.WriteLine("could not get access rules");
                    return false;
                }

                WindowsIdentity identity = WindowsIdentity.GetCurrent();

                Console.WriteLine("Identity: {0}", identity.Name );

                List<string> SIDs = new List<string>();

                SIDs.Add(identity.User.Value);

                SIDs.AddRange(identity.Groups.Select(gr => gr.Value));

                Console.WriteLine("SIDs: {0}", string.Join(",", SIDs.ToArray()));

                List<FileSystemRights> userRights = new List<FileSystemRights>();
                List<FileSystemRights> deniedRights = new List<FileSystemRights>();

                foreach (FileSystemAccessRule accessRule in rules)
                {
                    // only process entries for the affected user/group
                    if(SIDs.Contains(accessRule.IdentityReference.Value))
                    {
                        Console.WriteLine("{0}:", accessRule.IdentityReference.Value  );
                        // Rules come in canonical ACL order; the first rule naming a right decides it.
                        foreach( FileSystemRights right in rights )
                        {
                            // HasFlag needs every bit of the requested right within this one rule;
                            // a composite right such as Modify isn't assembled from several rules.
                            if (accessRule.FileSystemRights.HasFlag(right))
                            {
                                Console.WriteLine("{0}:", right);
                                if (accessRule.AccessControlType == AccessControlType.Allow)
                                {
                                    Console.WriteLine("Allow");
                                    if (!deniedRights.Contains(right)) userRights.Add(right);
                                }
                                if (accessRule.AccessControlType == AccessControlType.Deny)
                                {
                                    Console.WriteLine("Deny"); 
                                    if (!userRights.Contains(right)) deniedRights.Add(right);
                                }
                            }     
                        }
                    }
                }

                // Example: rights Read and Write with only Write allowed give allRights Read|Write
                // but givenRights Write, so the result is false. ORing also makes duplicate
                // entries in userRights harmless.
                FileSystemRights allRights = 0;
                foreach( var right in rights)
                {
                    allRights |= right;
                }
                // because the List ist not per se sorted we co not just check for Count

                FileSystemRights givenRights = 0;
                foreach (var right in userRights)
                {
                    givenRights |= right;
                }

                return allRights == givenRights;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        public static void DebugMethodName(MethodBase methodBase)
        {
            Console.WriteLine(methodBase.DeclaringType.Name + '.' + methodBase.Name);
        }

        // http://stackoverflow.com/questions/3278827/how-to-access-a-file-that-is-embedded-as-a-resource-using-a-uri
        public static UnmanagedMemoryStream GetResourceStream(Assembly assembly, string resName)
        {
            // WPF compiles XAML and resource files into the "<assembly>.g.resources" resource,
            // whose keys are stored in lower case, hence the lowered resName. First throws
            // InvalidOperationException when no key matches.
            string compiledViewsResourceName = assembly.GetName().Name + ".g.resources";
            Stream compiledViewsResourcesStream = assembly.GetManifestResourceStream(compiledViewsResourceName);

            return (UnmanagedMemoryStream)new System.Resources.ResourceReader(compiledViewsResourcesStream).OfType<DictionaryEntry>().
                First(x => x.Key as string == resName.ToLower()).Value;
        }

        /// <summary>
        /// The Tag caches the last state shown, so the bitmap is only reloaded on the first call or
        /// when the state changes.
        /// </summary>
        public static void UpdateStatusIcon(Image image, bool valid)
        {
            // Haben wir schonmal das richtig Bild umgesetzt
            if (!(image.Tag is bool imageStatus && imageStatus == valid))
            {
                string imageName = valid ? "done.gif" : "abort.gif";

                image.Source = new BitmapImage(GetSharedImageUri(imageName));
                image.Tag = valid;
            }
        }

        /// <summary>
        /// Returns true if the current application has a design surface.
        /// </summary>
        /// <remarks>http://msdn.microsoft.com/en-us/library/ms190046(v=vs.110).aspx</remarks>
        /// <returns></returns>
        public static bool GetIsDesignerMode()
        {
            // Compares the process name with Visual Studio's host process name, so this is true
            // only when the code runs inside that host.
            return
                Process.GetCurrentProcess().ProcessName == "devenv";
        }

        #endregion
    }
}
