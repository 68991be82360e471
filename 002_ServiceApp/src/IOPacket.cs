/*
 * Holds a packet as a named DataCollection of fields plus a raw byte list, in a base class shared
 * by input and output packets. Every field edit through AddField, RemoweField, UpdateField or
 * ClearFields clears packetReady, so readiness has to be set again after any change. The public
 * flags and packetStatusChanged let other threads follow a packet's progress. The subclasses only
 * fix the direction at construction and add a description or a send state.
 */
using System;
using System.Collections.Generic;
using TypesLib;
using System.Threading;

namespace ServiceApp
{
  public abstract class IOPacket
  {
    protected String packetID;
    protected string _packetType;

    protected String packetDescription;

    protected DataCollection fieldData;
    /// <summary>
    /// Set only by the constructors; RemoweField checks it, so only OUTPUT packets allow field
    /// removal.
    /// </summary>
    protected IOPactetType packetType;//input or output or no defined;

    protected List<byte> rawData;    //sve informacije o poljima se nalaze u ovoj var

    public String PacketID
    {
      // Setting the ID also renames the field collection and overwrites the shared
      // GlobalSettings.packetId, so the packet whose ID was set last is the one held globally.
      set {packetID = value; fieldData.DataCollectionName = packetID; GlobalSettings.packetId = packetID; }
      get { return packetID; }
    }
    //izlazni ili ulazni

    public String PacketType
    {
      // Returns the separate string _packetType, not the packetType enum; neither constructor sets
      // it, so it stays null until assigned.
      get { return _packetType; }
      set { _packetType = value; }
    }

    public List<byte> RawData
    {
      get { return rawData;  }
      set { rawData = value; }
    }

    /// <summary>
    /// This class only ever clears it: every AddField overload, RemoweField on output packets,
    /// UpdateField and ClearFields set it to false.
    /// </summary>
    public bool packetReady = false;
    

    public bool packetBreak = false;

    /// <summary>
    /// Reset only by ClearFields; adding or updating fields leaves it unchanged.
    /// </summary>
    public bool packetParsed = false;

    // Used to alert the output Process that the packet is ready
    public AutoResetEvent packetStatusChanged = new AutoResetEvent(false);

    public enum IOPactetType { NOT_DEFINED, INPUT, OUTPUT }

    public IOPacket()
    {
      fieldData = new DataCollection();
      packetID = "";
      packetType = IOPactetType.NOT_DEFINED;
      rawData = new List<byte>();
    }
    public IOPacket(IOPactetType _packetType, String _packetID)
    {
      fieldData = new DataCollection();
      packetID = _packetID;
      packetType = _packetType;
      rawData = new List<byte>();
    }
    
    public object GetField(string name)
    {
      DataCollection.DataField field = fieldData.Get(name);

      // A field whose type is DataFieldNull is reported as null instead of returning its Value.
      if (field.Type != DataCollection.DataFieldType.DataFieldNull)
        return field.Value;
      else
        return null;      
    }

    public string GetFieldName(int index)
    {
      DataCollection.DataField field = fieldData.Get(index);

      if (field.Type != DataCollection.DataFieldType.DataFieldNull)
        return field.Name;
      else
        return null;      
    }

    public DataCollection GetFields()
    {
      return fieldData;
    }

    /// <summary>
    /// Each overload stores the value and clears packetReady; the return is always true, so it
    /// carries no failure information.
    /// </summary>
    public bool AddField(string name, object value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }
    public bool AddField(string name, decimal value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }
    public bool AddField(string name, TypesLib.tax value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }
    public bool AddField(string name, TypesLib.totaltax value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }
    public bool AddField(string name, TypesLib.amount value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }
    public bool AddField(string name, char value) 
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }

    public bool AddField(string name, String value)
    {
      //addovanje u kolekciju
      fieldData.Add(name, value);

      //paket nije spreman za slanje
      packetReady = false;

      return true;
    }
    public bool AddField(string name, int value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }
    public bool AddField(string name, long value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }
    public bool AddField(string name, uint value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }
    public bool AddField(string name, DateTime value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }
    public bool AddField(string name, byte value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }

    public bool AddField(string name, double value)
    {
      //addovanje u kolekciju
      fieldData.Add(name, value);

      //paket nije spreman za slanje
      packetReady = false;

      return true;
    }
    public bool AddField(string name, bool value)
    {
      fieldData.Add(name, value);
      packetReady = false;

      return true;
    }    
    public bool AddField(DataCollection fields)
    {
      // Adds all fields of another collection in one call, then clears packetReady like the
      // single-field overloads.
      fieldData.Add(fields, false);
      packetReady = false;
      return true;
    }  

    public bool MarkAsKey(string name)
    {    
      return fieldData.MarkAsKey(name);
    }
    public bool RemoweField(string name)
    {
      // Input and undefined packets refuse removal and keep packetReady as it was. For output
      // packets, readiness is cleared even if the name isn't found.
      if (packetType != IOPactetType.OUTPUT) return false;

      packetReady = false;
      return fieldData.Remove(name);
    }

    public void ClearFields()
    {
      fieldData.Clear();
      packetReady = false;
      // Unlike the other edits, clearing also resets packetParsed, since no fields remain.
      packetParsed = false;
    }

    public bool UpdateField(string name, object newValue)
    {
      // Resets packetReady, like AddField and RemoweField.
      packetReady = false;
      return fieldData.Update(name, newValue);
    }

    public int FieldCount
    {
      get { return fieldData.Count; }
    }

  }

  //ulazni paket
  public class IOPacketInput : IOPacket
  {
    public String PacketDescription
    {
        set { packetDescription = value; }
        get { return packetDescription; }
    }

    public IOPacketInput() : base(IOPactetType.INPUT, "") { }
    public IOPacketInput(String packetID) : base(IOPactetType.INPUT, packetID) { }

    public DataCollection FieldData
    {
        get { return fieldData; }
    }

    bool PacketComplete
    {
        get { return packetReady; }
    }
  }

  //izlazni paket
  public class IOPacketOutput : IOPacket
  {
    /// <summary>
    /// The values are powers of two, so states can be combined bitwise (for example Sent |
    /// Acknowledged = 3), though the enum carries no Flags attribute.
    /// </summary>
    public enum PacketStateEnum
    {
      NotSent = 0,
      Sent = 1,
      Acknowledged = 2,
      TimeOut = 4,
      Nak = 8,
      Rvi = 16,//response valid indicator
    };
    /// <summary>
    /// Public field behind the read-only PacketSentState property; both constructors start it at
    /// NotSent.
    /// </summary>
    public PacketStateEnum packetSentState;
    public IOPacketOutput()
      : base(IOPactetType.OUTPUT, "")
    {
      packetSentState = PacketStateEnum.NotSent;
    }
    public IOPacketOutput(String packetID)
      : base(IOPactetType.OUTPUT, packetID)
    {
      packetSentState = PacketStateEnum.NotSent;
    }

    bool RawDataComplete
    {
        get { return packetReady; }
    }

    public PacketStateEnum PacketSentState
    {
        get { return packetSentState; }
    }
  }
}
