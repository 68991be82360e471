using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TypesLib;
using System.Threading;
using Direction = TypesLib.CommunicationDir;

namespace ServiceApp
{
  // Predstavlja jedan event pre slanja na repli
  public struct eventData
  {
    public CommunicationEvenType eventType;
    public DataCollection data;
    public string param;
  };
  
  // Polja je iste kao i za PacketService, pogledati tamo ...
  public class PacketServiceEvent : IDisposable
  {
    PacketService packetSender;
    private CancellationTokenSource cts;
    Direction currentDirection;
    ThreadStart thSt;

    public delegate DataCollection onCommunicationEvent(object sender, CommunicationEvenType eventType, DataCollection data, string param);
    public onCommunicationEvent CommunicationEvent = null;

    private AutoResetEvent areCancelThread = new AutoResetEvent(false);

    // Kolekcija eventova
    BlockingCollection<eventData> eventCollection = null;
    Thread eventThread = null;

    public PacketServiceEvent(List<Packet> packetList, ICommunicationMedium commMedium, PacketService.DeviceType deviceType, string asociatedPacket)
    {
      packetSender = new PacketService(packetList, commMedium, deviceType, asociatedPacket);

      eventCollection = new BlockingCollection<eventData>();
      // The sender is given this queue, so its events reach eventThreadService.
      packetSender.eventCollection = eventCollection;
      packetSender.MultiSend = true;

      // Kreiranje i inicijalizacija niti koja sluzi za reagovanje na dogadjaje
      // za paket identifikacije prilikom svakog slanja paketa
      thSt = new ThreadStart(eventThreadService);
      eventThread = new Thread(thSt);

      // Kultura trena za nit je kultura trenutne niti
      eventThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
      eventThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

      eventThread.IsBackground = true;
      eventThread.Start();

      // Created after the thread has started, and never read by the shown code.
      cts = new CancellationTokenSource();
    }
    public PacketServiceEvent(Dictionary<string, Packet> dPacketList, ICommunicationMedium commMedium, PacketService.DeviceType deviceType, string asociatedPacket)
    {
      packetSender = new PacketService(dPacketList, commMedium, deviceType, asociatedPacket);
      
      eventCollection = new BlockingCollection<eventData>();
      packetSender.eventCollection = eventCollection;
      packetSender.MultiSend = true;

      // Kreiranje i inicijalizacija niti koja sluzi za reagovanje na dogadjaje
      // za paket identifikacije prilikom svakog slanja paketa
      ThreadStart thSt = new ThreadStart(eventThreadService);
      eventThread = new Thread(thSt);

      // Kultura trena za nit je kultura trenutne niti
      eventThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
      eventThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

      eventThread.IsBackground = true;
      eventThread.Start();

      cts = new CancellationTokenSource();
    }

    // Poziva se pre nego sto se zove Send u paket servisu
    public bool StartCommunication(DataCollection startPacket, Direction dir)
    {
      // For inbound transfers MultiSend is switched off; for outbound transfers it is switched
      // back on.
      if (dir == Direction.IN)
        packetSender.MultiSend = false;
      else
        packetSender.MultiSend = true;
      // Stops any transfer still running and clears the queued output, so only the start packet
      // gets sent.
      packetSender.StopTransmision();

      packetSender.ClearOutputPackets();
      packetSender.AddOutputPacket( startPacket.DataCollectionName, startPacket );

      currentDirection = dir;

      // When the send fails, an INTERNAL_ERROR is queued for the handler instead of throwing.
      if (!packetSender.Send())
      {
        eventData ed;
        ed.eventType = CommunicationEvenType.INTERNAL_ERROR;
        ed.param = "StartPacket parse ERROR";
        ed.data = null;
        // Da bi se izazvao exit iz event thread-a
        eventCollection.Add(ed);
        return false;
      }
      return true;


    }

    // Poziva se po potrebi, da bi se zavrsio prenos
    public bool EndOfCommunication()
    { //optimistic
      packetSender.SetDataCollectionComplete();      
      return true;
    }

    // Prekida prenos i salje TERMINATED event niti za dogadjaje
    public bool TerminateCommunication()
    {
      packetSender.StopTransmision(); 
      eventData ed;
      ed.eventType = CommunicationEvenType.TERMINATED;
      ed.param = null;
      ed.data = null;
      // Da bi se izazvao exit iz event thread-a
      eventCollection.Add(ed);
      return true;
    }

    void eventThreadService()
    {
      while (true)
      {
        eventData ed;
        try
        {
          // Cekanje do 50 ms-a
          if (!eventCollection.TryTake(out ed, 50))
          {
              // Provera da li je zatrazeno gasenje niti
              if (areCancelThread.WaitOne(0))
                  return;

              continue;
          }
        }
        catch (OperationCanceledException)
        {
          return;
        }

        // Odbijanje repli paketa
        if (currentDirection == Direction.IN && ed.eventType == CommunicationEvenType.ACK)
          continue;

        DataCollection dColRet = null;
        if(CommunicationEvent!=null)
          dColRet = CommunicationEvent(this, ed.eventType, ed.data, ed.param);
        
        // Obavesti sender
        if (ed.eventType == CommunicationEvenType.ACK)
        {
          // Ako je vracena package identification 
          if (dColRet != null)
          {
            // Response identification packet, dodaj paket i salji ga
            if (!packetSender.AddAndCreateOutputPacket(dColRet.DataCollectionName, dColRet))
            {
              eventData ed1;
              ed1.eventType = CommunicationEvenType.INTERNAL_ERROR;
              ed1.param = "Packet " + dColRet.DataCollectionName + " parse ERROR: " + packetSender.LastPacketParserError;
              ed1.data = null;
              // Da bi se izazvao exit iz event thread-a
              eventCollection.Add(ed1);
            }
          }
          else
          {
            // No response, signal that the transfer is over
            packetSender.SetDataCollectionComplete();
          }
        }
      }
    }

    public void Dispose()
    {      
      // Probudi event nit ukoliko nije
      // bio probuden do sada da bi se odmah "ubio"
      areCancelThread.Set();
      eventThread.Join(5000);
    }

    ~PacketServiceEvent()
    {
      // The finalizer calls Dispose too, so Dispose can run twice; a second Set and Join does no
      // harm.
      Dispose();
    }

  }
}
