// Stand-in for the Windows registry, in memory. A key handle is a number from the handle table
// that stands for the key's path; a predefined root (HKEY_LOCAL_MACHINE) stands for itself.
global using static DocTransportNET.Advapi32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DocTransportNET
{
    internal static unsafe class Advapi32
    {
        internal static readonly HKEY__* HKEY_LOCAL_MACHINE = (HKEY__*)0x80000002U;
        static readonly Dictionary<string, (uint Type, byte[] Data)> values = new Dictionary<string, (uint, byte[])>(StringComparer.OrdinalIgnoreCase);

        static string KeyPath(HKEY__* hKey)
        {
            return Handles.Get((int)hKey) as string ?? ((uint)hKey).ToString("X");
        }

        internal static void SetValue(string key, string name, uint type, byte[] data)
        {
            lock (values)
                values[key + "\\" + name] = (type, data);
        }

        internal static int RegOpenKeyExA(HKEY__* hKey, sbyte* subKey, uint options, uint sam, HKEY__** result)
        {
            *result = (HKEY__*)Handles.Add(KeyPath(hKey) + "\\" + new string(subKey));
            return 0;
        }

        // ERROR_FILE_NOT_FOUND for a value that is not there, ERROR_MORE_DATA for a buffer too small.
        internal static int RegQueryValueExA(HKEY__* hKey, sbyte* name, uint* reserved, uint* type, byte* data, uint* cbData)
        {
            (uint Type, byte[] Data) v;
            lock (values)
                if (!values.TryGetValue(KeyPath(hKey) + "\\" + new string(name), out v))
                    return 2;
            if (type != null)
                *type = v.Type;
            uint n = *cbData;
            *cbData = (uint)v.Data.Length;
            if (data == null)
                return 0;
            if (n < v.Data.Length)
                return 234;
            Marshal.Copy(v.Data, 0, (IntPtr)data, v.Data.Length);
            return 0;
        }

        internal static int RegSetValueExA(HKEY__* hKey, sbyte* name, uint reserved, uint type, byte* data, uint cbData)
        {
            SetValue(KeyPath(hKey), new string(name), type, new ReadOnlySpan<byte>(data, (int)cbData).ToArray());
            return 0;
        }

        internal static int RegCloseKey(HKEY__* hKey)
        {
            Handles.Remove((int)hKey);
            return 0;
        }
    }
}
