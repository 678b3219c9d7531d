using System;

namespace DocTransportNET
{
    internal partial class Module1
    {
        // String settings: the block a buffer grows by (+12) and the bytes a character takes (+16).
        internal static int vi = 32;
        internal static int vj = 1;
        internal static int vk = 32;
        internal static int vl = 2;

        internal static unsafe void* @new(uint size)
        {
            return calloc(1U, size);
        }

        internal static unsafe void delete(void* memory)
        {
            free(memory);
        }

        internal static void cer()
        {
            throw new OutOfMemoryException();
        }

        internal static unsafe void bjk(cf* c)
        {
            free((void*)*(int*)c);
            *(int*)c = 0;
            *(int*)((int)c + 4) = 0;
            *(int*)((int)c + 8) = 0;
        }

        internal static unsafe void bjo(ch* c)
        {
            bjk((cf*)c);
        }

        internal static unsafe cf* bji(cf* c, sbyte* psz)
        {
            return bjj(c, psz, lstrlenA(psz));
        }

        // The buffer is reused while it holds L characters and a terminator; p may point into it.
        internal static unsafe cf* bjj(cf* c, sbyte* p, int L)
        {
            int block = *(int*)((int)c + 12);
            int size = ((L + 1) * *(int*)((int)c + 16) + block - 1) / block * block;
            sbyte* old = (sbyte*)*(int*)c;
            sbyte* buf = old;
            if (size > *(int*)((int)c + 8))
            {
                buf = (sbyte*)@new((uint)size);
                if (buf == null)
                    cer();
                *(int*)((int)c + 8) = size;
            }
            Buffer.MemoryCopy(p, buf, size, L);
            *(sbyte*)((int)buf + L) = 0;
            if (buf != old)
                free(old);
            *(int*)c = (int)buf;
            *(int*)((int)c + 4) = L;
            return c;
        }

        // The head node of a tree: its left, parent and right links point at itself, and it is nil.
        internal static unsafe std.dd* blg(std.dz* c, int _Larg, int _Rarg)
        {
            std.dd* p = AllocateTreeNodes(1U, null);
            *(int*)p = (int)p;
            *(int*)((int)p + 4) = (int)p;
            *(int*)((int)p + 8) = (int)p;
            *(sbyte*)((int)p + 12) = 1;
            *(sbyte*)((int)p + 13) = 1;
            return p;
        }

        internal static unsafe std.dc* boe(std.dv* c)
        {
            std.dc* p = AllocateListNodes((std.ea*)c, 1U);
            *(int*)p = (int)p;
            *(int*)((int)p + 4) = (int)p;
            return p;
        }

        internal static unsafe std.dh* bof(std.ei* c)
        {
            std.dh* p = AllocateMapNodes(1U, null);
            *(int*)p = (int)p;
            *(int*)((int)p + 4) = (int)p;
            *(int*)((int)p + 8) = (int)p;
            *(sbyte*)((int)p + 12) = 1;
            *(sbyte*)((int)p + 13) = 1;
            return p;
        }

        // The container's proxy (+0) holds its first iterator at +4; each iterator, its proxy at +0 and the next at +4.
        internal static unsafe void cet(std._Container_base12* c)
        {
            if (*(int*)c == 0)
                return;
            for (int* p = (int*)(*(int*)c + 4); *p != 0; *p = *(int*)(*p + 4))
                *(int*)*p = 0;
        }

        // A table holds its current row on the heap at +0.
        internal static unsafe void ceg(CRFTableInfo* c)
        {
            free((void*)*(int*)c);
            *(int*)c = 0;
        }

        // A database object holds its connection string at +0.
        internal static unsafe void cdz(CRFDatabase* c)
        {
            bjk((cf*)c);
        }
    }
}
