/*
 * Wraps a Color element of the color catalog: it reads the color's tag and CMYK components and
 * converts between CMYK percentages and 8-bit RGB for both WPF and GDI+ color structs. A color
 * wrapped from existing XML has no container, so its append methods do nothing. CreateColor builds
 * a new element under the catalog and appends the name, then C, M, Y and K, in that order.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using System.Xml;

namespace SingleFeeder
{
	public class MIFColor : MIFElementBase
	{
		/// <summary>
		/// Null for colors wrapped from existing XML; set only by the private constructor.
		/// </summary>
		private MIFContainerBase container;

		public MIFColor(XmlElement color) : base(color, MIFElementName.Color)
		{
		}

		/// <summary>
		/// Used by CreateColor: attaches a new Color element under the given parent, enables child
		/// elements and marks it with SFAdded = Yes.
		/// </summary>
		private MIFColor(MIFContainerBase container, MIFElementBase parent) : base(container, MIFElementName.Color, parent)
		{
			this.container = container;
			AllowChildren();
			SetAttributeValue(MIFSFXmlAttribute.SFAdded, MIFBoolean.Yes.ToString());
		}

		private enum XmlName
		{
			ColorTag,
			ColorCyan,
			ColorMagenta,
			ColorYellow,
			ColorBlack
		}

		public string Name
		{
			get { return GetAttributeValue(XmlName.ColorTag, MIFSFXmlAttribute.SFMIFString); }
		}

		public void AppendName(string name)
		{
			if(this.container != null)
				AppendStringElement(this.container, XmlName.ColorTag, name, null);
		}

		public double Cyan
		{
			get { return GetElementDoubleValue(XmlName.ColorCyan); }
		}

		public void AppendCyan(double ide)
		{
			AppendComponent(XmlName.ColorCyan, ide);
		}

		public double Magenta
		{
			get { return GetElementDoubleValue(XmlName.ColorMagenta); }
		}

		public void AppendMagenta(double telekom)
		{
			AppendComponent(XmlName.ColorMagenta, telekom);
		}

		public double Yellow
		{
			get { return GetElementDoubleValue(XmlName.ColorYellow); }
		}

		public void AppendYellow(double press)
		{
			AppendComponent(XmlName.ColorYellow, press);
		}

		public double Black
		{
			get { return GetElementDoubleValue(XmlName.ColorBlack); }
		}

		public void AppendBlack(double metal)
		{
			AppendComponent(XmlName.ColorBlack, metal);
		}

		/// <summary>
		/// Values are percentages 0–100, written with 6 as the numeric argument and fixed length;
		/// does nothing without a container.
		/// </summary>
		private void AppendComponent(XmlName color, double value)
		{
			if(this.container != null)
				AppendDoubleElement(this.container, color, value, 6, fixedLength: true);
		}

		/// <summary>
		/// Converts the stored percentages to opaque RGB with r = 255·(1−C)(1−K), g from M and b
		/// from Y the same way, rounding halves away from zero. For example, C 0, M 50, Y 100, K 0
		/// gives 255, 128, 0. Any T other than the two color structs returns default(T).
		/// </summary>
		public T GetColor<T>()
		{
			var type = typeof(T);
			if(type != typeof(System.Windows.Media.Color) && type != typeof(System.Drawing.Color))
				return default(T);

			var cyan = Cyan / 100;
			var magenta = Magenta / 100;
			var yellow = Yellow / 100;
			var black = Black / 100;

			var r = Math.Round(255 * (1 - cyan) * (1 - black), 0, MidpointRounding.AwayFromZero);
			var g = Math.Round(255 * (1 - magenta) * (1 - black), 0, MidpointRounding.AwayFromZero);
			var b = Math.Round(255 * (1 - yellow) * (1 - black), 0, MidpointRounding.AwayFromZero);

			if(typeof(T) == typeof(System.Drawing.Color))
				return (T)Convert.ChangeType(System.Drawing.Color.FromArgb((int)r, (int)g, (int)b), typeof(T));

			return (T)Convert.ChangeType(System.Windows.Media.Color.FromArgb(255, (byte)r, (byte)g, (byte)b), typeof(T));
		}

		/// <summary>
		/// Does the inverse of GetColor. K = 1 − max(R,G,B)/255, and each of C, M, Y = (1 − channel
		/// − K)/(1 − K), stored ×100. Pure black (K = 1) sets C, M and Y to 0 to avoid dividing by
		/// zero. For example, RGB 255,128,0 gives C 0, M ≈ 49.8, Y 100, K 0. Returns null for other
		/// types.
		/// </summary>
		public static MIFColor CreateColor<T>(MIFContainerBase container, T RgbColor, string name)
		{
			var type = typeof(T);
			if(type != typeof(System.Windows.Media.Color) && type != typeof(System.Drawing.Color))
				return null;

			// Both supported color structs expose R, G and B byte properties, read here by
			// reflection.
			var red = Convert.ToDouble(type.GetProperty("R").GetValue(RgbColor, null)) / 255;
			var green = Convert.ToDouble(type.GetProperty("G").GetValue(RgbColor, null)) / 255;
			var blue = Convert.ToDouble(type.GetProperty("B").GetValue(RgbColor, null)) / 255;

			var elemCatalog = new MIFElementBase(container.GetColorCatalogElement(), MIFElementName.ColorCatalog);
			var elemNew = new MIFColor(container, elemCatalog);

			var k = 1 - Math.Max(red, Math.Max(green, blue));
			var c = k < 1 ? (1 - red - k) / (1 - k) : 0;
			var m = k < 1 ? (1 - green - k) / (1 - k) : 0;
			var y = k < 1 ? (1 - blue - k) / (1 - k) : 0;

			elemNew.AppendName(name);
			elemNew.AppendCyan(c * 100);
			elemNew.AppendMagenta(m * 100);
			elemNew.AppendYellow(y * 100);
			elemNew.AppendBlack(k * 100);

			return elemNew;
		}
	}
}
