/*
 * Holds plain data for gated acquisition results: RTGGateResult carries one gate's setup plus its
 * flag and value pairs, and AcqResult_RTG adds an array of them to the base result.
 */
using nsNorriRix.nsHardware;

namespace nsNorriRix.nsAPI
{
	public class RTGGateResult
	{
		public string Name;
		public bool Enabled;
		public int Start;
		public int Length;
		public short Threshold;
		public short APA;
		public bool APF;
		public int TOFAP;
		public bool EAF;
		public int TOFTA;
		public bool EBF;
		public int TOFTB;
		public bool ECF;
		public int TOFTC;
		/// <summary>
		/// A default gate is disabled, while a gate built from a name alone is enabled.
		/// </summary>
		public RTGGateResult()
		{
			Enabled = false;
		}
		public RTGGateResult(string name)
		{
			Name = name;
			Enabled = true;
		}

		/// <summary>
		/// The thresh argument is cut to 16 bits, and the ECF/TOFTC pair comes before EAF/TOFTA in
		/// this argument list.
		/// </summary>
		public RTGGateResult(int start, int length, int thresh , short apa,  bool apf, int tofap,  bool ecf, int toftc,  bool eaf, int tofta, bool ebf, int toftb, string name, bool enabled)
		{
			Start = start;
			Length = length;
			Threshold = (short)thresh;
			APA = apa;
			APF = apf;
			TOFAP = tofap;
			ECF = ecf;
			TOFTC = toftc;
			EAF = eaf;
			TOFTA = tofta;
			EBF = ebf;
			TOFTB = toftb;
			Name = name;
			Enabled = enabled;
		}
	}

	public class AcqResult_RTG : AcqResult
	{		
		
		/// <summary>
		/// Left null by this constructor.
		/// </summary>
		public RTGGateResult [] RTGGateResults ;
		public AcqResult_RTG(AcqParams ap) : base(ap)
		{
			
		}
	}
}
