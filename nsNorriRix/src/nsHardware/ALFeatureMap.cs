/*
 * Decodes a board feature block whose last byte is a stamp: 0x01 means the last eight bytes are
 * the map, and 0 or 0xFF means there is no map. Each property reads one bit or bit field at a
 * fixed byte index: byte 6 for gate types, byte 5 for interleave, channel, PLL and SRD bits, and
 * byte 4 for the default PLL. When the map is not valid, each property falls back to false, 0 or
 * 3.
 */
namespace nsNorriRix.nsHardware
{
	public class ALFeatureMap
    {
        private const int addressLinearGates = 6;
        private const byte maskLinearGates = 0x01;

        private const int addressCTG = 6;											//Custom Threshold Gates
        private const byte maskCTG = 0x02;

        private const int addressRTG = 6;											//Relative Threshold Gates
        private const byte maskRTG = 0x04;

        private const int addressInterleave = 5;
        private const byte maskInterleave = 0x01;

        private const int addressDualChannel = 5;
        private const byte maskDualChannel = 0x02;

        private const int addressPLL10 = 5;
        private const byte maskPLL10 = 0x04;

        private const int addressPLL15 = 5;
        private const byte maskPLL15 = 0x08;

        private const int addressDefaultPLL = 4;
        private const byte maskDefaultPLL = 0x10;

        private const int addressMinSRD = 5;
        private const byte maskMinSRD = 0x30;
        private const byte shiftMinSRD = 0x04;

        private byte[] map;
        private bool validMap = false;

        public ALFeatureMap(byte[] Incomming)
        {
            validMap = false;
            // An empty array throws here. With stamp 0x01 the array needs at least eight bytes,
            // and the stamp becomes the last map byte. Any other stamp leaves map null and the map
            // invalid.
            byte Stamp = Incomming[Incomming.Length - 1];

            if (Stamp == 0 || Stamp == 0xff)
            {
                // The all-0xFF placeholder has every bit set, so the flag properties rely on
                // validMap rather than on these bytes. Map still returns the placeholder.
                map = new byte[8];
                for (int i = 0; i < map.Length; i++) { map[i] = 0xff; }
                validMap = false;
            }
            else if (Stamp == 0x01)
            {
                map = new byte[8];
                int Offset = Incomming.Length - map.Length;
                for (int i = 0; i < map.Length; i++)
                {
                    map[i] = Incomming[Offset + i];
                }
                validMap = true;
            }
        }

        public bool ValidFearuteMap
        {
            get { return validMap; }
        }

        public byte[] Map
        {
            get { return map; }
        }

        public int MinSRD
        {
            get
            {
                if (!validMap) { return 3; }

                // Example: byte 5 = 0x20 gives (0x20 & 0x30) >> 4 = 2, which returns 3 - 2 = 1. A
                // raw 0 and an invalid map both give 3.
                int tmp = (map[addressMinSRD] & maskMinSRD) >> 4; //raw value can be 0 to 3
                return 3 - tmp;  //3, 2, 1 or 0
            }

        }

        public bool Interleave
        {
            get { return ((validMap) && ((map[addressInterleave] & maskInterleave) == maskInterleave)); }
        }

        public bool DualChannel
        {
            get { return ((validMap) && ((map[addressDualChannel] & maskDualChannel) == maskDualChannel)); }

        }

        public bool PLL10
        {
            get { return ((validMap) && ((map[addressPLL10] & maskPLL10) == maskPLL10)); }
        }

        public bool PLL15
        {
            get { return ((validMap) && ((map[addressPLL15] & maskPLL15) == maskPLL15)); }

        }

        public int DefaultPLL
        {
            get
            {
                if (validMap)
                {
                    if ((map[addressDefaultPLL] & maskDefaultPLL) == maskDefaultPLL) { return 0x01; }
                    else { return 0x00; }
                }

                return 0;
            }

        }


        public bool LinearGates
        {
            get { return ((validMap) && ((map[addressLinearGates] & maskLinearGates)) == maskLinearGates); }
        }

        public bool CustomThresholdGates
        {
            get { return ((validMap) && ((map[addressCTG] & maskCTG) == maskCTG)); }
        }

        public bool RelativeThresholdGates
        {
            get { return ((validMap) && ((map[addressRTG] & maskRTG) == maskRTG)); }
        }

    }

}
