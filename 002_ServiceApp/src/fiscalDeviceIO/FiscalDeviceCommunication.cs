/*
 * Front end for one fiscal device session, wrapping a PacketService. A constructor hands either a
 * packet list or a packet dictionary to the service. The caller then chooses the device type, code
 * page and communication medium. The remaining methods stop transfers or forward progress and
 * status flags from the service.
 */
using System;
using System.Collections.Generic;

namespace ServiceApp.fiscalDeviceIO
{
    public class FiscalDeviceCommunication
    {        
        private PacketService.DeviceType devType;
        private ICommunicationMedium commMedium;

        private PacketService packetSender;
        private string deviceCodePage;
        
        public PacketService PacketSender
        {
            get { return packetSender; }
        }        

        
        private List<Packet> packetList = null;
        private Dictionary<string, Packet> dPacketList = null;

        public FiscalDeviceCommunication(List<Packet> packetList)
        {
            // Only the collection passed in is stored; the other field here stays null.
            this.packetList = packetList;

            devType = PacketService.DeviceType.NotDefined;
            commMedium = null;
            packetSender = new PacketService();
            packetSender.OperatedPacketList = packetList;//operated packets will be send
            deviceCodePage = null;
        }
        public FiscalDeviceCommunication(Dictionary<string, Packet> dPacketList)
        {
            this.dPacketList = dPacketList;

            devType = PacketService.DeviceType.NotDefined;
            commMedium = null;
            packetSender = new PacketService();
            packetSender.dOperatedPacketList = dPacketList;//operated packets will be send
            deviceCodePage = null;
        }


        //--------------------------------------------------------------------------
        public void SetDevType(String _devType)
        {

            // Keywords are case-sensitive; anything other than register or printer, including
            // null, gives NotDefined.
            switch (_devType)
            {
                case "register":
                    devType = PacketService.DeviceType.CashRegister;
                    break;
                case "printer":
                    devType = PacketService.DeviceType.FiscalPrinter;
                    break;
                default:
                    devType = PacketService.DeviceType.NotDefined;
                    break;
            }
        }



        public void SetDeviceCodePage(string codePage)
        {
            deviceCodePage = codePage;
        }

        public void SetCommunicationMedium(ICommunicationMedium _commMedium)
        {
            // The previous medium is closed before being replaced unless it reports isEthernet, so
            // ethernet media stay open. Passing null clears the medium after that close.
            if(commMedium!=null) 
                if (!commMedium.isEthernet)
                {
                    commMedium.Close();
                }
            commMedium = _commMedium;
        }

        public void StopReceiveFromFiscalDevice()
        {
            if (packetSender != null) packetSender.StopTransmision();
        }
        public void StopTransmisionToDevice()
        {
            // Unlike StopReceiveFromFiscalDevice, this stops the service only when it is in
            // MultiSend mode.
            if (packetSender != null && packetSender.MultiSend) packetSender.StopTransmision();
        }

        public void SetDataCollectionComplete()
        {
            // Both constructors create packetSender, so this and the status methods below just
            // forward to the service's counters and flags.
            packetSender.SetDataCollectionComplete();
        }


        public int GetSendedPacketCount()
        {
            return packetSender.SendPacketCount;
        }

        public bool TransmisionEnd()
        {
            return packetSender.TransmisionEnd;
        }


        public bool TransmisionComplete()
        {
            return packetSender.TransmisionComplete;
        }

        public bool ComunicationTimeout()
        {
            return packetSender.ComunicationTimeout;
        }
        public int GetAcknowledgedPacket()
        {
            return packetSender.AcknowledgedPacket;
        }
    }
}
