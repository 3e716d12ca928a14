/*
 * Declares a whole-register get/set contract, a three-state DAC enum and a DAC interface whose
 * Data can only be set.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
    public interface IRegister
    {
        uint Get();
        void Set(uint V);
    }
    public enum eDACState
    {
        Ready = 2,
        Uninitlized = 1,
        PoweredDown = 0
    }

    public interface IRegDAC
    {
        bool Busy { get; set; }
        ushort Data { set; }
    }
}
