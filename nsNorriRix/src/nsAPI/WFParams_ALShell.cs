/*
 * Waveform-generator settings: shape, burst, noise, amplitude in mV and frequency in kHz. The
 * defaults are a 1000 mV, 200 kHz sine with burst 1 and noise 3. The copy constructor copies all
 * five.
 */
using nsNorriRix.nsAPI;

namespace nsNorriRix.nsAPI
{
	public class WFParams_ALShell
	{
		public enum WFType
		{
			Sine,
			Triangle,
			Square
		}
		public decimal AmpInMv;
		public decimal FrequencyInKHz;
		public uint burst;
		public uint noise;
		public WFType type;

		public WFParams_ALShell()
		{
			type = WFType.Sine;
			burst = 1;
			noise = 3;
			AmpInMv = (decimal)1000.0;
			FrequencyInKHz = (decimal)200.0;
		}

		public WFParams_ALShell(WFParams_ALShell a)
		{
			type = a.type;
			burst = a.burst;
			noise = a.noise;
			AmpInMv = a.AmpInMv;
			FrequencyInKHz = a.FrequencyInKHz;
		}

	}
}
