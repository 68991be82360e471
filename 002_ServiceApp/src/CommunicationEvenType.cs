namespace ServiceApp
{
    /// <summary>
    /// What the protocol thread reports to PacketServiceEvent's handler.
    /// </summary>
    public enum CommunicationEvenType
    {
        ACK,            // the device acknowledged a frame
        NAK,            // the device refused a frame
        DATA,           // a frame from the device, with its fields
        EOT,            // the session ended
        ERROR_PACKET,   // the device answered with an error frame
        INTERNAL_ERROR, // the link or a packet failed on this side
        TERMINATED      // stopped by the user
    }
}
