using nsNorriRix.nsAPI;
using Xunit;

// A11: the physical units.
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
