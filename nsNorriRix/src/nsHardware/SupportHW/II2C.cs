using System;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// This interface returns data conversion
	/// </summary>
	public interface II2C
	{
		byte Data
		{
			get;
			set;
		}


		bool send_cmd(
			Byte command);


	}
}
