using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace DocTransportNET
{
    internal partial class Module1
    {
        internal static unsafe void* hEventDone;
        internal static unsafe void* g_hSendingEvent;
        internal static unsafe listElement* g_pVMNotifyQueue;
        internal static unsafe listElement* g_pSendQueue;
        internal static unsafe SendQueue* g_qSend;
        internal static unsafe sbyte* g_pszCallingCards;
        internal static unsafe void* g_hCallingCardMutex;
        internal static uint g_ulCachedState = uint.MaxValue;
        internal static short g_NumOEMFoIPChannels;

        internal static unsafe int Main()
        {
            InitService();
            RegisterExitHandler();
            Console.CancelKeyPress += (sender, e) => e.Cancel = MyConsoleCtrlHandler((uint)e.SpecialKey) != 0;
            using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
            {
                context.Cancel = true;
                ServiceCtrl(1U);
            });
            ReportStatusToSCMgr(4U, 0U, 0U, 0U);
            WaitForSingleObject(hEventDone, uint.MaxValue);
            ReportStatusToSCMgr(3U, 0U, 2U, 15000U);
            DeinitCallingCardTable();
            ReportStatusToSCMgr(1U, 0U, 0U, 0U);
            return 0;
        }

        // What the service sets up before it reports running: the stop event, the sending event
        // (signalled: sending allowed), the queues and the calling card table.
        internal static unsafe void InitService()
        {
            hEventDone = CreateEventA(null, 1, 0, null);
            g_hSendingEvent = CreateEventA(null, 1, 1, null);
            g_pVMNotifyQueue = (listElement*)calloc(1U, 24U);
            *(int*)((int)g_pVMNotifyQueue + 20) = (int)CreateMutexA(null, 0, null);
            g_pSendQueue = (listElement*)calloc(1U, 24U);
            *(int*)((int)g_pSendQueue + 20) = (int)CreateMutexA(null, 0, null);
            g_qSend = (SendQueue*)calloc(1U, 52U);
            InitSendQueue(g_qSend);
            InitCallingCardTable();
        }

        internal static unsafe int ReportStatusToSCMgr(uint dwCurrentState, uint dwWin32ExitCode, uint dwCheckPoint, uint dwWaitHint)
        {
            uint* status = stackalloc uint[7];
            status[1] = dwCurrentState;
            status[3] = dwWin32ExitCode;
            status[5] = dwCheckPoint;
            status[6] = dwWaitHint;
            return SetServiceStatus(null, status);
        }

        // The path names a key under HKEY_LOCAL_MACHINE and, after its last backslash, the value.
        internal static unsafe int regGetValue(sbyte* pszRegPath, void* pValue, uint dwLen, uint dwType)
        {
            int L = lstrlenA(pszRegPath);
            sbyte* pszKey = (sbyte*)calloc(1U, (uint)L + 1U);
            RF_STRCPY(pszKey, pszRegPath, L + 1);
            sbyte* pszName = (sbyte*)((int)pszKey + L);
            while (pszName > pszKey && *pszName != 92)
                pszName--;
            *pszName = 0;
            HKEY__* hKey;
            uint dwStored = 0;
            int result = RegOpenKeyExA(HKEY_LOCAL_MACHINE, pszKey, 0U, 0x20019U, &hKey);
            if (result == 0)
            {
                result = RegQueryValueExA(hKey, pszName + 1, null, &dwStored, (byte*)pValue, &dwLen);
                if (result == 0 && dwStored != dwType)
                    result = 13;
                RegCloseKey(hKey);
            }
            free(pszKey);
            return result;
        }

        internal static unsafe void ReadCallingCardTable()
        {
            if (WaitForSingleObject(g_hCallingCardMutex, uint.MaxValue) != 0U)
                return;
            free(g_pszCallingCards);
            g_pszCallingCards = null;
            HKEY__* hKey;
            uint dwLen = 0;
            fixed (byte* pszKey = "Software\\DocTransportNET\0"u8, pszName = "CallingCards\0"u8)
            {
                if (RegOpenKeyExA(HKEY_LOCAL_MACHINE, (sbyte*)pszKey, 0U, 0x20019U, &hKey) == 0)
                {
                    if (RegQueryValueExA(hKey, (sbyte*)pszName, null, null, null, &dwLen) == 0)
                    {
                        g_pszCallingCards = (sbyte*)calloc(1U, dwLen + 1U);
                        RegQueryValueExA(hKey, (sbyte*)pszName, null, null, (byte*)g_pszCallingCards, &dwLen);
                    }
                    RegCloseKey(hKey);
                }
            }
            ReleaseMutex(g_hCallingCardMutex);
        }

        // The file's version: its numbers at +588..+594, and its version string in the block at +596.
        internal static unsafe void ReadFileVersion(CFileVersion* c, sbyte* pszPath)
        {
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(new string(pszPath));
            *(short*)((int)c + 588) = (short)info.FileMajorPart;
            *(short*)((int)c + 590) = (short)info.FileMinorPart;
            *(short*)((int)c + 592) = (short)info.FileBuildPart;
            *(short*)((int)c + 594) = (short)info.FilePrivatePart;
            byte[] version = Encoding.Default.GetBytes(info.FileVersion + "\0");
            void* block = calloc(1U, (uint)version.Length);
            Marshal.Copy(version, 0, (IntPtr)block, version.Length);
            *(int*)((int)c + 596) = (int)block;
            *(int*)((int)c + 600) = version.Length;
        }

        // The setting that GetCachedState reads once; ReadStateActive reads it again each time.
        internal static unsafe int ReadState()
        {
            uint dwValue = 0;
            fixed (byte* pszPath = "Software\\DocTransportNET\\State\0"u8)
                regGetNumber((sbyte*)pszPath, &dwValue);
            return (int)dwValue;
        }

        internal static byte ReadStateActive()
        {
            return (byte)(ReadState() != 0 ? 1 : 0);
        }

        internal static unsafe int _atexit_m(delegate*<void> func)
        {
            IntPtr f = (IntPtr)func;
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => ((delegate*<void>)f)();
            return 0;
        }

        // Reports each item that the module's queues still hold.
        internal static unsafe void ReportQueuedItems()
        {
            foreach (listElement* list in new[] { g_pVMNotifyQueue, g_pSendQueue })
            {
                for (listElement* e = list != null ? *(listElement**)((int)list + 4) : null; e != null; e = *(listElement**)((int)e + 4))
                {
                    int psi = (int)*(void**)((int)e + 16);
                    Console.WriteLine("Still queued: {0} {1} {2}", *(int*)e, new string((sbyte*)(psi + 256)), new string((sbyte*)(psi + 1682)));
                }
            }
        }

        internal static unsafe void FreeQueuedItems()
        {
            foreach (listElement* list in new[] { g_pVMNotifyQueue, g_pSendQueue })
            {
                while (list != null && *(listElement**)((int)list + 4) != null)
                {
                    listElement* e = *(listElement**)((int)list + 4);
                    free(*(void**)((int)e + 16));
                    internal_remove(list, e);
                }
            }
        }
    }
}
