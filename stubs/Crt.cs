// Stand-in for the C runtime: its heap, string, time and stdio calls. The module keeps pointers in
// 32-bit ints, so every block comes from one region mapped below 2 GB, and a FILE* is a handle.
global using static DocTransportNET.Crt;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DocTransportNET
{
    internal static unsafe class Crt
    {
        const ulong Size = 1UL << 28;
        static byte* top = Map(), end = top + Size;
        static readonly Dictionary<ulong, Stack<IntPtr>> freed = new Dictionary<ulong, Stack<IntPtr>>();

        [DllImport("libc")] static extern byte* mmap(void* addr, nuint length, int prot, int flags, int fd, nint offset);
        [DllImport("libc")] internal static extern void* memset(void* dest, int c, nuint count);
        [DllImport("libc")] internal static extern int strncmp(sbyte* s1, sbyte* s2, nuint n);
        [DllImport("libc", EntryPoint = "strncasecmp")] internal static extern int _strnicmp(sbyte* s1, sbyte* s2, nuint n);
        [DllImport("libc", EntryPoint = "fopen", SetLastError = true)] static extern nint c_fopen(sbyte* name, sbyte* mode);
        [DllImport("libc", EntryPoint = "fread")] static extern nuint c_fread(void* buffer, nuint size, nuint count, nint stream);
        [DllImport("libc", EntryPoint = "fwrite")] static extern nuint c_fwrite(void* buffer, nuint size, nuint count, nint stream);
        [DllImport("libc", EntryPoint = "fclose")] static extern int c_fclose(nint stream);

        static byte* Map()
        {
            // Read and write, private and anonymous, no swap reserved; the address is a hint, so it is checked.
            byte* p = mmap((void*)0x10000000, (nuint)Size, 3, 0x4022, -1, 0);
            if ((ulong)p + Size > 0x80000000UL)
                throw new OutOfMemoryException("no heap below 2 GB");
            return p;
        }

        internal static void* calloc(uint count, uint size)
        {
            ulong n = ((ulong)count * size + 15) & ~15UL;
            lock (freed)
            {
                byte* p;
                if (freed.TryGetValue(n, out Stack<IntPtr> s) && s.Count > 0)
                    p = (byte*)s.Pop();
                else if (n + 16 <= (ulong)(end - top))
                {
                    // Each block is 16-byte aligned, with its size in the 16 bytes before it.
                    *(ulong*)top = n;
                    p = top + 16;
                    top = p + n;
                }
                else
                    return null;
                new Span<byte>(p, (int)n).Clear();
                return p;
            }
        }

        /// <summary>
        /// The C runtime's free returns the block to the heap; this stub only stacks it by rounded
        /// size, so just a later calloc of that same size reuses it and the mapped region never
        /// shrinks.
        /// </summary>
        internal static void free(void* p)
        {
            if (p == null)
                return;
            lock (freed)
            {
                ulong n = *(ulong*)((byte*)p - 16);
                if (!freed.TryGetValue(n, out Stack<IntPtr> s))
                    freed[n] = s = new Stack<IntPtr>();
                s.Push((IntPtr)p);
            }
        }

        internal static uint strlen(sbyte* s)
        {
            return (uint)MemoryMarshal.CreateReadOnlySpanFromNullTerminated((byte*)s).Length;
        }

        // With a count of uint.MaxValue (_TRUNCATE) a source too long is cut to fit, and 80 (STRUNCATE) returned.
        internal static int strncpy_s(sbyte* dst, uint size, sbyte* src, uint count)
        {
            uint n = 0;
            for (; n < count && src[n] != 0; n++)
            {
                // Where count is not _TRUNCATE, the C runtime's strncpy_s fails with ERANGE and
                // empties dst when the source does not fit; this stub cuts it and returns 80 all
                // the same.
                if (n == size - 1)
                {
                    dst[n] = 0;
                    return 80;
                }
                dst[n] = src[n];
            }
            dst[n] = 0;
            return 0;
        }

        internal static int _time32(int* t)
        {
            int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (t != null)
                *t = now;
            return now;
        }

        internal static _iobuf* fopen(sbyte* name, sbyte* mode)
        {
            nint f = c_fopen(name, mode);
            if (f == 0)
            {
                Kernel32.lastError = (uint)Marshal.GetLastPInvokeError();
                return null;
            }
            return (_iobuf*)Handles.Add(f);
        }

        internal static uint fread(void* buffer, uint size, uint count, _iobuf* stream)
        {
            return (uint)c_fread(buffer, size, count, (nint)Handles.Get((int)stream));
        }

        internal static uint fwrite(void* buffer, uint size, uint count, _iobuf* stream)
        {
            return (uint)c_fwrite(buffer, size, count, (nint)Handles.Get((int)stream));
        }

        internal static int fclose(_iobuf* stream)
        {
            return c_fclose((nint)Handles.Remove((int)stream));
        }
    }
}
