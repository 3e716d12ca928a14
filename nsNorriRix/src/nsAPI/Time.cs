/*
 * Time span stored as a long count of 10-picosecond units, exposed through ns, us, ms, sec and raw
 * ps_10 properties and added or subtracted unit for unit. Both constructors take microseconds: the
 * long one multiplies by 100000 without rounding, and the double one rounds through the us setter,
 * so 1.5 gives 150000 units, which is 1500 ns.
 */
namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for Time.
	/// </summary>
	public struct Time
	{
		public long _time;

		public Time(long time)
		{
			_time = time * 1000L * 100L;
		}//	Time

		public Time(double us) 
		{
			_time = 0;
			this.us = us;
		}//	Time

		public static Time operator+ (Time t1, Time t2)
		{
			Time t = new Time();
			t._time = t1._time + t2._time;

			return t;
		}

		public static Time operator- (Time t1, Time t2)
		{
			Time t = new Time();
			t._time = t1._time - t2._time;

			return t;
		}

		public override string ToString()
		{
			// Prints the microsecond value followed by "us", using the current culture's number
			// format.
			return string.Format("{0}us", this.us);
		}

		public double ns
		{
			get
			{
				return _time / 100.0;
			}
			set
			{
				_time = (long)System.Math.Round(value * 100.0);
			}
		}//	ns

		public double us
		{
			get
			{
				return _time / ( 100.0 * 1000.0);
			}
			set
			{
				_time = (long)System.Math.Round(value * 100.0 * 1000.0);
			}
		}//	us

		public double ms
		{
			get
			{
				return _time / ( 100.0 * 1000 * 1000);
			}
			set
			{
				_time = (long)System.Math.Round(value * 100.0 * 1000.0 * 1000.0);
			}
		}//	ms

		public double sec
		{
			get
			{
				return _time / ( 100.0 * 1000 * 1000 * 1000);
			}
			set
			{
				_time = (long)System.Math.Round(value * 100.0 * 1000.0 * 1000.0 * 1000.0);
			}
		}//	sec

		public long ps_10
		{
			get
			{
				return _time;
			}
			set
			{
				_time = value;
			}
		}//	ps_10

	}//	Time
}//	nsNorriRix.nsAPI
