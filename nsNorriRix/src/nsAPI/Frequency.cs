/*
 * Frequency value stored as a whole number of millihertz in a long, with double properties that
 * convert to and from Hz, kHz, MHz and GHz by powers of 1000. Setters round with Math.Round, which
 * rounds halves to even, so setting mHz to 2.5 stores 2.
 */
namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for Frequency.
	/// </summary>
	public struct Frequency
	{
		public long _Freq;

		public Frequency(long Freq)
		{
			this._Freq = Freq;
		}

		/// <summary>
		/// Takes megahertz: 2.5 stores 2,500,000,000.
		/// </summary>
		public Frequency(double MHz)
		{
			this._Freq=0;
			this.MHz = MHz;
		}//	Frequency

		/// <summary>
		/// Integers pick this conversion over the double one, so 5 means 5 mHz while 5.0 means 5
		/// MHz.
		/// </summary>
		public static implicit operator Frequency(long f)
		{
			return new Frequency(f);
		}//	Frequency

		public static implicit operator Frequency(double f)
		{
			return new Frequency(f);
		}//	Frequency

		public double mHz
		{
			get 
			{
				return _Freq;
			}
			set
			{
				_Freq = (long)System.Math.Round(value);
			}
		}//	mHz

		public long mHz_long
		{
			get 
			{
				return _Freq;
			}
			set
			{
				_Freq = value;
			}
		}//	mHz_long

		public double Hz
		{
			get 
			{
				return (_Freq / 1000.0);
			}
			set
			{
				_Freq = (long)System.Math.Round(value * 1000.0);
			}
		}//	Hz

		public double KHz
		{
			get 
			{
				return (_Freq / 1000000.0);
			}
			set
			{
				_Freq = (long)System.Math.Round(value * 1000.0 * 1000.0);
			}
		}//	KHz

		public double MHz
		{
			get 
			{
				return (_Freq / 1000000000.0);
			}
			set
			{
				_Freq = (long)System.Math.Round(value * 1000.0 * 1000.0 * 1000.0);
			}
		}//	MHz

		public double GHz
		{
			get 
			{
				return (_Freq / 1000000000000.0);
			}
			set
			{
				_Freq = (long)System.Math.Round(value * 1000.0 * 1000.0 * 1000.0 * 1000.0);
			}
		}//	GHz
	}//	Frequency
}//	nsNorriRix.nsAPI
