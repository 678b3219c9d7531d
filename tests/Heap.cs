/*
 * Lets the tests hand the module data as its callers do. Text becomes zero-terminated bytes in the
 * default encoding on the module's heap from Module1.@new. Console output is caught from an
 * action, and registry values go through the open, set and close calls. Tests run one at a time
 * because they share Console.Out, the stub tables and the module's static state.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DocTransportNET.Tests
{
    // Text and blocks on the module's own heap, as the module's callers hand them in.
    internal static unsafe class Heap
    {
        internal static sbyte* A(string s)
        {
            byte[] b = Encoding.Default.GetBytes(s + "\0");
            void* p = Module1.@new((uint)b.Length);
            Marshal.Copy(b, 0, (nint)p, b.Length);
            return (sbyte*)p;
        }

        internal static string S(void* p)
        {
            return new string((sbyte*)p);
        }

        // What the action prints.
        internal static string Output(Action action)
        {
            TextWriter before = Console.Out;
            StringWriter text = new StringWriter();
            Console.SetOut(text);
            action();
            Console.SetOut(before);
            return text.ToString();
        }

        internal static void SetValue(string key, string name, uint type, void* data, uint length)
        {
            HKEY__* hKey;
            Advapi32.RegOpenKeyExA(Advapi32.HKEY_LOCAL_MACHINE, A(key), 0U, 0x20006U, &hKey);
            Advapi32.RegSetValueExA(hKey, A(name), 0U, type, (byte*)data, length);
            Advapi32.RegCloseKey(hKey);
        }
    }
}
