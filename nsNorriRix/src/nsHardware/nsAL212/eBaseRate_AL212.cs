/*
 * Chooses the AL212 base rate, where nonzero values force 200 or 250 MHz.
 */
namespace nsNorriRix.nsHardware.nsAL212
{
    public enum eBaseRate_AL212
    {
        Default = 0,
        Force_200MHz = 1,
        Force_250MHz = 2
    }
}
