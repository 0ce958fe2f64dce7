using System;

namespace CyveNex
{
    /// <summary>
    /// SetupDiGetClassDevs 的旗標
    /// </summary>
    [Flags]
    public enum DIGCF
    {
        DIGCF_PRESENT = 0x02,
        DIGCF_DEVICEINTERFACE = 0x10,
    }
}
