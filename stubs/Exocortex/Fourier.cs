// Stand-in for the Exocortex.DSP library (outside code that can't be had): Fourier.FFT as
// ALWaveform calls it, handing the transform on to MathNet.Numerics.
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace Exocortex.DSP
{
	public static class Fourier
	{
		/// <summary>
		/// In-place complex FFT of data, which holds length complex values as re, im pairs.
		/// </summary>
		public static void FFT(float[] data, int length, FourierDirection direction)
		{
			Complex32[] samples = new Complex32[length];
			for (int i = 0; i < length; i++)
				samples[i] = new Complex32(data[2 * i], data[2 * i + 1]);
			if (direction == FourierDirection.Forward)
				MathNet.Numerics.IntegralTransforms.Fourier.Forward(samples, FourierOptions.Matlab);
			else
				MathNet.Numerics.IntegralTransforms.Fourier.Inverse(samples, FourierOptions.Matlab);
			for (int i = 0; i < length; i++)
			{
				data[2 * i] = samples[i].Real;
				data[2 * i + 1] = samples[i].Imaginary;
			}
		}
	}
}
