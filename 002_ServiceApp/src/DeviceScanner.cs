/*
 * Probes every serial port name the system reports, in parallel, with one PortScaner thread per
 * port. Each find is passed to OnDeviceFind, and OnFinish fires once every scanner has reported
 * finishing. Start stops and clears any earlier scan first. Stop joins the scanner threads, so it
 * cannot be called from one of them.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace ServiceApp
{
    public class DeviceScanner
    {
        public FindDeviceDelegate OnDeviceFind = null;
        public FinishSearchingDelegate OnFinish = null;
        public int count = 0;
        public int done = 0;
        List<PortScaner> m_Scanners = new List<PortScaner>();
        int m_FinishCount = 0;

        public void Start()
        {
            Stop();

            // Scanner threads start inside this lock, so OnScanerClose waits until all scanners
            // are added and compares against the full list; with no ports, no scanner exists and
            // OnFinish never fires.
            lock (this)
            {
                foreach (string portName in SerialPort.GetPortNames())
                {
                    m_Scanners.Add(new PortScaner(portName, new FindDeviceDelegate(OnFound), new FinishSearchingDelegate(OnScanerClose)));
                    count++;
                }
            }
        }

        void OnScanerClose()
        {
            lock (this)
            {
                Interlocked.Increment(ref m_FinishCount);
                if (m_FinishCount == m_Scanners.Count)
                {
                    if (OnFinish != null)
                        OnFinish();
                }
            }
        }

        void OnFound(string portName, int speed)
        {
            if (OnDeviceFind != null)
                OnDeviceFind(portName, speed);
            done++;
        }

        public void Stop()
        {
            // stop - call only those method in following loop.. do not lock and wait 
            foreach (PortScaner scanner in m_Scanners)
            {
                scanner.Stop();
            }

            // All scanners are signalled before any is joined, so their read timeouts overlap;
            // joining under the lock would deadlock, because finishing scanners take this lock in
            // OnScanerClose.
            foreach (PortScaner scanner in m_Scanners)
            {
                scanner.Wait();
            }

            lock (this)
            {
                m_Scanners.Clear();
                m_FinishCount = 0;
                count = 0;
                done = 0;
            }
        }
    }
}
