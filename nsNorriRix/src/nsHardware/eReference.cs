/*
 * Values differ from declaration order: FSF2 is 3 and FSF3 is 2, so convert by value, not by
 * position.
 */
namespace nsNorriRix.nsHardware
{
	public enum eReference { Absolute=0, FSF1=1, FSF2=3, FSF3=2, FSF4=4 };
}
