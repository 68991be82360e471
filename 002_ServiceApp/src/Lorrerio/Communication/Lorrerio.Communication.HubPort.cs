/*
 * Adapts a NetClient hub connection to the CommunicationPort and ICommunicationMedium contracts
 * for receipt printers. OpenHubPort configures and activates the client, ClosePort deactivates it,
 * and m_IsOpen mirrors the client's Active flag after each. Incoming bytes are staged in
 * m_ReadStream. InBufferCount and InternalRead both ask the client for up to 256 bytes and append
 * them to the stage. InternalRead hands back everything staged and empties it, so data fetched
 * while WaitForData polls is still returned by the next read.
 */
using System.IO;
using System.Threading;
using ServiceApp;
using Lorrerio.OICCommHub;
using System;

namespace Lorrerio.Communication
{
	/// <summary>
	/// Port for Lorrerio Comm Hub to use in receipt printers.
	/// </summary>
	public class HubPort : CommunicationPort, ICommunicationMedium
	{
		#region static members

		/// <summary>
		/// Static, so one path is shared by every HubPort; SetConfigurationFile must run before
		/// HubConfigurationExists to check a different file.
		/// </summary>
		private static string m_ConfigurationFileName = @"\Storage Card\TalriRio\VSHostIP.txt";

		public static void SetConfigurationFile(string fileName)
		{
			m_ConfigurationFileName = fileName;
		}

		public static bool HubConfigurationExists()
		{
			return File.Exists(m_ConfigurationFileName);
		}
		
		#endregion

		private NetClient m_HubClient;
		private MemoryStream m_ReadStream;

		public AutoResetEvent InputEvent
		{
			get { return null; }
		}

		public HubPort()
		{
			m_HubClient = new NetClient();
			m_ReadStream = new MemoryStream();
		}

		#region ICommunicationMeduim Members

		/// <summary>
		/// All four settings are assigned before Active is set true, so the client is configured
		/// when it is activated.
		/// </summary>
		public override void OpenHubPort(int LinkID, bool MasterMode, string ChannelName, string UserName)
		{
			m_HubClient.LinkID = LinkID;
			m_HubClient.Master = MasterMode;
			m_HubClient.LinkName = ChannelName;
			m_HubClient.ApplicationName = UserName;
			m_HubClient.Active = true;
			m_IsOpen = m_HubClient.Active;
		}

		~HubPort()
		{
			ClosePort();
			m_HubClient = null;
			m_ReadStream = null;
		}

		public override void ClosePort()
		{
			m_HubClient.Active = false;
			m_IsOpen = m_HubClient.Active;
		}

		protected override byte[] InternalRead()
		{
			byte[] data;

			// The client is read only when nothing is staged, so bytes already buffered by
			// InBufferCount are returned first, before any new read.
			if (m_ReadStream.Length <= 0)
			{
				data = m_HubClient.Read(256);
				if (data != null)
					m_ReadStream.Write(data, 0, data.Length);
			}

			if (m_ReadStream.Length > 0)
			{
				data = new byte[m_ReadStream.Length];

				m_ReadStream.Position = 0;
				m_ReadStream.Read(data, 0, data.Length);

				// Truncating to zero empties the stage, so the next call reads from the client
				// again.
				m_ReadStream.SetLength(0);

				return data;
			}
            else
                return null;
		}

		protected override void InternalWrite(byte[] data)
		{
			// A write reactivates the client if it is not active, for example after ClosePort.
			if (!m_HubClient.Active)			
				m_HubClient.Active = true;

			try
			{
				m_HubClient.Write(data);
			}
			catch
			{
				throw;
			}
		}

		public override int InBufferCount
		{
			get
			{                
				// Each query pulls more data into the stage, so the count can grow between calls;
				// any exception reports 0.
				try
				{
					byte[] data = m_HubClient.Read(256);
					if (data != null) m_ReadStream.Write(data, 0, data.Length);

					return (int)m_ReadStream.Length;
				}
				catch
				{
					return 0;
				}
			}
		}

		public override void WaitForData()
		{
			while (InBufferCount == 0)
			{
				Thread.Sleep(5);
			}
		}
		public override void WaitForData(long timeout)
		{
			while (InBufferCount == 0)
			{
				Thread.Sleep(5);

				if (timeout < 0) return;

				// Each pass subtracts 50 and returns once timeout is negative, so a timeout of 100
				// returns on the fourth empty check, after going 100, 50, 0, -50.
				timeout -= 50;
			}
		}

		#endregion
		#region ICommunicationMedium Members

		public int ReadByte()
		{
			return 0;
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			InternalWrite(buffer, offset, count);
		}

		public int BytesToRead
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public bool IsOpen
		{
			get { return m_IsOpen; }
		}

		public bool isEthernet
		{
			get { return false; }
		}

		public void Open()
		{
		}

		public void Close()
		{
			ClosePort();
		}

		#endregion
	}
}
