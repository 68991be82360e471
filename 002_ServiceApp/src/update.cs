using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace ServiceApp
{
    public delegate void BytesDownloadedEventHandler(ByteArgs e);

    /// <summary>
    /// Program update: the update info file holds one record per line, fields separated by ';':
    /// program, version, release date, address and file name of the installer.
    /// </summary>
    static class update
    {
        /// <summary>
        /// Downloads url + file into downloadFolder and returns the fields of record n (1 is the
        /// first line): [1] version, [2] release date, [3] and [4] the installer's address and file.
        /// </summary>
        public static List<string> getUpdateInfo(string url, string file, string downloadFolder, int n)
        {
            webdata.downloadFromWeb(url, file, downloadFolder);
            string[] records = File.ReadAllLines(downloadFolder + file);
            return new List<string>(records[n - 1].Split(';'));
        }

        /// <summary>
        /// Downloads the installer url + file into downloadFolder and starts the updater, which ends
        /// processToEnd, runs postProcess (the downloaded installer) and restarts the program.
        /// </summary>
        public static void installUpdateRestart(string url, string file, string downloadFolder, string processToEnd, string postProcess, string mode, string updater)
        {
            webdata.downloadFromWeb(url, file, downloadFolder);
            Process.Start(updater, "\"" + processToEnd + "\" \"" + postProcess + "\" " + mode);
        }

        /// <summary>
        /// Compares two versions part by part as numbers, so "1.3.0" is newer than "1.2.10". A
        /// missing part counts as 0. Returns more than 0 when a is newer than b.
        /// </summary>
        public static int CompareVersionStrings(string a, string b, CultureInfo cult)
        {
            string[] pa = a.Split('.');
            string[] pb = b.Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                decimal x = i < pa.Length ? Decimal.Parse(pa[i], cult) : 0;
                decimal y = i < pb.Length ? Decimal.Parse(pb[i], cult) : 0;
                if (x != y)
                    return x.CompareTo(y);
            }
            return 0;
        }
    }
}
