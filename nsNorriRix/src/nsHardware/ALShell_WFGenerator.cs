/*
 * Fills a byte buffer with a synthetic sine, triangle or square test waveform, using the type,
 * frequency in kHz, amplitude in mV, burst count and noise level fixed at construction.
 * GenerateWaveform scales the amplitude against the input range into roughly ±127.5 counts and
 * draws the waveform only for the first burst periods. It adds occasional random noise spikes,
 * clips each value and writes it as a byte. Through startSample a long waveform can be built over
 * several calls, each writing lengthInSamples bytes from data[offset] on.
 */
using System;

namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Summary description for WFGenerator.
	/// </summary>
	public class ALShell_WFGenerator : ICloneable
	{
	
		#region Private Members
		private eWFGeneratorType _type;
		private decimal	_frequencyInKHz;
		private decimal _ampInMv;
		private uint _burst;
		private uint _noiseLevel;
		#endregion
		
		#region Construction
		public ALShell_WFGenerator(eWFGeneratorType type, decimal FreqKhz, decimal AmpMv, uint burst, uint noiseLevel) {
			_type			= type;
			_frequencyInKHz	= FreqKhz;
			_ampInMv		= AmpMv;
			_burst			= burst;
			_noiseLevel		= noiseLevel;
		}

		public ALShell_WFGenerator(ALShell_WFGenerator a) {
			_type			= a._type;
			_frequencyInKHz	= a._frequencyInKHz;
			_ampInMv		= a._ampInMv;
			_burst			= a._burst;
			_noiseLevel		= a._noiseLevel;
		}
		#endregion

		#region Methods

		public void GenerateWaveform(byte[] data, decimal InputRangeInMv, decimal SamplingRateInMHz, 
			int startSample, int lengthInSamples, int offset) {

			// Seeded from the current millisecond, so two calls that see the same millisecond
			// value get the same noise pattern.
			Random r = new Random(DateTime.Now.Millisecond);

			// Peak in counts of half the byte range: 500 mV against a 1000 mV input range gives
			// 0.5 * 127.5 = 63.75. A zero input range throws DivideByZeroException from the
			// decimal division.
			double ampOffScale		= (double)((_ampInMv / InputRangeInMv) * 127.5M);
			decimal periodInMicro	= 1000.0M / _frequencyInKHz;
			// Samples per period: 1000 kHz gives a 1 µs period, which at 100 MHz is 100 samples. A
			// zero frequency throws DivideByZeroException one line above.
			decimal periodInSamples = SamplingRateInMHz * periodInMicro;
            
			// Waveform samples at or past burst * periodInSamples are written as zero, so a burst
			// of 3 at 100 samples per period covers samples 0 to 299.
			decimal totalPeriodUsed	= ((decimal)_burst) * periodInSamples;

			// calculate each x axis sample in the waveform
			switch(_type) {

				case eWFGeneratorType.Sine:

					for(int sample = offset; sample < lengthInSamples + offset; sample++) {

						// Maps buffer position to position in the whole waveform: with startSample
						// 1000 and offset 16, data[16] holds waveform sample 1000.
						int actualSample = startSample + sample - offset;
						double y;

						if ((actualSample >= 0) && (actualSample < totalPeriodUsed)) {

							y = Math.Sin(actualSample * ((2 * Math.PI)/(double)periodInSamples)) * ampOffScale;
						} else {
							y = 0;
						}

						// Calculate noise
						if (_noiseLevel != 0) {

							// About 1 sample in 100 gets a spike; about 1 in 5 of those goes up
							// and the rest go down, by a random amount below the noise level.
							int spike = r.Next(100);
							if (spike == 1) {

								int noise = r.Next(5);
								if (noise == 1) {

									y += r.Next((int)_noiseLevel); 
								} else {

									y -= r.Next((int)_noiseLevel); 
								}
							} 
						}

						// clipping
						if (y > 127.5) y = 127.5;
						if (y < -127.5) y = -127.5;

						data[sample] = (byte)y;
					}

					break;

				case eWFGeneratorType.Triangle:
        
					// generate seed
					decimal actualSamplewidth = (periodInSamples / 4.0M);

					// A quarter period is the climb from zero to peak, so wfStep is the rise per
					// sample: 100 samples per period and a peak of 63.75 give 25 samples and 2.55
					// per step.
					decimal wfStep	= ((decimal)ampOffScale) / actualSamplewidth;
					int wfY			= 0;
					int wfDirMult	= 1;

					// The triangle comes from stepping the counter wfY, so for a later buffer the
					// counter and its direction are replayed over every earlier sample to reach
					// the state at startSample; the cost grows with startSample.
					if (startSample > 0) {

						// calculate the wfY value at start of this buffer. 

						for(int sample = 0; sample < startSample; sample ++) {
								
							double newSample = (double)(((decimal)wfY) * wfStep);

							// Limit to ghigh and glow
							if ((double)newSample >= ampOffScale) {
								newSample = ampOffScale;
								// The direction flips when the value reaches either peak, so with
								// 2.55 per step the counter turns at about ±25.
								wfDirMult *= -1;
							} else if ((double)newSample <= -ampOffScale) {
								newSample = -ampOffScale;
								wfDirMult *= -1;
							}

							wfY += wfDirMult;
						}
					}

					for(int sample = offset; sample < lengthInSamples + offset; sample ++) {
						
						int actualSample = startSample + sample - offset;
						double y;

						if ((actualSample >= 0) && (actualSample < totalPeriodUsed)) {

							// calculate value
							y = (double)(((decimal)wfY) * wfStep);

							// Limit to ghigh and glow
							if ((double)y >= ampOffScale) {
								y = ampOffScale;
								wfDirMult *= -1;
							} else if ((double)y <= -ampOffScale) {
								y = -ampOffScale;
								wfDirMult *= -1;
							}

							// The counter only advances inside the burst window; samples outside
							// it are zero and leave the triangle state alone.
							wfY += wfDirMult;
						} else {
							y = 0;
						}

						// Calculate noise
						if (_noiseLevel != 0) {

							int spike = r.Next(100);
							if (spike == 1) {

								int noise = r.Next(5);
								if (noise == 1) {

									// Unlike the sine and square cases, a triangle spike is
									// exactly the noise level rather than a random amount below
									// it.
									y += _noiseLevel; 
								} else {

									y -= _noiseLevel; 
								}
							} 
						}

						// clipping
						if (y > 127.5) y = 127.5;
						if (y < -127.5) y = -127.5;

						data[sample] = (byte)y;
					}
					break;

				case eWFGeneratorType.Square:

					for(int sample = offset; sample < lengthInSamples + offset; sample++) {
						
						int actualSample = startSample + sample - offset;
						double y;

						if ((actualSample >= 0) && (actualSample < totalPeriodUsed)) {

							//calculate value
							y = Math.Sin(actualSample * ((2 * Math.PI)/(double)periodInSamples));
							// The square takes the sign of the sine: the non-negative half of each
							// period gives +peak and the other half gives −peak.
							if (y >= 0) {

								y = 1;
							} else {

								y = -1;
							}

							y *= ampOffScale;
						} else {

							y = 0;
						}

						// Calculate noise
						if (_noiseLevel != 0) {

							int spike = r.Next(100);
							if (spike == 1) {

								int noise = r.Next(5);
								if (noise == 1) {

									y += r.Next((int)_noiseLevel); 
								} else {

									y -= r.Next((int)_noiseLevel); 
								}
							}
						}

						// clipping
						if (y > 127.5) y = 127.5;
						if (y < -127.5) y = -127.5;

						data[sample] = (byte)y;
					}
					break;
			}
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			return new ALShell_WFGenerator(this);
		}

		#endregion
	}
}
