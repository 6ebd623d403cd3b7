using System.Xml;

namespace SingleFeeder
{
	public class MIFATbl : MIFElementBase, IMIFAnchor
	{
		#region MIFATbl()

		/// <summary>
		/// Wraps an existing ATbl element; Value and Position live only on this object and are not
		/// written back to the XML.
		/// </summary>
		public MIFATbl(
			XmlElement aTbl) : 
			base(aTbl, MIFElementName.ATbl)
		{
		}

		#endregion
		
		#region IMIFAnchor -----

		/// <summary>
		/// The value of the anchor.
		/// </summary>
		public int Value { get; set; }

		/// <summary>
		/// The position of the anchor.
		/// </summary>
		public MIFAnchorPosition Position { get; set; }

		/// <summary>
		/// Sets the value of this anchor.
		/// </summary>
		/// <param name="value">
		/// The new value for this anchor.</param>
		public void SetValue(int value)
		{
			this.Value = value;
		}

		/// <summary>
		/// Sets the position of this anchor.
		/// </summary>
		/// <param name="position">The new position for this anchor.</param>
		public void SetPosition(MIFAnchorPosition position)
		{
			this.Position = position;
		}
		#endregion

	}
}
