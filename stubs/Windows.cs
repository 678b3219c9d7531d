// Stand-in for the Windows calls the module makes: handles, events, mutexes, critical sections,
// strings, files and the module's file name. A HANDLE is a small number from one table.
global using static DocTransportNET.Kernel32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace DocTransportNET
{
    internal static class Handles
    {
        static readonly Dictionary<int, object> table = new Dictionary<int, object>();
        static int last;

        internal static int Add(object o)
        {
            lock (table)
            {
                table[++last] = o;
                return last;
            }
        }

        internal static object Get(int h)
        {
            lock (table)
                return table.GetValueOrDefault(h);
        }

        internal static object Remove(int h)
        {
            lock (table)
            {
                table.Remove(h, out object o);
                return o;
            }
        }
    }

    internal static unsafe class Kernel32
    {
        [ThreadStatic] internal static uint lastError;

        internal static uint GetLastError()
        {
            return lastError;
        }

        internal static sbyte* lstrcpynA(sbyte* dst, sbyte* src, int n)
        {
            int i = 0;
            for (; i < n - 1 && src[i] != 0; i++)
                dst[i] = src[i];
            if (n > 0)
                dst[i] = 0;
            return dst;
        }

        internal static int lstrlenA(sbyte* s)
        {
            return s != null ? (int)strlen(s) : 0;
        }

        internal static int lstrlenW(char* s)
        {
            return s != null ? new string(s).Length : 0;
        }

        internal static sbyte* StrNCatA(sbyte* dst, sbyte* src, int n)
        {
            lstrcpynA(dst + lstrlenA(dst), src, n);
            return dst;
        }

        internal static int CopyFileA(sbyte* src, sbyte* dst, int bFailIfExists)
        {
            try
            {
                File.Copy(new string(src), new string(dst), bFailIfExists == 0);
                return 1;
            }
            catch (Exception e)
            {
                lastError = (uint)e.HResult & 0xFFFF;
                return 0;
            }
        }

        // Fills the attributes (+0) and the name (+44) of a WIN32_FIND_DATA; INVALID_HANDLE_VALUE when nothing matches.
        internal static void* FindFirstFileA(sbyte* pattern, byte* data)
        {
            string path = new string(pattern);
            string dir = Path.GetDirectoryName(path);
            string first;
            try
            {
                first = Directory.EnumerateFileSystemEntries(dir != "" ? dir : ".", Path.GetFileName(path)).FirstOrDefault();
            }
            catch (Exception e)
            {
                lastError = (uint)e.HResult & 0xFFFF;
                return (void*)-1;
            }
            if (first == null)
            {
                lastError = 2;
                return (void*)-1;
            }
            *(uint*)data = Directory.Exists(first) ? 16U : 128U;
            // The attributes written just above are only 16 (directory) or 128 (normal), where
            // Windows gives the entry's actual attributes, such as read-only or archive.
            byte[] name = Encoding.Default.GetBytes(Path.GetFileName(first));
            Marshal.Copy(name, 0, (IntPtr)(data + 44), Math.Min(name.Length, 259));
            data[44 + Math.Min(name.Length, 259)] = 0;
            return (void*)Handles.Add(path);
        }

        internal static int FindClose(void* h)
        {
            return Handles.Remove((int)h) != null ? 1 : 0;
        }

        // The module is this assembly, whatever process loaded it.
        internal static uint GetModuleFileNameA(HINSTANCE__* hModule, sbyte* buffer, uint size)
        {
            byte[] path = Encoding.Default.GetBytes(typeof(Kernel32).Assembly.Location);
            // On a path too long for the buffer this gives size - 1 and sets no error, where
            // Windows returns size and sets ERROR_INSUFFICIENT_BUFFER.
            int n = Math.Min(path.Length, (int)size - 1);
            Marshal.Copy(path, 0, (IntPtr)buffer, n);
            buffer[n] = 0;
            return (uint)n;
        }

        /// <summary>
        /// The security attributes and the name go unused, so every call makes a new unnamed mutex,
        /// where Windows would open the existing object when the name is taken.
        /// </summary>
        internal static void* CreateMutexA(_SECURITY_ATTRIBUTES* sa, int bInitialOwner, sbyte* name)
        {
            return (void*)Handles.Add(new Mutex(bInitialOwner != 0));
        }

        internal static void* CreateEventA(_SECURITY_ATTRIBUTES* sa, int bManualReset, int bInitialState, sbyte* name)
        {
            return (void*)Handles.Add(new EventWaitHandle(bInitialState != 0, bManualReset != 0 ? EventResetMode.ManualReset : EventResetMode.AutoReset));
        }

        // WAIT_OBJECT_0, WAIT_TIMEOUT, or WAIT_FAILED for a handle that is not there.
        internal static uint WaitForSingleObject(void* h, uint ms)
        {
            if (Handles.Get((int)h) is not WaitHandle w)
                return uint.MaxValue;
            return w.WaitOne(ms == uint.MaxValue ? -1 : (int)ms) ? 0U : 0x102U;
        }

        /// <summary>
        /// When the calling thread does not own the mutex, .NET throws here, where Windows returns
        /// zero and sets ERROR_NOT_OWNER.
        /// </summary>
        internal static int ReleaseMutex(void* h)
        {
            ((Mutex)Handles.Get((int)h)).ReleaseMutex();
            return 1;
        }

        internal static int SetEvent(void* h)
        {
            return ((EventWaitHandle)Handles.Get((int)h)).Set() ? 1 : 0;
        }

        internal static int ResetEvent(void* h)
        {
            return ((EventWaitHandle)Handles.Get((int)h)).Reset() ? 1 : 0;
        }

        internal static int CloseHandle(void* h)
        {
            object o = Handles.Remove((int)h);
            (o as IDisposable)?.Dispose();
            return o != null ? 1 : 0;
        }

        internal static void InitializeCriticalSection(_RTL_CRITICAL_SECTION* cs)
        {
            *(int*)cs = Handles.Add(new object());
        }

        internal static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* cs)
        {
            Handles.Remove(*(int*)cs);
        }
    }
}
