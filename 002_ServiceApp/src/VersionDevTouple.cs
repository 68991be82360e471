/*
 * Read-only pairing of a communication medium with a device version string, both fixed at
 * construction.
 */
using System;

namespace ServiceApp
{
    public class VersionDevTouple
    {
        private String deviceVersion;
        private ICommunicationMedium commMedium;

        public VersionDevTouple(ICommunicationMedium medium, string deviceVersion)
        {
            commMedium = medium;
            this.deviceVersion = deviceVersion;
        }

        public String DeviceVersion
        {
            get { return deviceVersion; }
        }


        public ICommunicationMedium CommMedium
        {
            get { return commMedium; }
        }
    }
}
