/*
 * Wraps an AFrame element as an anchor; the value and position set through the IMIFAnchor methods
 * are held only in auto-properties and are not written into the wrapped XML.
 */
using System.Xml;
using System.Xml.Serialization;

namespace SingleFeeder
{
	public class MIFAFrame : MIFElementBase, IMIFAnchor
	{
		#region Constructors

		public MIFAFrame(XmlElement aFrame) : base(aFrame, MIFElementName.AFrame) { }

		#endregion Constructors

		#region Properties

		public int Value { get; set; }
		public MIFAnchorPosition Position { get; set; }

		#endregion Properties

		#region IMIFAnchor Members

		public void SetValue(int value)
		{
			Value = value;
		}

		public void SetPosition(MIFAnchorPosition position)
		{
			Position = position;
		}
		#endregion //IMIFAnchor Members
	}
}
