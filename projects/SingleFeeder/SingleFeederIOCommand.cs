using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Base of every message between the FrameMaker plug-in and the client. Each message is written
    /// as XML with the root "Envelope"; its Type names the message, so a message of Type X is the
    /// class SingleFeederXRequest or SingleFeederXResponse (the C++ code generator relies on this).
    /// </summary>
    public abstract class SingleFeederIOCommand
    {
        #region Types

        public enum SingleFeederIOType
        {
            Hello,
            Database,
            DocumentList,
            LoadMIF,
            SaveAs,
            SaveMIF,
            PictureList,
            ImportPicture,
            InsertVariable,
            UpdateVariables,
            Goodbye,
            Canceled,
            Rejected
        }

        /// <summary>
        /// Login words. The client answers the login id n of the first Hello response with the word
        /// children[n / 42]; the C++ plug-in gets the same list from the code generator.
        /// </summary>
        public static readonly string[] children = new string[]
        {
            "Anton", "Berta", "Caesar", "Dora", "Emil", "Friedrich", "Gustav", "Heinrich",
            "Ida", "Julius", "Kaufmann", "Ludwig", "Martha", "Nordpol", "Otto", "Paula"
        };

        #endregion

        #region Properties

        public SingleFeederIOType Type { get; set; }

        #endregion

        #region Constructors

        protected SingleFeederIOCommand()
        {
        }

        protected SingleFeederIOCommand(SingleFeederIOType type)
        {
            Type = type;
        }

        #endregion

        #region XML

        /// <summary>
        /// Writes the message as one "Envelope" document (UTF-8, no declaration).
        /// </summary>
        public string ToXml()
        {
            var builder = new StringBuilder();
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = Encoding.UTF8 };
            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                var names = new XmlSerializerNamespaces();
                names.Add(string.Empty, string.Empty);
                new XmlSerializer(GetType()).Serialize(writer, this, names);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reads an "Envelope" document into the request (or response) class its Type names; null
        /// if the Type names no such class.
        /// </summary>
        public static SingleFeederIOCommand FromXml(string xml, bool isResponse)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            XmlNode typeNode = document.DocumentElement.SelectSingleNode("Type");
            SingleFeederIOType type;
            if (typeNode == null || !Enum.TryParse(typeNode.InnerText, out type))
                return null;
            Type commandType = typeof(SingleFeederIOCommand).Assembly.GetType(
                "SingleFeeder.SingleFeeder" + type + (isResponse ? "Response" : "Request"));
            if (commandType == null)
                return null;
            using (var reader = new StringReader(xml))
            {
                return new XmlSerializer(commandType).Deserialize(reader) as SingleFeederIOCommand;
            }
        }

        #endregion
    }
}
