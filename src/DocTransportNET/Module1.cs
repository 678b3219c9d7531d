/*
 * Serves remote procedure calls for a document transport service and supplies the low-level
 * helpers those calls and the rest of the service rely on, all working on raw native memory
 * through fixed byte offsets. Rule and downed-server enumerations share one pattern. A first call
 * allocates a context with MIDL_user_allocate and hands it back through a pointer-to-pointer.
 * Later calls advance an index stored in the context, and a close call frees it with
 * MIDL_user_free and nulls the caller's pointer. Container helpers allocate node arrays with
 * overflow-checked counts and erase trees by walking one link iteratively and recursing on the
 * other. The calling-card table is shared through g_pszCallingCards and g_hCallingCardMutex, and
 * the service and console handlers signal hEventDone.
 */
using System;
using System.Runtime.InteropServices;

namespace DocTransportNET;

internal partial class Module1
{
  internal static unsafe void delete(void* memory, void* place)
  {
  }

  internal static unsafe void RegisterExitHandler()
  {
    // Hands ReportAndFreeAll to _atexit_m, so queued items are reported and then freed at
    // shutdown.
    Module1._atexit_m(&ReportAndFreeAll);
  }

  /// <summary>
  /// Bounded ANSI copy: lstrcpynA copies at most nMax - 1 characters, then the byte at index nMax -
  /// 1 is forced to zero so the result is terminated even when the source is longer; with nMax 8
  /// and a 20-character source, 7 characters and a terminator remain.
  /// </summary>
  internal static unsafe sbyte* RF_STRCPY(
    sbyte* pszDst,
    sbyte* pszSrc,
    int nMax)
  {
    lstrcpynA(pszDst, pszSrc, nMax);
    // Skipped for nMax of 0 or less, where index nMax - 1 would land before the buffer.
    if (nMax > 0)
      *(sbyte*) (nMax + (int) pszDst - 1) = 0;
    return pszDst;
  }

  internal static unsafe void DestroyIteratorBase(std._Iterator_base12* c)
  {
  }

  internal static unsafe void DestroyActivityState(
    CDTActivityState* c)
  {
    // The state is treated as a CRFTableInfo at offset 0, so the table-info teardown is all that
    // runs.
    Module1.DestroyTableInfo((CRFTableInfo*) c);
  }

  internal static unsafe void DestroyActivitiesInfo(
    CDTActivitiesInfoType* c)
  {
    // Only the string at byte offset 2170 is released here.
    Module1.FreeString((AnsiString*) ((int) c + 2170));
  }

  internal static unsafe void DestroyProfile(
    RFProfile* c)
  {
  }

  /// <summary>
  /// bFirst true means the default sizes are always applied, since a freshly constructed string has
  /// no size settings of its own yet.
  /// </summary>
  internal static unsafe AnsiString* ConstructString(AnsiString* c)
  {
    Module1.InitString(c, true);
    return c;
  }

  internal static unsafe AnsiString* ConstructString(
    AnsiString* c,
    string rhs)
  {
    Module1.InitString(c, true);
    // A null rhs goes through AssignString's null branch and leaves the string freed.
    Module1.AssignString(c, rhs);
    return c;
  }

  internal static unsafe void DestroyString(AnsiString* c)
  {
    Module1.FreeString(c);
  }

  internal static unsafe void DestroyWideString(WideString* c)
  {
    Module1.FreeWideString(c);
  }

  /// <summary>
  /// c points at a slot holding the string's address. The string's first field is its character
  /// pointer and offset 4 holds its cached length, which is recomputed here with lstrlenA and set
  /// to 0 when the pointer is null.
  /// </summary>
  internal static unsafe void UpdateStringLength(AnsiString.WriteTo* c)
  {
    int num;
    sbyte* psz = (sbyte*) *(int*) *(int*) c;
    if (psz != null)
      num = lstrlenA(psz);
    else
      num = 0;
    *(int*) ((int) *(int*) c + 4) = num;
  }

  internal static unsafe void DestroyStringNode(
    std.StringNode* c)
  {
    Module1.FreeString((AnsiString*) c);
  }

  /// <summary>
  /// Clears the buffer pointer, the length and the field at offset 8 without freeing anything, so
  /// it is meant for strings whose buffer is absent or already released.
  /// </summary>
  internal static unsafe void InitString(
    AnsiString* c,
    [MarshalAs(UnmanagedType.U1)] bool bFirst)
  {
    *(int*) c = 0;
    *(int*) ((int) c + 4) = 0;
    *(int*) ((int) c + 8) = 0;
    // On a re-initialisation (bFirst false) the size settings at offsets 16 and 12 are kept when
    // both are nonzero; if either is zero, or bFirst is true, the defaults are written.
    if (!bFirst && *(int*) ((int) c + 16) != 0 && *(int*) ((int) c + 12) != 0)
      return;
    Module1.SetStringDefaults(c);
  }

  /// <summary>
  /// The source length comes from lstrlenA on rhs's buffer, not from its stored length, and a null
  /// buffer becomes an assignment of zero characters.
  /// </summary>
  internal static unsafe AnsiString* CopyString(
    AnsiString* c,
    AnsiString* rhs)
  {
    sbyte* p = (sbyte*) *(int*) rhs;
    int L;
    if (p != null)
      L = lstrlenA(p);
    else
      L = 0;
    return Module1.AssignString(c, p, L);
  }

  /// <summary>
  /// Count at offset 16, position at offset 12. Removing one element from a count of 3 at position
  /// 5 leaves 2 at 6, and removing the last element resets the position to 0; a zero count is left
  /// alone.
  /// </summary>
  internal static unsafe void DecrementCount(std.Deque* c)
  {
    int num = *(int*) ((int) c + 16);
    if (num == 0)
      return;
    int i = num - 1;
    *(int*) ((int) c + 16) = i;
    if (i == 0)
      *(int*) ((int) c + 12) = 0;
    else
      *(int*) ((int) c + 12) = *(int*) ((int) c + 12) + 1;
  }

  /// <summary>
  /// A node whose byte at offset 13 is nonzero ends the walk, so passing that end node erases
  /// nothing. Each step recurses into the subtree linked at offset 8 and moves along the link at
  /// offset 0 iteratively, so recursion depth follows only one side of the tree.
  /// </summary>
  internal static unsafe void EraseStringTreeNodes(std.StringTree* c, std.TreeNode* _Rootnode)
  {
    std.TreeNode* p = _Rootnode;
    if (*(sbyte*) ((int) _Rootnode + 13) != 0)
      return;
    do
    {
      Module1.EraseStringTreeNodes(c, (std.TreeNode*) *(int*) ((int) p + 8));
      // The next node is read before the current one is deleted, since its memory is no longer
      // usable afterwards.
      p = (std.TreeNode*) *(int*) p;
      // Each node owns an AnsiString at offset 16, released before the node itself.
      Module1.FreeString((AnsiString*) ((int) _Rootnode + 16));
      Module1.delete((void*) _Rootnode);
      _Rootnode = p;
    }
    while (*(sbyte*) ((int) p + 13) == 0);
  }

  internal static unsafe void DestroyTreeValue(std.TreeValue* c)
  {
  }

  /// <summary>
  /// Writes the same two fields that InitString tests, so a later re-initialisation with bFirst
  /// false keeps them.
  /// </summary>
  internal static unsafe void SetStringDefaults(AnsiString* c)
  {
    *(int*) ((int) c + 16) = Module1.StringCharSize;
    *(int*) ((int) c + 12) = Module1.StringBlockSize;
  }

  /// <summary>
  /// Mirrors InitString for wide strings, using the wide default sizes.
  /// </summary>
  internal static unsafe void InitWideString(
    WideString* c,
    [MarshalAs(UnmanagedType.U1)] bool bFirst)
  {
    *(int*) c = 0;
    *(int*) ((int) c + 4) = 0;
    *(int*) ((int) c + 8) = 0;
    if (!bFirst && *(int*) ((int) c + 16) != 0 && *(int*) ((int) c + 12) != 0)
      return;
    Module1.SetWideStringDefaults(c);
  }

  /// <summary>
  /// A zero count returns null without an error; a count the size check rejects, or a failed
  /// allocation, goes to ThrowOutOfMemory.
  /// </summary>
  internal static unsafe CDTDatabase** AllocateDatabasePointers(
    std.DatabasePointerAllocator* c,
    uint _Count)
  {
    void* p = null;
    if (_Count != 0)
    {
      // 1073741823 is the largest count whose byte size, count times 4, still fits in 32 bits:
      // 1073741823 × 4 = 4294967292.
      int num = 1073741823;
      if (num >= _Count)
        p = Module1.@new(_Count << 2);
      if (p == null)
      {
        Module1.ThrowOutOfMemory();
        return null;
      }
    }
    return (CDTDatabase**) p;
  }

  internal static unsafe void FreeListNode(
    std.ListStorage* c,
    std.ListNode* _Pnode)
  {
    Module1.delete((void*) _Pnode);
  }

  internal static unsafe void SetWideStringDefaults(WideString* c)
  {
    *(int*) ((int) c + 16) = Module1.WideStringCharSize;
    *(int*) ((int) c + 12) = Module1.WideStringBlockSize;
  }

  /// <summary>
  /// Same checks as AllocateDatabasePointers, with 4-byte elements.
  /// </summary>
  internal static unsafe CDTDatabase*** AllocateDatabasePointerArrays(
    std.DatabasePointerArrayAllocator* c,
    uint _Count)
  {
    void* p = null;
    if (_Count != 0)
    {
      int num = 1073741823;
      if (num >= _Count)
        p = Module1.@new(_Count << 2);
      if (p == null)
      {
        Module1.ThrowOutOfMemory();
        return null;
      }
    }
    return (CDTDatabase***) p;
  }

  /// <summary>
  /// Pairs with AllocateWideChars, whose calloc memory is released with free.
  /// </summary>
  internal static unsafe void FreeWideChars(char* psz)
  {
    free((void*) psz);
  }

  internal static unsafe char* AllocateWideChars(int lChars)
  {
    // Returns zero-filled memory for lChars two-byte characters, so the buffer starts as an empty
    // string.
    return (char*) calloc(2U, (uint) lChars);
  }

  /// <summary>
  /// A null managed string empties the native string. Otherwise the text is converted to the ANSI
  /// code page in a temporary global buffer and handed to the native overload.
  /// </summary>
  internal static unsafe AnsiString* AssignString(
    AnsiString* c,
    string str)
  {
    if (str == null)
    {
      Module1.FreeString(c);
      return c;
    }
    IntPtr stringAnsi = Marshal.StringToHGlobalAnsi(str);
    Module1.AssignString(c, (sbyte*) stringAnsi.ToPointer());
    // The temporary buffer is released as soon as the native overload returns.
    Marshal.FreeHGlobal(stringAnsi);
    return c;
  }

  /// <summary>
  /// Releases the node's string at offset 16 before the node, as EraseStringTreeNodes does for each
  /// node.
  /// </summary>
  internal static unsafe void DestroyStringTreeNode(std.StringTree* c, std.TreeNode* _Newnode)
  {
    Module1.FreeString((AnsiString*) ((int) _Newnode + 16));
    Module1.delete((void*) _Newnode);
  }

  internal static unsafe void FreeTreeNode(std.TreeNodeOwner* c, std.TreeNode* _Pnode)
  {
    Module1.delete((void*) _Pnode);
  }

  internal static unsafe void FreeMapNode(std.MapNodeOwner* c, std.MapNode* _Pnode)
  {
    Module1.delete((void*) _Pnode);
  }

  /// <summary>
  /// List nodes are 12 bytes; 357913941 × 12 = 4294967292 keeps the byte count within 32 bits, and
  /// zero or oversized counts behave as in AllocateDatabasePointers.
  /// </summary>
  internal static unsafe std.ListNode* AllocateListNodes(
    std.ListNodeAllocator* c,
    uint _Count)
  {
    void* p = null;
    if (_Count != 0)
    {
      int num = 357913941;
      if (num >= _Count)
        p = Module1.@new(_Count * 12U);
      if (p == null)
      {
        Module1.ThrowOutOfMemory();
        return null;
      }
    }
    return (std.ListNode*) p;
  }

  /// <summary>
  /// Tree nodes are 40 bytes, and 107374182 × 40 = 4294967280 is the largest such product that fits
  /// in 32 bits.
  /// </summary>
  internal static unsafe std.TreeNode* AllocateTreeNodes(
    std.TreeNodeAllocator* c,
    uint _Count)
  {
    void* p = null;
    if (_Count != 0)
    {
      int num = 107374182;
      if (num >= _Count)
        p = Module1.@new(_Count * 40U);
      if (p == null)
      {
        Module1.ThrowOutOfMemory();
        return null;
      }
    }
    return (std.TreeNode*) p;
  }

  /// <summary>
  /// Map nodes are 24 bytes; 178956970 × 24 = 4294967280 bounds the count.
  /// </summary>
  internal static unsafe std.MapNode* AllocateMapNodes(
    std.MapNodeAllocator* c,
    uint _Count)
  {
    void* p = null;
    if (_Count != 0)
    {
      int num = 178956970;
      if (num >= _Count)
        p = Module1.@new(_Count * 24U);
      if (p == null)
      {
        Module1.ThrowOutOfMemory();
        return null;
      }
    }
    return (std.MapNode*) p;
  }

  /// <summary>
  /// The hint is not read; the result matches the allocator-based overload.
  /// </summary>
  internal static unsafe std.TreeNode* AllocateTreeNodes(uint _Count, std.TreeNode* _Hint)
  {
    void* p = null;
    if (_Count != 0)
    {
      int num = 107374182;
      if (num >= _Count)
        p = Module1.@new(_Count * 40U);
      if (p == null)
      {
        Module1.ThrowOutOfMemory();
        return null;
      }
    }
    return (std.TreeNode*) p;
  }

  /// <summary>
  /// Same as the allocator-based overload; the hint is not read.
  /// </summary>
  internal static unsafe std.MapNode* AllocateMapNodes(uint _Count, std.MapNode* _Hint)
  {
    void* p = null;
    if (_Count != 0)
    {
      int num = 178956970;
      if (num >= _Count)
        p = Module1.@new(_Count * 24U);
      if (p == null)
      {
        Module1.ThrowOutOfMemory();
        return null;
      }
    }
    return (std.MapNode*) p;
  }

  /// <summary>
  /// The four conformance readers share one shape. The structure starts 4 bytes before the address
  /// stored at offset 80 of the stub message, and its two leading shorts are widened into the stub
  /// message's ints at offsets 64 and 60.
  /// </summary>
  internal static unsafe void ReadBoardDataConformance(_MIDL_STUB_MESSAGE* pStubMsg)
  {
    brpcdata* pData = (brpcdata*) (*(int*) ((int) pStubMsg + 80) - 4);
    *(int*) ((int) pStubMsg + 64) = (int) *(short*) pData;
    *(int*) ((int) pStubMsg + 60) = (int) *(short*) ((int) pData + 2);
  }

  internal static unsafe void ReadCmdDataConformance(_MIDL_STUB_MESSAGE* pStubMsg)
  {
    cmddata* pData = (cmddata*) (*(int*) ((int) pStubMsg + 80) - 4);
    *(int*) ((int) pStubMsg + 64) = (int) *(short*) pData;
    *(int*) ((int) pStubMsg + 60) = (int) *(short*) ((int) pData + 2);
  }

  internal static unsafe void ReadRuleDataConformance(_MIDL_STUB_MESSAGE* pStubMsg)
  {
    ruledata* pData = (ruledata*) (*(int*) ((int) pStubMsg + 80) - 4);
    *(int*) ((int) pStubMsg + 64) = (int) *(short*) pData;
    *(int*) ((int) pStubMsg + 60) = (int) *(short*) ((int) pData + 2);
  }

  internal static unsafe void ReadTableInfoConformance(_MIDL_STUB_MESSAGE* pStubMsg)
  {
    tagRPCDestinationTableInfo* pData = (tagRPCDestinationTableInfo*) (*(int*) ((int) pStubMsg + 80) - 4);
    *(int*) ((int) pStubMsg + 64) = (int) *(short*) pData;
    *(int*) ((int) pStubMsg + 60) = (int) *(short*) ((int) pData + 2);
  }

  /// <summary>
  /// The file context keeps its FILE pointer at offset 4. The result is fread's count of bytes
  /// actually read, which falls short of ulLength at end of file or on error.
  /// </summary>
  internal static unsafe uint RemoteBoardRead(void* rpc_handle, void* phContext, uint ulLength, byte* inBuf)
  {
    return fread((void*) inBuf, 1U, ulLength, (_iobuf*) *(int*) ((int) phContext + 4));
  }

  /// <summary>
  /// Returns fwrite's count of bytes written through the same context FILE pointer.
  /// </summary>
  internal static unsafe uint RemoteBoardWrite(
    void* rpc_handle,
    void* phContext,
    uint ulLength,
    byte* outBuf)
  {
    return fwrite((void*) outBuf, 1U, ulLength, (_iobuf*) *(int*) ((int) phContext + 4));
  }

  /// <summary>
  /// Returns 0 when CopyFileA succeeds and the Win32 error code otherwise; the 0 third argument
  /// lets an existing destination be overwritten.
  /// </summary>
  internal static unsafe uint RemoteBoardCopy(void* rpc_handle, byte* pszSource, byte* pszDest)
  {
    int lastError;
    if (CopyFileA((sbyte*) pszSource, (sbyte*) pszDest, 0) != 0)
      lastError = 0;
    else
      lastError = (int) GetLastError();
    return (uint) lastError;
  }

  /// <summary>
  /// Closes the search handle at offset 4, frees the context and nulls the caller's pointer. A null
  /// context is a no-op, and 0 is returned either way.
  /// </summary>
  internal static unsafe uint RemoteBoardFindClose(void* rpc_handle, void** pphContext)
  {
    FIND_CONTEXT_TYPE* pContext = (FIND_CONTEXT_TYPE*) *(int*) pphContext;
    if (pContext != null)
    {
      FindClose((void*) *(int*) ((int) pContext + 4));
      MIDL_user_free((void*) *(int*) pphContext);
      *(int*) pphContext = 0;
    }
    return 0;
  }

  /// <summary>
  /// Unlike most handlers here, 1 means success. The context is freed and nulled only when fclose
  /// returns 0; on a failing fclose the context stays with the caller and 0 is returned.
  /// </summary>
  internal static unsafe uint RemoteBoardClose(void* rpc_handle, void** pphContext)
  {
    uint result = 0;
    FILE_CONTEXT_TYPE* pContext = (FILE_CONTEXT_TYPE*) *(int*) pphContext;
    if (pContext != null && fclose((_iobuf*) *(int*) ((int) pContext + 4)) == 0)
    {
      MIDL_user_free((void*) *(int*) pphContext);
      *(int*) pphContext = 0;
      result = 1U;
    }
    return result;
  }

  /// <summary>
  /// Forwards with an ID of 0 alongside the GUID.
  /// </summary>
  internal static unsafe uint RemoteBoardChkXmitByGuid(
    void* rpc_handle,
    byte* pszFaxGuid,
    ushort usType,
    cmddata* pCmdData)
  {
    return Module1.remoteBoardChkXmit(rpc_handle, 0, pszFaxGuid, usType, pCmdData);
  }

  /// <summary>
  /// A nonzero result from AcceptConnection is returned unchanged and nothing is deleted. Otherwise
  /// an lID of 0 selects deletion by GUID, and any other value deletion by ID.
  /// </summary>
  internal static unsafe uint remoteBoardQueueDelete(
    void* rpc_handle,
    int lID,
    byte* pszFaxGuid)
  {
    uint connection = Module1.AcceptConnection(rpc_handle);
    if (connection != 0U)
      return connection;
    if (lID == 0)
      Module1.DeleteQueuedByGuid((sbyte*) pszFaxGuid);
    else
      Module1.DeleteQueued(lID);
    return 0;
  }

  internal static unsafe uint RemoteBoardQueueDeleteByGuid(void* rpc_handle, byte* pszFaxGuid)
  {
    return Module1.remoteBoardQueueDelete(rpc_handle, 0, pszFaxGuid);
  }

  /// <summary>
  /// Opens a rule enumeration. The first rule is loaded into the data area at offset 4 of pData,
  /// and the rule count goes to pusNumRules truncated to 16 bits. The context is handed back for
  /// FindNextRule and FindCloseRule.
  /// </summary>
  internal static unsafe uint FindFirstRule(
    void* rpc_handle,
    void** pphContext,
    ruledata* pData,
    ushort* pusNumRules)
  {
    uint connection = Module1.AcceptConnection(rpc_handle);
    if (connection != 0U)
      return connection;
    // Context layout: tag 4 at offset 0, current index at 4, rule count at 8.
    FINDRULE_CONTEXT_TYPE* findruleContextTypePtr = (FINDRULE_CONTEXT_TYPE*) Module1.MIDL_user_allocate(12U);
    *(int*) findruleContextTypePtr = 4;
    *(int*) ((int) findruleContextTypePtr + 8) = LCRGetRuleCount();
    *(int*) ((int) findruleContextTypePtr + 4) = 0;
    LCRGetRule(0, (LCRROUTEENTRY*) ((int) pData + 4));
    *(short*) pusNumRules = (short) *(int*) ((int) findruleContextTypePtr + 8);
    *(short*) pData = 0;
    *(short*) ((int) pData + 2) = 1024;
    *(int*) pphContext = (int) findruleContextTypePtr;
    return 0;
  }

  /// <summary>
  /// Both header shorts are cleared first, so when the end is reached the caller sees 0 in each and
  /// a return of 1. Otherwise the index advances, the rule is loaded and 1024 is written back.
  /// </summary>
  internal static unsafe uint FindNextRule(void* rpc_handle, void* phContext, ruledata* pData)
  {
    uint connection = Module1.AcceptConnection(rpc_handle);
    if (connection != 0U)
      return connection;
    *(short*) ((int) pData + 2) = 0;
    *(short*) pData = 0;
    int i = *(int*) ((int) phContext + 4);
    // With 3 rules, FindFirstRule loads rule 0 and two FindNextRule calls load rules 1 and 2. The
    // third call returns 1 because 2 >= 3 - 1.
    if (i >= *(int*) ((int) phContext + 8) - 1)
      return 1;
    int next = i + 1;
    *(int*) ((int) phContext + 4) = next;
    LCRGetRule(next, (LCRROUTEENTRY*) ((int) pData + 4));
    *(short*) ((int) pData + 2) = 1024;
    return 0;
  }

  /// <summary>
  /// *plMaxNames is read as the buffer capacity, and the same variable is passed as the output, so
  /// the caller afterwards sees whatever dtLoadDestinationTableNames stores there.
  /// </summary>
  internal static unsafe uint LoadPrefixTableNames(void* rpc_handle, int* plMaxNames, byte* pszNames)
  {
    return Module1.dtLoadDestinationTableNames((sbyte*) pszNames, *plMaxNames, plMaxNames);
  }

  internal static unsafe uint LoadPrefixTable(
    void* rpc_handle,
    byte* pszTableName,
    int* plMaxEntries,
    byte* pszEntries)
  {
    // Reads from entry 0 with a count of 0 and no entry-count output; *plMaxEntries serves both as
    // the byte capacity and as the output.
    return Module1.dtLoadDestinationTableEntries((sbyte*) pszTableName, (sbyte*) pszEntries, *plMaxEntries, 0, 0, plMaxEntries, null);
  }

  internal static unsafe uint SavePrefixTable(
    void* rpc_handle,
    byte* pszTableName,
    int lLenEntries,
    byte* pszEntries)
  {
    // Ignores its arguments and returns the fixed code 120.
    return 120;
  }

  internal static unsafe uint LoadEFSPNames(void* rpc_handle, int* plMaxNames, byte* pszNames)
  {
    // The signed result of GetCurrentQueues is returned reinterpreted as unsigned.
    return (uint) Module1.GetCurrentQueues((sbyte*) pszNames, plMaxNames);
  }

  /// <summary>
  /// Frees the context and nulls the caller's pointer; a rule context holds only three ints, so
  /// there is nothing else to release.
  /// </summary>
  internal static unsafe uint FindCloseRule(void* rpc_handle, void** pphContext)
  {
    uint num = (uint) *(int*) pphContext;
    if (num != 0U)
    {
      Module1.MIDL_user_free((void*) num);
      *(int*) pphContext = 0;
    }
    return 0;
  }

  /// <summary>
  /// lMode 0 opens, 1 fetches the next entry and 2 closes. Mode 0 falls straight through into mode
  /// 1, so the opening call also returns the first entry. A null context in mode 1 or 2 gives 2, an
  /// exhausted or empty list gives 1, and any other lMode returns 0 having done nothing.
  /// </summary>
  internal static unsafe uint FindDownedServer(
    void* rpc_handle,
    void** pphContext,
    int lMode,
    uint* pulRuleNum,
    byte* pszServer,
    ushort* pusProtocol,
    byte* pszReason,
    uint* pulTimeToRestore)
  {
    uint result = 0;
    if (lMode == 0)
    {
      // Context layout: tag 6 at offset 0, list pointer at 4, entry count at 8, next index at 12.
      DOWNSRV_CONTEXT_TYPE* pContext = (DOWNSRV_CONTEXT_TYPE*) Module1.MIDL_user_allocate(16U);
      *(int*) pContext = 6;
      Module1.GetDownServerList((DOWNSRVREASON**) ((int) pContext + 4), (int*) ((int) pContext + 8));
      // An empty list frees the context at once and returns 1, so the caller gets no context to
      // close.
      if (*(int*) ((int) pContext + 8) == 0)
      {
        Module1.MIDL_user_free((void*) pContext);
        *(int*) pphContext = 0;
        return 1;
      }
      *(int*) ((int) pContext + 12) = 0;
      lMode = 1;
      *(int*) pphContext = (int) pContext;
    }
    if (lMode == 1)
    {
      DOWNSRV_CONTEXT_TYPE* downsrvContextTypePtr = (DOWNSRV_CONTEXT_TYPE*) *(int*) pphContext;
      if (downsrvContextTypePtr != null)
      {
        int i = *(int*) ((int) downsrvContextTypePtr + 12);
        if (i >= *(int*) ((int) downsrvContextTypePtr + 8))
          return 1;
        // Entries are 186 bytes: rule number at 0, server name at 4, protocol at 52, reason at 54
        // and restore time at 182. The entry at index 2 starts 372 bytes into the list.
        DOWNSRVREASON* entry = (DOWNSRVREASON*) (i * 186 + *(int*) ((int) downsrvContextTypePtr + 4));
        *(int*) ((int) downsrvContextTypePtr + 12) = i + 1;
        *(int*) pulRuleNum = *(int*) entry;
        *pusProtocol = *(ushort*) ((int) entry + 52);
        *(int*) pulTimeToRestore = *(int*) ((int) entry + 182);
        // Server and reason are copied with limits of 48 and 128 bytes, and the last byte of each
        // is forced to zero.
        lstrcpynA((sbyte*) pszServer, (sbyte*) ((int) entry + 4), 48);
        *(sbyte*) ((int) pszServer + 47) = 0;
        lstrcpynA((sbyte*) pszReason, (sbyte*) ((int) entry + 54), 128);
        *(sbyte*) ((int) pszReason + 127) = 0;
        return 0;
      }
      result = 2U;
    }
    if (lMode == 2)
    {
      DOWNSRV_CONTEXT_TYPE* downsrvContextTypePtr = (DOWNSRV_CONTEXT_TYPE*) *(int*) pphContext;
      if (downsrvContextTypePtr != null)
      {
        // The list goes to free and the context to MIDL_user_free.
        free((void*) *(int*) ((int) downsrvContextTypePtr + 4));
        MIDL_user_free((void*) *(int*) pphContext);
        *(int*) pphContext = 0;
      }
      else
        result = 2U;
    }
    return result;
  }

  /// <summary>
  /// Returns one result per call from the context's list of 80-byte entries (list at offset 4,
  /// count at 8, index at 12). It returns 1 when all results have been returned and 2 for a null
  /// context.
  /// </summary>
  internal static unsafe uint GetRuleTestResults(
    void* rpc_handle,
    void* phContext,
    uint* pulRuleNum,
    byte* pszReason)
  {
    uint result = 0;
    if (phContext != null)
    {
      int i = *(int*) ((int) phContext + 12);
      if (i >= *(int*) ((int) phContext + 8))
        result = 1U;
      else
      {
        // The rule number reported is the index after incrementing, so the entry at index 0 is
        // reported as rule 1. The reason text is copied with a 256-byte limit and terminated at
        // byte 255.
        RULEDIAGS* entry = (RULEDIAGS*) (i * 80 + *(int*) ((int) phContext + 4));
        *(int*) ((int) phContext + 12) = i + 1;
        lstrcpynA((sbyte*) pszReason, (sbyte*) entry, 256);
        *(sbyte*) ((int) pszReason + 255) = 0;
        *(int*) pulRuleNum = *(int*) ((int) phContext + 12);
      }
    }
    else
      result = 2U;
    return result;
  }

  /// <summary>
  /// Frees the results list at offset 4 if present, then the context, and nulls the caller's
  /// pointer; a null context returns 2.
  /// </summary>
  internal static unsafe uint CloseRuleTest(void* rpc_handle, void** pphContext)
  {
    uint result = 0;
    RULETST_CONTEXT_TYPE* pContext = (RULETST_CONTEXT_TYPE*) *(int*) pphContext;
    if (pContext != null)
    {
      uint lines = (uint) *(int*) ((int) pContext + 4);
      if (lines != 0U)
        free((void*) lines);
      Module1.MIDL_user_free((void*) *(int*) pphContext);
      *(int*) pphContext = 0;
    }
    else
      result = 2U;
    return result;
  }

  internal static unsafe uint ResetDownedServers(void* rpc_handle)
  {
    Module1.LCRResetDownedServers();
    return 0;
  }

  /// <summary>
  /// Converts one uppercase hex digit: '7' (55) gives 7 and 'C' (67) gives 67 - 55 = 12. The
  /// character is not validated first.
  /// </summary>
  internal static uint HexDigitValue(sbyte c)
  {
    if (c > 57)
      return (uint) (c - 55);
    return (uint) (c - 48);
  }

  /// <summary>
  /// Reports success without using its arguments.
  /// </summary>
  internal static unsafe uint TestMLConnection(
    void* rpc_handle,
    rpcmlgeneralinfo* pGenInfo,
    rpcmlaccountinfo* pAcctInfo,
    byte* pErrorString)
  {
    return 0;
  }

  internal static unsafe uint GetActLogStats2(
    void* rpc_handle,
    uint* pulCounterStartDate,
    uint* pulPagesSent,
    uint* pulFaxesSent,
    uint* pulPagesRcvd,
    uint* pulFaxesRcvd,
    uint* pulIPPlusFaxesSent,
    uint* pulIPPlusFaxesRcvd)
  {
    return Module1.ActLogGetStatus(pulCounterStartDate, pulPagesSent, pulFaxesSent, pulPagesRcvd, pulFaxesRcvd, pulIPPlusFaxesSent, pulIPPlusFaxesRcvd);
  }

  /// <summary>
  /// Sets the header shorts to 0 and 1396, then loads the table named at offset 4 of the table
  /// info, writing the result into that same structure.
  /// </summary>
  internal static unsafe uint LoadDestinationTableInfo(
    void* rpc_handle,
    tagRPCDestinationTableInfo* pDstTblInfo)
  {
    DestinationTableInfo* tableInfo = (DestinationTableInfo*) ((int) pDstTblInfo + 4);
    *(short*) pDstTblInfo = 0;
    *(short*) ((int) pDstTblInfo + 2) = 1396;
    return Module1.dtLoadDestinationTableInfo((sbyte*) ((int) tableInfo + 4), tableInfo);
  }

  /// <summary>
  /// Writes the same 0 and 1396 header as LoadDestinationTableInfo before passing the table info at
  /// offset 4 on; DeleteDestinationTable does the same.
  /// </summary>
  internal static unsafe uint SaveDestinationTableInfo(
    void* rpc_handle,
    tagRPCDestinationTableInfo* pDstTblInfo)
  {
    *(short*) pDstTblInfo = 0;
    *(short*) ((int) pDstTblInfo + 2) = 1396;
    return Module1.dtSaveDestinationTableInfo((DestinationTableInfo*) ((int) pDstTblInfo + 4));
  }

  internal static unsafe uint DeleteDestinationTable(
    void* rpc_handle,
    tagRPCDestinationTableInfo* pDstTblInfo)
  {
    *(short*) pDstTblInfo = 0;
    *(short*) ((int) pDstTblInfo + 2) = 1396;
    return Module1.dtDeleteDestinationTableInfo((DestinationTableInfo*) ((int) pDstTblInfo + 4));
  }

  /// <summary>
  /// The requested count and byte capacity are read from plNumEntries and plBytesEntries. Both
  /// pointers are also passed as outputs for the loader to update.
  /// </summary>
  internal static unsafe uint LoadDestinationTableEntries(
    void* rpc_handle,
    byte* pszTableName,
    int iStartEntry,
    int* plNumEntries,
    int* plBytesEntries,
    byte* pszzEntries)
  {
    return Module1.dtLoadDestinationTableEntries((sbyte*) pszTableName, (sbyte*) pszzEntries, *plBytesEntries, iStartEntry, *plNumEntries, plBytesEntries, plNumEntries);
  }

  internal static unsafe uint InsertDestinationTableEntries(
    void* rpc_handle,
    byte* pszTableName,
    int lBytesEntries,
    byte* pszzEntries)
  {
    return Module1.dtInsertDestinationTableEntries((sbyte*) pszTableName, (sbyte*) pszzEntries, lBytesEntries);
  }

  internal static unsafe uint DeleteDestinationTableEntries(
    void* rpc_handle,
    byte* pszTableName,
    int lBytesEntries,
    byte* pszzEntries)
  {
    return Module1.dtDeleteDestinationTableEntries((sbyte*) pszTableName, (sbyte*) pszzEntries, lBytesEntries);
  }

  /// <summary>
  /// calloc zero-fills every context allocated here; such memory goes back through MIDL_user_free.
  /// </summary>
  internal static unsafe void* MIDL_user_allocate(uint len)
  {
    return calloc(1U, len);
  }

  internal static unsafe void MIDL_user_free(void* ptr)
  {
    free(ptr);
  }

  /// <summary>
  /// Closes the key only when the handle is nonzero, and clears both the handle and the field at
  /// offset 4, so a second call leaves the registry alone.
  /// </summary>
  internal static unsafe void CloseRegKey(ATL.CRegKey* c)
  {
    uint hKey = (uint) *(int*) c;
    if (hKey != 0U)
    {
      RegCloseKey((HKEY__*) hKey);
      *(int*) c = 0;
    }
    *(int*) ((int) c + 4) = 0;
  }

  /// <summary>
  /// Waits without a timeout (uint.MaxValue) for the mutex, and leaves the table in place if the
  /// wait does not return 0. The pointer is nulled before the mutex is released, so the next holder
  /// finds it null.
  /// </summary>
  internal static unsafe void FreeCallingCardTable()
  {
    if (Module1.g_pszCallingCards == null || WaitForSingleObject(Module1.g_hCallingCardMutex, uint.MaxValue) != 0U)
      return;
    free((void*) Module1.g_pszCallingCards);
    Module1.g_pszCallingCards = null;
    ReleaseMutex(Module1.g_hCallingCardMutex);
  }

  internal static unsafe void CloseRegKey(RRegKey* c)
  {
    uint hKey = (uint) *(int*) c;
    if (hKey != 0U)
    {
      RegCloseKey((HKEY__*) hKey);
      *(int*) c = 0;
    }
    *(int*) ((int) c + 4) = 0;
  }

  /// <summary>
  /// The mutex is created only once, unowned, so repeated calls reuse it and just reread the table.
  /// </summary>
  internal static unsafe void InitCallingCardTable()
  {
    if (Module1.g_hCallingCardMutex == null)
      Module1.g_hCallingCardMutex = CreateMutexA(null, 0, null);
    Module1.ReadCallingCardTable();
  }

  /// <summary>
  /// Closes the mutex before freeing the table, and the free happens without the mutex, so it
  /// relies on no other thread using the table at this point.
  /// </summary>
  internal static unsafe void DeinitCallingCardTable()
  {
    if (Module1.g_hCallingCardMutex != null)
    {
      CloseHandle(Module1.g_hCallingCardMutex);
      Module1.g_hCallingCardMutex = null;
    }
    if (Module1.g_pszCallingCards == null)
      return;
    free((void*) Module1.g_pszCallingCards);
    Module1.g_pszCallingCards = null;
  }

  /// <summary>
  /// Wide counterpart of UpdateStringLength, counting characters with lstrlenW.
  /// </summary>
  internal static unsafe void UpdateWideStringLength(WideString.WriteTo* c)
  {
    int num;
    char* psz = (char*) *(int*) *(int*) c;
    if (psz != null)
      num = lstrlenW(psz);
    else
      num = 0;
    *(int*) ((int) *(int*) c + 4) = num;
  }

  /// <summary>
  /// The head pointer and size are zeroed first, then the head created by CreateTreeHead is stored
  /// at offset 0; InitList and InitMap follow the same order.
  /// </summary>
  internal static unsafe std.StringSet* InitStringTree(std.StringSet* c)
  {
    *(int*) c = 0;
    *(int*) ((int) c + 4) = 0;
    *(int*) c = (int) Module1.CreateTreeHead((std.TreeBase*) c, 0, 0);
    return c;
  }

  internal static unsafe std.List* InitList(
    std.List* c)
  {
    *(int*) c = 0;
    *(int*) ((int) c + 4) = 0;
    *(int*) c = (int) Module1.CreateListHead((std.ListBase*) c);
    return c;
  }

  internal static unsafe std.Map* InitMap(std.Map* c)
  {
    *(int*) c = 0;
    *(int*) ((int) c + 4) = 0;
    *(int*) c = (int) Module1.CreateMapHead((std.MapBase*) c);
    return c;
  }

  /// <summary>
  /// Only the head node at offset 0 is deleted; FreeTreeHead and FreeMapHead do the same for their
  /// containers.
  /// </summary>
  internal static unsafe void FreeListHead(std.ListStorage* c)
  {
    Module1.delete((void*) *(int*) c);
  }

  internal static unsafe void FreeTreeHead(std.TreeStorage* c)
  {
    Module1.delete((void*) *(int*) c);
  }

  internal static unsafe void FreeMapHead(
    std.MapStorage* c)
  {
    Module1.delete((void*) *(int*) c);
  }

  internal static unsafe void OrphanIterators(std.IteratorOwner* c)
  {
    Module1.OrphanContainerIterators((std._Container_base12*) c);
  }

  /// <summary>
  /// Like DecrementCount, but the position at offset 12 is only reset when the count reaches 0 and
  /// otherwise stays put.
  /// </summary>
  internal static unsafe void DecrementCountOnly(std.Deque* c)
  {
    int num = *(int*) ((int) c + 16);
    if (num == 0)
      return;
    int i = num - 1;
    *(int*) ((int) c + 16) = i;
    if (i == 0)
      *(int*) ((int) c + 12) = 0;
  }

  /// <summary>
  /// Iterators are orphaned before the proxy they refer to is deleted, and the proxy pointer is
  /// cleared afterwards.
  /// </summary>
  internal static unsafe void FreeContainerProxy(std.ProxyOwner* c)
  {
    Module1.OrphanContainerIterators((std._Container_base12*) c);
    Module1.delete((void*) *(int*) c);
    *(int*) c = 0;
  }

  /// <summary>
  /// Same walk as EraseStringTreeNodes, for nodes that own nothing but themselves.
  /// </summary>
  internal static unsafe void EraseMapNodes(std.MapTree* c, std.MapNode* _Rootnode)
  {
    std.MapNode* p = _Rootnode;
    if (*(sbyte*) ((int) _Rootnode + 13) != 0)
      return;
    do
    {
      Module1.EraseMapNodes(c, (std.MapNode*) *(int*) ((int) p + 8));
      p = (std.MapNode*) *(int*) p;
      Module1.delete((void*) _Rootnode);
      _Rootnode = p;
    }
    while (*(sbyte*) ((int) p + 13) == 0);
  }

  /// <summary>
  /// Container proxies are 8 bytes; 536870911 × 8 = 4294967288 bounds the count.
  /// </summary>
  internal static unsafe std._Container_proxy* AllocateContainerProxies(
    std.ContainerProxyAllocator* c,
    uint _Count)
  {
    void* p = null;
    if (_Count != 0)
    {
      int num = 536870911;
      if (num >= _Count)
        p = Module1.@new(_Count << 3);
      if (p == null)
      {
        Module1.ThrowOutOfMemory();
        return null;
      }
    }
    return (std._Container_proxy*) p;
  }

  /// <summary>
  /// Frees the buffer at offset 0 if set and zeroes all 8 bytes, so a second call finds nothing to
  /// free.
  /// </summary>
  internal static unsafe void FreeVersionBlock(VERBLOCK* pblock)
  {
    uint block = (uint) *(int*) pblock;
    if (block != 0U)
      free((void*) block);
    memset((void*) pblock, 0, 8U);
  }

  /// <summary>
  /// Every field is cleared before ReadFileVersion runs, so DestroyFileVersion can free the version
  /// block at offset 596 even when reading fills nothing.
  /// </summary>
  internal static unsafe CFileVersion* ConstructFileVersion(CFileVersion* c, HINSTANCE__* hModule)
  {
    *(short*) ((int) c + 588) = 0;
    *(short*) ((int) c + 590) = 0;
    *(short*) ((int) c + 592) = 0;
    *(short*) ((int) c + 594) = 0;
    memset((void*) c, 0, 64U);
    memset((void*) ((int) c + 596), 0, 8U);
    memset((void*) ((int) c + 604), 0, 3120U);
    sbyte* pszPath = (sbyte*) ((int) c + 3724);
    // The module path, up to 260 bytes, is stored at offset 3724 and passed to ReadFileVersion.
    GetModuleFileNameA(hModule, pszPath, 260U);
    Module1.ReadFileVersion(c, pszPath);
    return c;
  }

  internal static unsafe void DestroyFileVersion(CFileVersion* c)
  {
    Module1.FreeVersionBlock((VERBLOCK*) ((int) c + 596));
  }

  /// <summary>
  /// Adds or removes a single trailing backslash (92) so the path ends as fBackslash asks. It
  /// returns 1 only when adding is needed but the buffer has no room, and 0 otherwise, including
  /// for an empty path.
  /// </summary>
  internal static unsafe uint SetTrailingBackslash(sbyte* pszPath, uint dwLen, int fBackslash)
  {
    uint result = 0;
    int L = lstrlenA(pszPath);
    if (L > 0 && (*(sbyte*) ((int) pszPath + L - 1) == 92 ? 1 : 0) != fBackslash)
    {
      if (fBackslash != 0)
      {
        // Room is needed for the backslash and a terminator. With dwLen 8, a 6-character path
        // becomes 7 characters; with dwLen 7 the check 6 < 6 fails and 1 is returned.
        if (L < (int) dwLen - 1)
        {
          *(sbyte*) (L + (int) pszPath) = 92;
          *(sbyte*) (L + (int) pszPath + 1) = 0;
        }
        else
          result = 1U;
      }
      else
        *(sbyte*) (L + (int) pszPath - 1) = 0;
    }
    return result;
  }

  internal static void RegisterAutoStart()
  {
    new AutoExecOnStartup();
  }

  internal static unsafe int SetRegStringValue(ATL.CRegKey* c, sbyte* pszValueName, sbyte* pszValue, uint dwType)
  {
    // A null value returns 13 without writing; the byte size passed includes the terminator.
    if (pszValue == null)
      return 13;
    return RegSetValueExA((HKEY__*) *(int*) c, pszValueName, 0U, dwType, (byte*) pszValue, strlen(pszValue) + 1U);
  }

  internal static unsafe void DestroyDestinationGroups(CDestinationGroups* c)
  {
    Module1.DestroyTableInfo((CRFTableInfo*) c);
  }

  internal static unsafe void DestroyDestinations(CDestinations* c)
  {
    Module1.DestroyTableInfo((CRFTableInfo*) c);
  }

  /// <summary>
  /// Always runs DestroyDatabase, and bit 0 of flags decides whether the memory is also deleted.
  /// The same pointer is returned in both cases.
  /// </summary>
  internal static unsafe void* DeleteDatabase(CRFDatabase* c, uint flags)
  {
    Module1.DestroyDatabase(c);
    if (((int) flags & 1) != 0)
      Module1.delete((void*) c);
    return (void*) c;
  }

  /// <summary>
  /// Destroys and deletes a non-null database, then nulls the caller's pointer in every case and
  /// returns 0.
  /// </summary>
  internal static unsafe uint ReleaseDatabase(CRFDatabase** pdb)
  {
    CRFDatabase* c = (CRFDatabase*) *(int*) pdb;
    if (c != null)
    {
      Module1.DestroyDatabase(c);
      Module1.delete((void*) c);
    }
    *(int*) pdb = 0;
    return 0;
  }

  internal static unsafe void DestroyMultiTableInfo(CRFMultiTableInfo* c)
  {
    Module1.DestroyTableInfo((CRFTableInfo*) c);
  }

  internal static unsafe void DestroyDialingRules(CDTDialingRules* c)
  {
    Module1.DestroyTableInfo((CRFTableInfo*) c);
  }

  /// <summary>
  /// Appends with room computed as nMax minus the current length, then forces byte nMax - 1 to
  /// zero. With nMax 10 and a 4-character destination, StrNCatA is given 6.
  /// </summary>
  internal static unsafe sbyte* RF_STRCAT(
    sbyte* pszDst,
    sbyte* pszSrc,
    int nMax)
  {
    StrNCatA(pszDst, pszSrc, nMax - lstrlenA(pszDst));
    if (nMax > 0)
      *(sbyte*) (nMax + (int) pszDst - 1) = 0;
    return pszDst;
  }

  /// <summary>
  /// Control code 1, the service stop request, reports status 3 and then sets hEventDone; every
  /// other code reports status 4.
  /// </summary>
  internal static unsafe void ServiceCtrl(uint dwCtrlCode)
  {
    if (dwCtrlCode != 1U)
    {
      Module1.ReportStatusToSCMgr(4U, 0U, 0U, 0U);
    }
    else
    {
      Module1.ReportStatusToSCMgr(3U, 0U, 1U, 15000U);
      SetEvent(Module1.hEventDone);
    }
  }

  /// <summary>
  /// Ctrl+C (0), Ctrl+Break (1) and shutdown (6) set hEventDone and return 1 to mark them handled.
  /// Other events return 0, so the next handler in the chain runs.
  /// </summary>
  internal static unsafe int MyConsoleCtrlHandler(uint dwEventType)
  {
    switch (dwEventType)
    {
      case 0:
      case 1:
      case 6:
        SetEvent(Module1.hEventDone);
        return 1;
      default:
        return 0;
    }
  }

  /// <summary>
  /// Keeps bit 0x400 (1024) of the flags at offset 164 opposite to the byte at offset 1072: the bit
  /// is set when that byte is 0 and cleared otherwise, since -1025 is every bit but 0x400.
  /// </summary>
  internal static unsafe void UpdateRuleFlag(
    CDTDialingRules.INFOTYPE* c)
  {
    if (*(byte*) ((int) c + 1072) == 0)
      *(int*) ((int) c + 164) = *(int*) ((int) c + 164) | 1024;
    else
      *(int*) ((int) c + 164) = *(int*) ((int) c + 164) & -1025;
  }

  /// <summary>
  /// Sort comparer in descending order of the int at offset 4, then of the int at offset 8. Keys 5
  /// and 7 give 7 - 5 = 2, placing the entry with 7 first.
  /// </summary>
  internal static unsafe int CompareEntriesDescending(void* elem1, void* elem2)
  {
    int num = *(int*) ((int) elem2 + 4) - *(int*) ((int) elem1 + 4);
    if (num == 0)
      num = *(int*) ((int) elem2 + 8) - *(int*) ((int) elem1 + 8);
    return num;
  }

  /// <summary>
  /// Type 1 is REG_SZ; the buffer size in bytes is passed on unchanged.
  /// </summary>
  internal static unsafe int regGetString(sbyte* pszRegPath, sbyte* pszValue, uint dwLen)
  {
    return Module1.regGetValue(pszRegPath, (void*) pszValue, dwLen, 1U);
  }

  /// <summary>
  /// Type 4 is REG_DWORD, read into a 4-byte value.
  /// </summary>
  internal static unsafe int regGetNumber(sbyte* pszRegPath, uint* pdwValue)
  {
    return Module1.regGetValue(pszRegPath, (void*) pdwValue, 4U, 4U);
  }

  /// <summary>
  /// Stores a duration in 100-nanosecond ticks (10 × 1000 × 1000 per second). Each part is rounded
  /// separately by adding 0.5 before truncation, so 1.5 minutes adds 900000000 ticks while 0.00004
  /// ms adds 0.4 + 0.5, truncated to 0.
  /// </summary>
  internal static unsafe RFTimeSpan* InitTimeSpan(
    RFTimeSpan* c,
    double days,
    double hours,
    double minutes,
    double seconds,
    double milliseconds)
  {
    *(long*) c = (long) (days * 10.0 * 1000.0 * 1000.0 * 60.0 * 60.0 * 24.0 + 0.5);
    *(long*) c += (long) (hours * 10.0 * 1000.0 * 1000.0 * 60.0 * 60.0 + 0.5);
    *(long*) c += (long) (minutes * 10.0 * 1000.0 * 1000.0 * 60.0 + 0.5);
    *(long*) c += (long) (seconds * 10.0 * 1000.0 * 1000.0 + 0.5);
    *(long*) c += (long) (milliseconds * 10.0 * 1000.0 + 0.5);
    return c;
  }

  /// <summary>
  /// uint.MaxValue marks the state as not yet read. ReadState is called once and its value reused
  /// afterwards, reduced here to 1 or 0.
  /// </summary>
  internal static int GetCachedState()
  {
    if (Module1.g_ulCachedState == uint.MaxValue)
      Module1.g_ulCachedState = (uint) Module1.ReadState();
    return (int) Module1.g_ulCachedState != 0 ? 1 : 0;
  }

  /// <summary>
  /// ReadStateActive is consulted only when the cached state is nonzero.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsStateActive()
  {
    if (Module1.GetCachedState() == 0)
      return false;
    return Module1.ReadStateActive() != 0;
  }

  internal static void RecalcCurrentLoad()
  {
    Module1.TransportsRecalcCurrentLoad();
  }

  /// <summary>
  /// Returns the fixed value 50 without using its arguments.
  /// </summary>
  internal static unsafe int do_senddata(
    pipe_cmddata* cc,
    pipe_resultdata* ServerResults,
    sbyte* pszPhoneNum,
    sbyte* pszFileName,
    sbyte* pszSourceServer)
  {
    return 50;
  }

  internal static void DeleteQueued(int lID)
  {
    Module1.TransportsDeleteDoc(lID);
  }

  internal static unsafe void DeleteQueuedByGuid(sbyte* pszFaxGuid)
  {
    Module1.TransportsDeleteDocByGuid(pszFaxGuid);
  }
}
