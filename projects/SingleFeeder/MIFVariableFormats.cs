/*
 * Manages a VariableFormats element by finding a VariableFormat child through the SFMIFString
 * attribute of its VariableName child, then updating its value, creating a new entry or removing
 * one. The four Update methods each route a fixed variable name through UpdateVariableFormat.
 * RemoveSFVariables deletes those same four names. The container given at construction is kept so
 * that new and wrapped formats can be built with it.
 */
using System;
using System.Xml;

namespace SingleFeeder
{
	public class MIFVariableFormats : MIFElementBase
	{
		#region MIFVariableFormats()

		private MIFContainerBase container;

		public MIFVariableFormats(
			MIFContainerBase container,
			System.Xml.XmlElement varFmts) :
			base(varFmts, MIFElementName.VariableFormats)
		{
			this.container = container;
		}

		public MIFVariableFormats(
			MIFContainerBase container,
			MIFFileRoot parent,
			MIFElementBase nextSibling) :
			base(container, MIFElementName.VariableFormats, parent, nextSibling, 42)
		{
			this.container = container;
			this.AllowChildren();
		}

		#endregion

		#region UpdateDocumentId

		public void UpdateDocumentId(int documentId)
		{
			this.UpdateVariableFormat(MIFSFVariable.SingleFeederDocumentId, documentId);
		}

		#endregion

		#region UpdateDocumentTree

		public void UpdateDocumentTree(DocumentTree tree)
		{
			// The enum is passed as its integer, so a member whose value is 2 ends up stored as
			// the text "2".
			this.UpdateVariableFormat(MIFSFVariable.SingleFeederDocumentTree, (int) tree);
		}

		#endregion

		#region UpdateLanguage

		public void UpdateLanguage(string languageShort)
		{
			this.UpdateVariableFormat(MIFSFVariable.SingleFeederLanguage, languageShort);
		}

		#endregion

		#region UpdateDatabaseId()

		public void UpdateDatabaseId(Guid databaseId)
		{
			this.UpdateVariableFormat(MIFSFVariable.SingleFeederDatabaseId, databaseId);
		}

		#endregion

		#region RemoveSFVariables

		public void RemoveSFVariables()
		{
			this.RemoveVariableFormat(MIFSFVariable.SingleFeederDocumentId);
			this.RemoveVariableFormat(MIFSFVariable.SingleFeederDocumentTree);
			this.RemoveVariableFormat(MIFSFVariable.SingleFeederLanguage);
			this.RemoveVariableFormat(MIFSFVariable.SingleFeederDatabaseId);
		}
		#endregion

		#region Update and GetFormatNode methods

		public void UpdateVariableFormat(object name, object value)
		{
			MIFVariableFormat variableFormat = this.GetVariableFormat(name);
			if (variableFormat != null)
			{
				// A null value leaves the format in place with empty text rather than removing it.
				variableFormat.Value = (value != null) ? value.ToString() : string.Empty;
			}
			else
			{
				// No entry with this name exists yet, so a new format is created with the given
				// name and value.
				variableFormat = new MIFVariableFormat(this.container, this, name, value);
			}
		}

		public void RemoveVariableFormat(object name)
		{
			XmlElement xmlElement = this.GetVariableFormatElement(name);
			if (xmlElement != null)
			{
				// Only the first match is removed; further formats with the same name remain.
				xmlElement.Remove();
			}
		}

		private XmlElement GetVariableFormatElement(object name)
		{
			// The name goes through string.Format, so an enum name yields its member name.
			// SelectSingleNode returns only the first match.
			XmlElement xmlElement =
				this.xmlElement.SelectSingleNode(
					string.Format(
						"{0}[{1}/@{2} = '{3}']",
						MIFElementName.VariableFormat,
						MIFVariableFormat.XmlName.VariableName,
						MIFSFXmlAttribute.SFMIFString,
						name)) as XmlElement;
			return xmlElement;
		}

		public MIFVariableFormat GetVariableFormat(object name)
		{
			XmlElement xmlElement =
				this.GetVariableFormatElement(name);
			if (xmlElement != null)
			{
				return new MIFVariableFormat(this.container, xmlElement);
			}
			return null;
		}

		#endregion
	}
}
