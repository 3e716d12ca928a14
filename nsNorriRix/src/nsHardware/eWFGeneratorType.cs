/*
 * Generator shape choices: Sine is 0, Triangle 1 and Square 2.
 */
namespace nsNorriRix.nsHardware
{
	public enum eWFGeneratorType { Sine=0, Triangle, Square };
}
