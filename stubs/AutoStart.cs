// Stand-in for the auto-start library: constructing it records this program under the registry's Run key.
using System;
using System.Text;

namespace DocTransportNET
{
    internal class AutoExecOnStartup
    {
        internal AutoExecOnStartup()
        {
            Advapi32.SetValue("80000002\\Software\\Microsoft\\Windows\\CurrentVersion\\Run", "DocTransportNET", 1U, Encoding.Default.GetBytes(Environment.ProcessPath + "\0"));
        }
    }
}
