using System;

namespace ServiceApp
{
  // Polje koje se koristi u ispisu u log
  class LogField
  {
    private string log;
    private CommunicationConsole.LogType type;

    // KOnstruktor
    public LogField(string log, CommunicationConsole.LogType type)
    {
      this.log = log;
      this.type = type;
    }
    // Paket koji je prosao
    public string Log
    {
      get { return log; }
      set { log = value; }
    }
    // Tip paketa (Correct / Error / Warning)
    public CommunicationConsole.LogType Type
    {
      get { return type; }
      set { type = value; }
    }
    // Tekst reda u logu
    public override string ToString()
    {
      // Correct ------------> message
      string toret = "";
      // A type other than OK, WARNING or ERROR gets no prefix, leaving just the message. ERROR
      // takes two tabs so its text lines up with the longer labels.
      if (Type == CommunicationConsole.LogType.OK) toret += "CORRECT\t";
      else if (Type == CommunicationConsole.LogType.WARNING) toret += "WARNING\t";
      else if (Type == CommunicationConsole.LogType.ERROR) toret += "ERROR\t\t";

      toret += log;

      return toret;
    }

  }
}
