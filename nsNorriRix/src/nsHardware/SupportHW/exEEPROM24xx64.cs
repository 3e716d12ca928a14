/*
 * Exception derived from ApplicationException: the parameterless constructor supplies a fixed
 * default message, and the other passes the caller's text on.
 */
using System;

namespace nsNorriRix.nsHardware.SupportHW
{
    public class exEEPROM24xx64 : System.ApplicationException
    {
        public exEEPROM24xx64()
            : base("Unknown EEPROM 24xx64 Exception")
        {
        }
        public exEEPROM24xx64(string s)
            : base(s)
        {
        }
    }
}
