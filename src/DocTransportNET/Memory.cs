using System;

namespace DocTransportNET
{
    internal partial class Module1
    {
        // String settings: the block a buffer grows by (+12) and the bytes a character takes (+16).
        internal static int StringBlockSize = 32;
        internal static int StringCharSize = 1;
        internal static int WideStringBlockSize = 32;
        internal static int WideStringCharSize = 2;

        internal static unsafe void* @new(uint size)
        {
            return calloc(1U, size);
        }

        internal static unsafe void delete(void* memory)
        {
            free(memory);
        }

        internal static void ThrowOutOfMemory()
        {
            throw new OutOfMemoryException();
        }

        internal static unsafe void FreeString(AnsiString* c)
        {
            free((void*)*(int*)c);
            *(int*)c = 0;
            *(int*)((int)c + 4) = 0;
            *(int*)((int)c + 8) = 0;
        }

        internal static unsafe void FreeWideString(WideString* c)
        {
            FreeString((AnsiString*)c);
        }

        internal static unsafe AnsiString* AssignString(AnsiString* c, sbyte* psz)
        {
            return AssignString(c, psz, lstrlenA(psz));
        }

        // The buffer is reused while it holds L characters and a terminator; p may point into it.
        internal static unsafe AnsiString* AssignString(AnsiString* c, sbyte* p, int L)
        {
            int block = *(int*)((int)c + 12);
            int size = ((L + 1) * *(int*)((int)c + 16) + block - 1) / block * block;
            sbyte* old = (sbyte*)*(int*)c;
            sbyte* buf = old;
            if (size > *(int*)((int)c + 8))
            {
                buf = (sbyte*)@new((uint)size);
                if (buf == null)
                    ThrowOutOfMemory();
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
        internal static unsafe std.TreeNode* CreateTreeHead(std.TreeBase* c, int _Larg, int _Rarg)
        {
            std.TreeNode* p = AllocateTreeNodes(1U, null);
            *(int*)p = (int)p;
            *(int*)((int)p + 4) = (int)p;
            *(int*)((int)p + 8) = (int)p;
            *(sbyte*)((int)p + 12) = 1;
            *(sbyte*)((int)p + 13) = 1;
            return p;
        }

        internal static unsafe std.ListNode* CreateListHead(std.ListBase* c)
        {
            std.ListNode* p = AllocateListNodes((std.ListNodeAllocator*)c, 1U);
            *(int*)p = (int)p;
            *(int*)((int)p + 4) = (int)p;
            return p;
        }

        internal static unsafe std.MapNode* CreateMapHead(std.MapBase* c)
        {
            std.MapNode* p = AllocateMapNodes(1U, null);
            *(int*)p = (int)p;
            *(int*)((int)p + 4) = (int)p;
            *(int*)((int)p + 8) = (int)p;
            *(sbyte*)((int)p + 12) = 1;
            *(sbyte*)((int)p + 13) = 1;
            return p;
        }

        // The container's proxy (+0) holds its first iterator at +4; each iterator, its proxy at +0 and the next at +4.
        internal static unsafe void OrphanContainerIterators(std._Container_base12* c)
        {
            if (*(int*)c == 0)
                return;
            for (int* p = (int*)(*(int*)c + 4); *p != 0; *p = *(int*)(*p + 4))
                *(int*)*p = 0;
        }

        // A table holds its current row on the heap at +0.
        internal static unsafe void DestroyTableInfo(CRFTableInfo* c)
        {
            free((void*)*(int*)c);
            *(int*)c = 0;
        }

        // A database object holds its connection string at +0.
        internal static unsafe void DestroyDatabase(CRFDatabase* c)
        {
            FreeString((AnsiString*)c);
        }
    }
}
