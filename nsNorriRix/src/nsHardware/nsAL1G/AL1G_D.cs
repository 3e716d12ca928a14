/*
 * Board class whose CreateHardware override builds HW_1G_D hardware. The one-argument constructor
 * passes LoadRBF as true.
 */
using System;
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL1G;

namespace nsNorriRix.nsHardware.nsAL1G
{
    public class AL1G_D : AL1G
    {
    public HW_1G_D AL1G_D_hardware;

    #region Constructors

    public AL1G_D(Int64 BoardNumber)
        : this(BoardNumber, true)
    {
    }

    public AL1G_D(Int64 BoardNumber, bool LoadRBF)
        : base(BoardNumber, LoadRBF)
    {
    }
    #endregion Constructors

    /// <summary>
    /// Keeps a typed HW_1G_D reference and assigns the same object to the base hardware field.
    /// </summary>
    protected override void CreateHardware(Int64 BoardNumber, bool LoadRBF)
    {
        AL1G_D_hardware = new HW_1G_D(BoardNumber, LoadRBF);
        hardware = AL1G_D_hardware;
    }
    }
}
