/*
 * Packs every file of a directory tree into a package zip written to the given path. The public
 * method opens the package over a memory stream and passes it to the private recursive overload.
 * That overload adds each file as a part whose URI mirrors its folder path below the root. The
 * package is then closed and the buffer is copied to the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;

namespace SingleFeeder
{
    public class AddDocumentToZipPackage
    {
        /// <summary>
        /// Serves both as the root folder and as the separator after each folder name in part URIs.
        /// </summary>
        const string uriSeperator = "/";

        public static void AddFilesOfDirectory(string zipFilename, DirectoryInfo directory)
        {
            using (MemoryStream tempZipFile = new MemoryStream())
            {
                using (Package zip = Package.Open(tempZipFile, FileMode.Create))
                {
                    string packageFolder = uriSeperator;
                    AddFilesOfDirectory(directory, packageFolder, zip);
                    // Close must come before the copy, since the package writes its parts to the
                    // stream when it closes.
                    zip.Close();
                    using (var fileStream = new FileStream(zipFilename, FileMode.Create, FileAccess.Write))
                    {
                        // The package is built in memory and written to disk only after Close, so
                        // a failure while adding parts leaves no partial zip file behind.
                        tempZipFile.Position = 0;
                        tempZipFile.CopyTo(fileStream);
                    }
                }
            }
        }

        static void AddFilesOfDirectory(DirectoryInfo directory, string packageFolder, Package zip)
        {
            foreach (var file in directory.GetFiles())
            {
                // For example, folder "/docs/" and file "a.txt" give the part URI "/docs/a.txt".
                Uri uri = PackUriHelper.CreatePartUri(new Uri(packageFolder + file.Name, UriKind.Relative));
                // CreatePart fails when a part already exists at the URI, so any existing part is
                // deleted first.
                if (zip.PartExists(uri))
                {
                    zip.DeletePart(uri);
                }
                PackagePart part = zip.CreatePart(uri, "", CompressionOption.Normal);
                using (var fileStream = file.OpenRead())
                using (Stream dest = part.GetStream())
                    fileStream.CopyTo(dest);
            }
            foreach (var subDir in directory.GetDirectories())
            {

                // Each subfolder's name plus a trailing separator extends the prefix, so files of
                // nested folders keep their full relative path.
                AddFilesOfDirectory(subDir, packageFolder + subDir.Name + uriSeperator, zip);

            }
        }
    }
}
