/*
 * Searches one serial port for a responding device on a background thread that the constructor
 * starts. FindPort tries a fixed list of baud rates. For each rate, Check reopens the port, sends
 * a one-byte probe and waits for the reply through a polling ReadByte. The first rate that answers
 * goes to the find callback. The finish callback runs when the search ends, unless a stop is seen
 * between speeds or the thread is aborted. Stop sets a flag that the loops poll, and Wait joins
 * the thread.
 */
using System;
using System.IO.Ports;
using System.Threading;
using TypesLib;

namespace ServiceApp
{
    public class PortScaner
    {
        string m_PortName = "";
        Thread m_Thread = null;
        FindDeviceDelegate m_OnFind = null;
        FinishSearchingDelegate m_OnFinish = null;
        SerialPort m_Port = null;
        /// <summary>
        /// These are ASCII control codes: the ENQ (5) probe expects ACK (6), and the SYN (22) probe
        /// expects SYN back.
        /// </summary>
        byte[] ENQ = new byte[] { 5 };
        byte[] SYN = new byte[] { 22 };
        byte[] data = new byte[1];
        byte ACK = 6;
        byte SYN_REQ = 22;

        bool m_Break = false;
        
        public PortScaner(string portName, FindDeviceDelegate onFind, FinishSearchingDelegate onFinish)
        {
            m_PortName = portName;
            m_OnFind = onFind;
            m_OnFinish = onFinish;
            m_Thread = new Thread(FindPort);
            m_Thread.IsBackground = true;
            m_Thread.Start();
        }

        public void Stop()
        {
            m_Break = true;
        }

        public void Wait()
        {
            if (m_Thread != null)
                m_Thread.Join();
        }

        private byte ReadByte()
        {
            // Polls every 20 ms instead of blocking, so Stop is noticed within one sleep; with
            // ReadTimeout 500 that is about 25 checks before TimeoutException. A stop returns 0,
            // which matches neither reply byte, so Check returns false.
            long timer = Environment.TickCount + m_Port.ReadTimeout;
            while (Environment.TickCount < timer)
            {
                if (m_Port.BytesToRead > 0)
                    return (byte)m_Port.ReadByte();

                if (m_Break)
                    return 0;

                Thread.Sleep(20);
            }
            throw new TimeoutException();
        }

        private bool Check(int speed)
        {
            m_Port.Close();
            m_Port.BaudRate = speed;
            m_Port.Open();
            m_Port.WriteTimeout = 100;

            // For this selected device, SYN is the probe, and a SYN reply stores the port name in
            // GlobalSettings; TXE_PROTOCOL is also set to true when a different byte, or a stop's
            // 0, comes back.
            if (GlobalSettings.selectedDeviceName.Equals("TXe / Interfejs Taxi"))
            {
                m_Port.Write(SYN, 0, 1);
                try
                {
                    if (ReadByte() == SYN_REQ)
                    {
                        GlobalSettings.TXE_PROTOCOL = true;
                        GlobalSettings.TXE_PORT = this.m_Port.PortName;
                        return true;
                    }
                    GlobalSettings.TXE_PROTOCOL = true;
                }
                catch (TimeoutException)
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    m_Port.Write(ENQ, 0, 1);

                    try
                    {
                        if (ReadByte() == ACK)
                        {
                            return true;
                        }
                    }
                    catch (TimeoutException)
                    {
                        return false;
                    }
                    return false;
                }
                finally
                {
                    // Only the ENQ branch closes the port here; in the SYN branch it stays open
                    // until the next Check or until the using block disposes it.
                    m_Port.Close();
                }
            }
            return false;
        }

        private void FindPort()
        {
            m_Break = false;
            try
            {
                // 9600 is tried first; if every speed times out, one port takes about 8 × 500 ms.
                int[] speeds = new int[]{ 9600, 115200, 19200, 57600, 1200, 2400, 4800, 38400 };
                using (m_Port = new SerialPort())
                {
                    m_Port.PortName = m_PortName;
                    m_Port.ReadTimeout = 500;
                    foreach (int speed in speeds)
                    {
                        if (m_Break)
                            return;

                        if (Check(speed))
                        {
                            if (m_OnFind != null)
                                m_OnFind(m_PortName, speed);
                            break;
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // ignore
                return;
            }
            catch
            {
            }
            // Reached after a find, after all speeds fail, or after any non-abort exception, such
            // as a port that cannot be opened, which the empty catch swallows.
            if (m_OnFinish != null)
                m_OnFinish();
        }
    }
}
