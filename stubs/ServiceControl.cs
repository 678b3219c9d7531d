// Stand-in for the service control manager: it takes the status that the service reports and prints it.
global using static DocTransportNET.ServiceControl;
using System;

namespace DocTransportNET
{
    internal static unsafe class ServiceControl
    {
        static readonly string[] States = { "STOPPED", "START_PENDING", "STOP_PENDING", "RUNNING", "CONTINUE_PENDING", "PAUSE_PENDING", "PAUSED" };

        // A SERVICE_STATUS: the state at +4, the exit code at +12, the checkpoint at +20 and the wait hint at +24.
        internal static int SetServiceStatus(void* hStatus, uint* status)
        {
            Console.WriteLine("SERVICE_{0} (exit code {1}, checkpoint {2}, wait hint {3} ms)", States[status[1] - 1], status[3], status[5], status[6]);
            return 1;
        }
    }
}
