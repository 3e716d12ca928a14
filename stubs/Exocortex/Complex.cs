// Stand-in for the Exocortex.DSP library (outside code that can't be had): only the members
// that zaltaRel calls. The complex numbers that ComplexMath works on.
namespace Exocortex.DSP
{
	public struct Complex
	{
		public double Re;
		public double Im;
	}

	public struct ComplexF
	{
		public float Re;
		public float Im;
	}
}
