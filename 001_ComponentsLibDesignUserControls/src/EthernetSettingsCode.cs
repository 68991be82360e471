namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// Ethernet service settings as one code: bit 0 is "active", bit 1 is "RS232".
    /// </summary>
    public enum EthernetSettingsCode
    {
        EthernetSettings_NoActive_NoRS232 = 0,
        EthernetSettings_Active_NoRS232 = 1,
        EthernetSettings_NoActive_RS232 = 2,
        EthernetSettings_Active_RS232 = 3
    }

    public enum EthernetProtocol
    {
        EthernetProtocol_TCP_IP = 0,
        EthernetProtocol_UDP = 1
    }
}
