using nsNorriRix.nsAPI;
using Xunit;

// The physical units.
public class UnitsTests
{
	[Fact]
	public void TimeConvertsAndAdds()
	{
		Time t = new Time(1.5) + new Time(2L) - new Time(0.25);
		Assert.Equal(3.25, t.us, 9);
		Assert.Equal(3250, t.ns, 9);
		Assert.Equal(0.00000325, t.sec, 12);
		Assert.Equal(115000L, new Time(1.15).ps_10);	// 1.15 * 100000 is 114999.99...
		t.ms = 2;
		Assert.Equal(200000000L, t.ps_10);
	}

	[Fact]
	public void FrequencyVoltageAndLengthConvert()
	{
		Frequency f = 250.0; // a double is MHz
		Assert.Equal(250000000, f.Hz, 6);
		Frequency g = 1500L; // a long is mHz
		Assert.Equal(1.5, g.Hz, 9);
		g.Hz = 2.01;
		Assert.Equal(2010, g.mHz);	// 2.01 * 1000 is 2009.99...
		Voltage v = new Voltage(0.5);
		Assert.Equal(500, v.mV, 9);
		LinearDimension d = new LinearDimension();
		d.inch = 2;
		Assert.Equal(50.8m, d.mm);
		Assert.Equal(2000m, d.mil);
	}
}

// The support chips' own rules, on a board interface that only records.
public class SupportHWTests
{
	class Sip : nsNorriRix.nsHardware.SupportHW.ISIP
	{
		public byte SIPEepromStatus() { return 0; }
		public void WriteRegister(short reg, int value) { }
		public int ReadRegister(short reg) { return 0; }
		public void WriteMainControlRegister(short reg, int value) { }
		public int ReadMainControlRegister(short reg) { return 0; }
		public void SerialSIPEepromWrite(byte[] buffer) { }
		public void SerialSIPEepromRead(byte[] buffer) { }
		public void Dispose() { }
	}

	class RegDac : nsNorriRix.nsHardware.SupportHW.IRegDAC
	{
		public System.Collections.Generic.List<ushort> Words = new System.Collections.Generic.List<ushort>();
		public bool Busy { get; set; }
		public ushort Data { set { Words.Add(value); } }
	}

	[Fact]	// the SIP EEPROM's address table: update hits the entry, delete keeps the shared memory
	public void SipEepromUpdatesAndDeletesAddresses()
	{
		var e = new nsNorriRix.nsHardware.SupportHW.EEPROM_AT25640(new Sip());
		e.Clear();
		e.SharedMemory = new byte[] { 1, 2, 3, 4, 0, 0, 7, 8 };
		e.AddAddress(0x10, 0x11111111);
		e.AddAddress(0x20, 0x22222222);
		e.UpdateAddress(0, 0x30, 0x33333333);
		Assert.Equal(0x30, e.Data[4]);
		Assert.Equal(12, e.Data[2]);
		e.DeleteAddress(0);
		Assert.Equal(0x20, e.Data[4]);
		Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 0, 7, 8 }, e.SharedMemory);
	}

	[Fact]	// after power-up, setting the cached value (0) still programs the DAC
	public void Max5306WritesZeroAfterPowerUp()
	{
		var reg = new RegDac();
		nsNorriRix.nsHardware.SupportHW.IRegDAC r = reg;
		var dac = new nsNorriRix.nsHardware.SupportHW.Max5306(ref r);
		dac.PowerUp();
		dac.SetDAC(0, 0);
		Assert.Contains((ushort)0x2000, reg.Words);	// channel 0's data word
		Assert.Equal(0, dac.ReadDAC(0));
	}
}
