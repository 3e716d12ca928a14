/*
 * Length stored as a decimal count of micrometres. Each property converts to or from one unit by a
 * fixed factor: 1000 per mm, 10000 per cm, 1000000 per metre, 25400 per inch and 25.4 per mil.
 * Both constructors are private, so outside code starts from the zero default and assigns through
 * a unit property.
 */
namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for LinearDimension.
	/// </summary>
	public struct LinearDimension
	{
		public decimal _Microns;

		private LinearDimension( decimal d, eDimensionUnits e )
		{
			// Maps the given amount in the named unit to micrometres; an unrecognised unit yields
			// zero.
			switch( e )
			{
				case eDimensionUnits.um :
					_Microns = d;
					break;
				case eDimensionUnits.mm :
					_Microns = d * 1000;
					break;
				case eDimensionUnits.cm :
					_Microns = d * 10000;
					break;
				case eDimensionUnits.meter :
					_Microns = d * 1000000;
					break;
				case eDimensionUnits.inch :
					_Microns = d * 25400;
					break;
				case eDimensionUnits.mil :
					_Microns = d * (decimal)25.4;
					break;
				default :
					_Microns = 0;
					break;
			}	
		}

		private LinearDimension( decimal d )
		{
			// The single-argument form treats the amount as millimetres.
			this._Microns = d * 1000;
		}

		public decimal um
		{
			get 
			{
				return _Microns;
			}
			set
			{
				_Microns = value;
			}
		}//	um

		public decimal mm
		{
			get 
			{
				return _Microns / 1000;
			}
			set
			{
				_Microns = value * 1000;
			}
		}//	mm

		public decimal cm
		{
			get 
			{
				return _Microns / 10000;
			}
			set
			{
				_Microns = value * 10000;
			}
		}//	cm

		public decimal meter
		{
			get 
			{
				return _Microns / 1000000;
			}
			set
			{
				_Microns = value * 1000000;
			}
		}//	meter

		public decimal mil
		{
			get 
			{
				return (_Microns / (decimal)25.4);
			}
			set
			{
				_Microns = value * (decimal)25.4;
			}
		}//	mil

		public decimal inch
		{
			get 
			{
				return _Microns / 25400;
			}
			set
			{
				_Microns = value * 25400;
			}
		}//	in
	}//	LinearDimension
}//	nsNorriRix.nsAPI
