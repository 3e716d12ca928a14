/*
 * Exposes byte-wide serial EEPROM lines, with UPDATA the only one that is read-only.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
    public interface ISerialEEProm
    {
        byte UPCLK { get; set; }
        byte UPCS { get; set; }
        byte UPDATA { get; }
        byte UPDRIVE { get; set; }
        byte UPEN { get; set; }
        byte UPPRE { get; set; }
    }
}
