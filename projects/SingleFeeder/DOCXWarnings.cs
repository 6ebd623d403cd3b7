using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// To be used in DOCX export (modal dlg + logging if needed) and DOCXSaver (docx analysis log).
    /// </summary>
    public class DOCXWarnings
    {
        /// <summary>
        /// Contains types of objects (SFArchiveObjectViewModel) that are documented as "unsupported".
        /// </summary>
        public List<Type> UnsupportedTypes { get; private set; }
        /// <summary>
        /// Values of this enum can be combined to indicate multiple kinds of warnings that should be shown/logged.
        /// </summary>
        public DOCXWarningKind KindsOfWarning { get; private set; }


        string headerUnsupportedElements = SharedTextResources.DOCXWarnings_msgHeaderUnsupportedElements;
        string headerUnsupportedFormatting = SharedTextResources.DOCXWarnings_msgHeaderUnsupportedFormatting;
        string headerUnsupportedImportObject = SharedTextResources.DOCXWarnings_msgHeaderUnsupportedImportObject;
        string headerUnsupportedField = SharedTextResources.DOCXWarnings_msgHeaderUnsupportedField;

        string unsupportedElements = SharedTextResources.DOCXWarnings_msgUnsupportedElements;
        string unsupportedFormatting = SharedTextResources.DOCXWarnings_msgUnsupportedFormatting;
        string unsupportedImportObject = SharedTextResources.DOCXWarnings_msgUnsupportedImportObject;
        string unsupportedField = SharedTextResources.DOCXWarnings_msgUnsupportedField;

        string willBeMoved = SharedTextResources.DOCXWarnings_msgWillBeMoved;
        string informUs = SharedTextResources.DOCXWarnings_msgInformUs;


        public DOCXWarnings()
        {
            UnsupportedTypes = new List<Type>();
            // Zero means no kind of warning is recorded, so GetMessages returns empty dictionaries
            // until Add is called.
            KindsOfWarning = 0;
        }



        public void Add(DOCXWarningKind kindOfWarning)
        {
            // Flags are OR-ed in, so adding the same kind twice has no further effect, and several
            // kinds can be recorded together.
            KindsOfWarning |= kindOfWarning;
        }


        /// <summary>
        /// Adds type if it isn't already in UnsupportedTypes list. Can be used to e.g. add whole path to
        /// the type, i.e. if Note is contained in AnchoredObject, then call AddType with appropriate paths.
        /// </summary>
        /// <param name="type">Type to be added to list of unsupported types.</param>
        /// <returns>true, if type was added, or false if it was already present in the UnsupportedTypes list.</returns>
        public bool AddType(Type type)
        {
            // Duplicate check keeps each type listed once, in the order it was first added; the
            // lookup is linear in the list length.
            if (UnsupportedTypes.Contains(type))
            {
                return false;
            }
            else
            {
                UnsupportedTypes.Add(type);
                return true;
            }
        }


        /// <summary>
        /// Returns Dictionary of messages (values) and DOCXWarningKind (keys). Only DOCXWarningKind that are present
        /// in the KindsOfWarning will be in result.
        /// </summary>
        /// <param name="isExport">Is export taking place (e.g. moving undocumented shape to documented anchor before export to DOCX).</param>
        /// <param name="messageHeaders">Dictionary of standard message headers with DOCXWarningKind as keys.</param>
        public Dictionary<DOCXWarningKind, string> GetMessages(bool isExport, out Dictionary<DOCXWarningKind, string> messageHeaders)
        {
            Dictionary<DOCXWarningKind, string> result = new Dictionary<DOCXWarningKind, string>();
            messageHeaders = new Dictionary<DOCXWarningKind, string>();

            // Enum.GetValues returns members sorted by value, so entries are built in that order.
            // An enum member with value 0 always passes HasFlag. A combined member passes when all
            // of its bits are set.
            foreach (DOCXWarningKind c in Enum.GetValues(typeof(DOCXWarningKind)))
            {
                if (this.KindsOfWarning.HasFlag(c))
                {
                    string header = null;
                    StringBuilder messageBuilder = new StringBuilder();

                    // A kind not matched below keeps an empty message and a null header, and gets
                    // only the export or import suffix.
                    if (c == DOCXWarningKind.UnsupportedElement)
                    {
                        messageBuilder.Append(unsupportedElements);
                        header = headerUnsupportedElements;
                    }
                    else if (c == DOCXWarningKind.UnsupportedFormatting)
                    {
                        messageBuilder.Append(unsupportedFormatting);
                        header = headerUnsupportedFormatting;
                    }
                    else if (c == DOCXWarningKind.UnsupportedImportObject)
                    {
                        messageBuilder.Append(unsupportedImportObject);
                        header = headerUnsupportedImportObject;
                    }
                    else if (c == DOCXWarningKind.UnsupportedField)
                    {
                        messageBuilder.Append(unsupportedField);
                        header = headerUnsupportedField;
                    }

                    // On export, formatting and field warnings get neither suffix: they carry no
                    // "will be moved" note and no request to inform us.
                    if (isExport && c != DOCXWarningKind.UnsupportedFormatting && c != DOCXWarningKind.UnsupportedField)
                    {
                        messageBuilder.Append(this.willBeMoved);
                    }
                    else if (!isExport)
                    {
                        messageBuilder.Append(this.informUs);
                    }

                    // Skips kinds whose assembled text is empty, so both dictionaries always hold
                    // the same keys.
                    if (messageBuilder.Length > 0)
                    {
                        result.Add(c, messageBuilder.ToString());
                        messageHeaders.Add(c, header);
                    }
                }
            }

            return result;
        }
    }
}
