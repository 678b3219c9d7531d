using System;

namespace DocTransportNET
{
    internal partial class Module1
    {
        // A queue: the last id given at +0, the first element at +4, its mutex at +20. An element:
        // its id at +0, the next element at +4, the item at +16.
        internal static unsafe int listWriteQueue(listElement* list, void* item, int* pID)
        {
            void* hMutex = (void*)*(int*)((int)list + 20);
            listElement* element = (listElement*)calloc(1U, 24U);
            if (element == null || WaitForSingleObject(hMutex, uint.MaxValue) != 0U)
            {
                free(element);
                return -1;
            }
            int id = *(int*)list + 1;
            *(int*)list = id;
            *(int*)element = id;
            *(void**)((int)element + 16) = item;
            listElement** next = (listElement**)((int)list + 4);
            while (*next != null)
                next = (listElement**)((int)*next + 4);
            *next = element;
            ReleaseMutex(hMutex);
            if (pID != null)
                *pID = id;
            return 0;
        }

        // Unlinks and frees the element; the item stays the caller's. The caller holds the mutex.
        internal static unsafe void internal_remove(listElement* list, listElement* element)
        {
            listElement** next = (listElement**)((int)list + 4);
            while (*next != element)
                next = (listElement**)((int)*next + 4);
            *next = *(listElement**)((int)element + 4);
            free(element);
        }

        // The element of the send queue with the id, or with the fax GUID where the id is 0.
        // The caller holds the queue's mutex.
        internal static unsafe listElement* FindQueued(int lID, sbyte* pszFaxGuid)
        {
            listElement* e = *(listElement**)((int)g_pSendQueue + 4);
            while (e != null && (lID != 0 ? *(int*)e != lID : _strnicmp((sbyte*)((int)*(void**)((int)e + 16) + 1682), pszFaxGuid, 65U) != 0))
                e = *(listElement**)((int)e + 4);
            return e;
        }

        internal static unsafe void TransportsDeleteDoc(int lID)
        {
            DeleteDoc(lID, null);
        }

        internal static unsafe void TransportsDeleteDocByGuid(sbyte* pszFaxGuid)
        {
            DeleteDoc(0, pszFaxGuid);
        }

        internal static unsafe void DeleteDoc(int lID, sbyte* pszFaxGuid)
        {
            void* hMutex = (void*)*(int*)((int)g_pSendQueue + 20);
            if (WaitForSingleObject(hMutex, uint.MaxValue) != 0U)
                return;
            listElement* e = FindQueued(lID, pszFaxGuid);
            if (e != null)
            {
                free(*(void**)((int)e + 16));
                internal_remove(g_pSendQueue, e);
            }
            ReleaseMutex(hMutex);
        }

        // Copies the queued document's record (1748 bytes) into the result; 2 when it is not queued.
        internal static unsafe int CheckStatus(int lID, sbyte* pszFaxGuid, sbyte* pszUserID, pipe_resultdata* pserverres)
        {
            void* hMutex = (void*)*(int*)((int)g_pSendQueue + 20);
            if (WaitForSingleObject(hMutex, uint.MaxValue) != 0U)
                return -1;
            listElement* e = FindQueued(lID, pszFaxGuid);
            if (e != null)
                Buffer.MemoryCopy(*(void**)((int)e + 16), pserverres, 1748, 1748);
            ReleaseMutex(hMutex);
            return e != null ? 0 : 2;
        }

        internal static unsafe uint remoteBoardChkXmit(void* rpc_handle, int lID, byte* pszFaxGuid, ushort usType, cmddata* pCmdData)
        {
            uint connection = AcceptConnection(rpc_handle);
            if (connection != 0U)
                return connection;
            *(short*)pCmdData = 0;
            *(short*)((int)pCmdData + 2) = 1748;
            return (uint)CheckStatus(lID, (sbyte*)pszFaxGuid, null, (pipe_resultdata*)((int)pCmdData + 4));
        }

        // Counts the send queue anew into the counters of g_qSend.
        internal static unsafe void TransportsRecalcCurrentLoad()
        {
            void* hMutex = (void*)*(int*)((int)g_pSendQueue + 20);
            if (WaitForSingleObject(hMutex, uint.MaxValue) != 0U)
                return;
            *(int*)((int)g_qSend + 12) = 0;
            *(int*)((int)g_qSend + 16) = 0;
            *(int*)((int)g_qSend + 20) = 0;
            for (listElement* e = *(listElement**)((int)g_pSendQueue + 4); e != null; e = *(listElement**)((int)e + 4))
                IncrementSendQueueCount(g_qSend, 1, false);
            ReleaseMutex(hMutex);
        }

        // Remote calls are accepted until stop has been signalled (ERROR_SHUTDOWN_IN_PROGRESS after).
        internal static unsafe uint AcceptConnection(void* rpc_handle)
        {
            return WaitForSingleObject(hEventDone, 0U) == 0U ? 1115U : 0U;
        }

        // Opens the file into a context of type 1 that holds the FILE at +4.
        internal static unsafe uint RemoteBoardOpen(void* rpc_handle, byte* pszFileName, byte* pszMode, void** pphContext)
        {
            uint connection = AcceptConnection(rpc_handle);
            if (connection != 0U)
                return connection;
            _iobuf* file = fopen((sbyte*)pszFileName, (sbyte*)pszMode);
            return file != null ? OpenContext(1, (int)file, pphContext) : GetLastError();
        }

        // Finds the first file that matches into pFindData (a WIN32_FIND_DATA), and the find into a
        // context of type 2 that holds the find handle at +4.
        internal static unsafe uint RemoteBoardFindFirst(void* rpc_handle, byte* pszPath, byte* pFindData, void** pphContext)
        {
            uint connection = AcceptConnection(rpc_handle);
            if (connection != 0U)
                return connection;
            void* hFind = FindFirstFileA((sbyte*)pszPath, pFindData);
            return (int)hFind != -1 ? OpenContext(2, (int)hFind, pphContext) : GetLastError();
        }

        internal static unsafe uint OpenContext(int type, int handle, void** pphContext)
        {
            void* context = MIDL_user_allocate(8U);
            *(int*)context = type;
            *(int*)((int)context + 4) = handle;
            *(int*)pphContext = (int)context;
            return 0;
        }
    }
}
