/*
 * Voltage held as a double number of volts, with uV and mV properties that scale by 1000000 and
 * 1000, so setting mV to 250 stores 0.25.
 */
namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for Voltage.
	/// </summary>
	public struct Voltage
	{
		public double _Volts;

		public Voltage(double v)
		{
			this._Volts = v;
		}

		public Voltage(int v)
		{
			this._Volts = v;
		}

		public double uV
		{
			get 
			{
				return (_Volts * 1000000.0);
			}
			set
			{
				this._Volts = (value / 1000000.0);
			}
		}//	uV

		public double mV
		{
			get 
			{
				return (_Volts * 1000.0);
			}
			set
			{
				this._Volts = value / 1000.0;
			}
		}//	mV

		public double V
		{
			get 
			{
				return _Volts;
			}
			set
			{
				this._Volts = value;
			}
		}//	V
	}//	Voltage
}//	nsNorriRix.nsAPI
