// A plain stand-in for the program's updater (update.exe in the user's application-data folder),
// not the updater, written from its callers: update.installUpdateRestart starts it as
//     update.exe "processToEnd" "postProcess" updated
// with the name of a process to end and the installer it has just downloaded. It ends every
// process of that name and waits for each to end, then starts postProcess. The third argument
// (the mode) is taken and not used.
using System;
using System.Diagnostics;

namespace Updater
{
    public static class UpdaterStandIn
    {
        public static void Main(string[] args)
        {
            foreach (Process process in Process.GetProcessesByName(args[0]))
            {
                using (process)
                {
                    Console.WriteLine("Ending " + args[0] + " (" + process.Id + ")");
                    try
                    {
                        process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // it has ended already
                    }
                    process.WaitForExit();
                }
            }
            Console.WriteLine("Starting " + args[1]);
            Process.Start(args[1]);
        }
    }
}
