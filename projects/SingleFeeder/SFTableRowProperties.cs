/*
 * Copies a Telerik TableRowProperties into plain strings, one per row attribute, and rebuilds from
 * them a dictionary keyed by TableRowStyleAttribute. The constructor fills the fields and leaves
 * the optional ones null when the source has nothing. The Style getter then adds only the fields
 * that are non-empty.
 */
using System;
using System.Collections.Generic;

using Telerik.Windows.Documents.Model.Styles;

namespace SingleFeeder
{
	public class SFTableRowProperties
	{
		#region preprivare
		private string HasRevisions_;
		private string Height_;
		private string OriginalProperties_;
		private string OriginalStyleName_;
		private string RevisionInfo_;
		private string Style_;
		private string StyleName_;
		#endregion preprivare

		#region prepare Accessor
		public string HasRevisions {
			get { return HasRevisions_; }
			set { HasRevisions_ = value; }
		}

		public string Height {
			get { return Height_; }
			set { Height_ = value; }
		}

		public string OriginalProperties {
			get { return OriginalProperties_; }
			set { OriginalProperties_ = value; }
		}

		public string OriginalStyleName {
			get { return OriginalStyleName_; }
			set { OriginalStyleName_ = value; }
		}

		public string RevisionInfo {
			get { return RevisionInfo_; }
			set { RevisionInfo_ = value; }
		}

		/// <summary>
		/// Exposes the raw style string under this name because the name Style is taken by the
		/// dictionary below.
		/// </summary>
		public string StyleGet {
			get { return Style_; }
			set { Style_ = value; }
		}

		public string StyleName {
			get { return StyleName_; }
			set { StyleName_ = value; }
		}

		/// <summary>
		/// Builds a new dictionary on each read; a null or empty field is skipped, so its attribute
		/// is absent rather than mapped to an empty value.
		/// </summary>
		public Dictionary<TableRowStyleAttribute, Object> Style {
			get {
				Dictionary<TableRowStyleAttribute, Object> result = new Dictionary<TableRowStyleAttribute, Object>();

				if (!String.IsNullOrEmpty(HasRevisions_))
					result.Add(TableRowStyleAttribute.HasRevisions, HasRevisions);

				if (!String.IsNullOrEmpty(Height_))
					result.Add(TableRowStyleAttribute.Height, Height);

				if (!String.IsNullOrEmpty(OriginalProperties_))
					result.Add(TableRowStyleAttribute.OriginalProperties, OriginalProperties);

				if (!String.IsNullOrEmpty(OriginalStyleName_))
					result.Add(TableRowStyleAttribute.OriginalStyleName, OriginalStyleName);

				if (!String.IsNullOrEmpty(RevisionInfo_))
					result.Add(TableRowStyleAttribute.RevisionInfo, RevisionInfo);

				if (!String.IsNullOrEmpty(Style_))
					result.Add(TableRowStyleAttribute.Style, StyleGet);

				if (!String.IsNullOrEmpty(StyleName_))
					result.Add(TableRowStyleAttribute.StyleName, StyleName);

				return (result);
			}
		}
		#endregion prepare accessor

		#region constructor
		/// <summary>
		/// Throws NullReferenceException when trp is null, since its members are read without a
		/// check.
		/// </summary>
		public SFTableRowProperties(TableRowProperties trp)
		{
			// attribute to value:HasRevisions 
			HasRevisions_ = trp.HasRevisions.ToString();
			
			// attribute to value:Height 
			Height_ = trp.Height.ToString();

			// HasRevisions and Height above are converted without a null check; the remaining
			// attributes are stored only when the source has a value, otherwise their fields stay
			// null.
			if (trp.OriginalProperties != null)
			{
				// attribute to value:OriginalProperties 
				OriginalProperties = trp.OriginalProperties.ToString();
			}
			if (! String.IsNullOrEmpty( trp.OriginalStyleName ) )
			{
				// attribute to value:OriginalStyleName 
				OriginalStyleName = trp.OriginalStyleName;
			}
			if (trp.RevisionInfo != null)
			{
				// attribute to value:RevisionInfo 
				RevisionInfo = trp.RevisionInfo.ToString();
			}
			if (trp.Style != null)
			{
				// attribute to value:Style 
				Style_ = trp.Style.ToString();
			}
			if (! String.IsNullOrEmpty( trp.StyleName ) )
			{
				// attribute to value:StyleName 
				StyleName_ = trp.StyleName;
			}
		}
		#endregion constructor
	}
}
