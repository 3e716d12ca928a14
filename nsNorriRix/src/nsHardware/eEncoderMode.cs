/*
 * Encoder mode choices, valued 0, 1 and 2 in declaration order.
 */
namespace nsNorriRix.nsHardware
{
	public enum eEncoderMode { Quadrature, StepDirection, CWCCW };
}
