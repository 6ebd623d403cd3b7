using System;

namespace SingleFeeder
{
	/// <summary>
	/// Returns fixed test values.
	/// </summary>
	public class MIFTestType
	{
		#region Methods

		public string DateString()
		{
			return string.Format("Das heutige Datum wird Ihnen praesentiert von SingleFeeder. {0}", DateTime.Now.ToShortDateString());	
		}

		/// <summary>
		/// The answer to life, the universe and everything
		/// </summary>
		/// <returns></returns>
		public int FourtyTwo()
		{
			return 42;
		}
		#endregion Methods
	}
}
