namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Input range
	/// </summary>
	public enum eInputRange_AL1G { IR_1000=0, IR_500=1, IR_250=2, IR_125=3 }

}
