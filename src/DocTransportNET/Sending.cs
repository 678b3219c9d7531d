/*
 * Supports outbound sending: it queues notification records, switches sending on and off through
 * one event, and keeps per-queue counters split by capability bits. It also hands out queued items
 * that fit a channel, maps modem speeds to codes and checks channel reservations. Suspension state
 * lives only in g_hSendingEvent, which IsSendingSuspended polls without waiting. A SendQueue owns
 * a critical section at offset 28 that InitSendQueue creates and DestroySendQueue deletes.
 * GetSendItemForChannel can return with the list mutex still held and passes the duty to release
 * it back through fReleaseSem.
 */
using System;
using System.Runtime.InteropServices;

namespace DocTransportNET
{
    internal partial class Module1
    {
        /// <summary>
        /// Builds a zero-filled 1748-byte record, fills bounded fields and appends it to
        /// g_pVMNotifyQueue. It returns -10 if the record cannot be allocated and -11 if the write
        /// fails, in which case the record is freed here. On success it is not freed, so the queue
        /// keeps it.
        /// </summary>
        internal static unsafe int ScheduleVMNotify([In] sbyte* pszNotifyData, [In] sbyte* pszUserID, [In] sbyte* pszFaxGUID)
        {
            _send_info* psi = (_send_info*)calloc(1U, 1748U);
            if (psi == null)
            {
                return -10;
            }
            // Notify data at offset 0 keeps at most 119 characters, the user ID at 256 at most 21
            // and the GUID at 1682 at most 64, each with a forced terminator; the _time32
            // timestamp goes at offset 982.
            _ = lstrcpynA((sbyte*)psi, pszNotifyData, 0x78);
            *((sbyte*)psi + 119) = 0;
            _send_info* pUser = (_send_info*)((byte*)psi + 256);
            _ = lstrcpynA((sbyte*)pUser, pszUserID, 22);
            *((sbyte*)pUser + 21) = 0;
            *(int*)((byte*)psi + 982) = _time32(null);
            _send_info* pGuid = (_send_info*)((byte*)psi + 1682);
            _ = lstrcpynA((sbyte*)pGuid, pszFaxGUID, 0x41);
            *((sbyte*)pGuid + 64) = 0;
            int result = listWriteQueue(g_pVMNotifyQueue, psi, null);
            if (result != 0)
            {
                free(psi);
                result = -11;
            }
            return result;
        }

        /// <summary>
        /// Returns false when the string has no buffer or the prefix is null. Otherwise only the
        /// first strlen(prefix) characters are compared, so an empty prefix always matches and a
        /// string shorter than the prefix does not.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool StringStartsWith([In] AnsiString* c, [In] sbyte* pszStr, [MarshalAs(UnmanagedType.U1)] bool bCaseSensitive)
        {
            if (*(int*)c == 0 || pszStr == null)
            {
                return false;
            }
            int num;
            if (bCaseSensitive)
            {
                num = strncmp((sbyte*)*(int*)c, pszStr, (uint)lstrlenA(pszStr));
            }
            else
            {
                num = _strnicmp((sbyte*)*(int*)c, pszStr, (uint)lstrlenA(pszStr));
            }
            return num == 0;
        }

        /// <summary>
        /// Stores a new unowned mutex at offset 12; DeinitTableDesc closes it and zeroes the field,
        /// so a second deinit does nothing.
        /// </summary>
        internal static unsafe void InitTableDesc(TABLEDESC* pTD)
        {
            *(int*)((byte*)pTD + 12L) = (int)CreateMutexA(null, 0, null);
        }

        internal static unsafe void DeinitTableDesc(TABLEDESC* pTD)
        {
            uint hMutex = *(uint*)((byte*)pTD + 12L);
            if (hMutex != 0U)
            {
                CloseHandle((void*)hMutex);
                *(int*)((byte*)pTD + 12L) = 0;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool SuspendSending()
        {
            bool result = false;
            // The event at g_hSendingEvent is signaled while sending is allowed. Returns true only when the
            // state actually changed.
            if (!IsSendingSuspended())
            {
                _ = ResetEvent(g_hSendingEvent);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Counterpart of SuspendSending: signals the event only when sending is currently
        /// suspended, and returns true only for that change.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool ResumeSending()
        {
            bool result = false;
            if (IsSendingSuspended())
            {
                _ = SetEvent(g_hSendingEvent);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A zero timeout makes this a poll; any result other than 0, including a wait failure,
        /// counts as suspended.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsSendingSuspended()
        {
            return WaitForSingleObject(g_hSendingEvent, 0U) != 0;
        }

        /// <summary>
        /// For example, 2 minutes gives 2 × 600000000 = 1200000000 ticks.
        /// </summary>
        internal static unsafe RFTimeSpan* InitTimeSpanFromMinutes(RFTimeSpan* c, double minutes)
        {
            _ = InitTimeSpan(c, 0.0, 0.0, minutes, 0.0, 0.0);
            return c;
        }

        /// <summary>
        /// InitSendQueue runs on the destination first, giving it its own critical section at
        /// offset 28. Only the seven ints at offsets 0 to 24 are copied from rhs; the lock is not
        /// copied.
        /// </summary>
        internal static unsafe SendQueue* AssignSendQueue(SendQueue* c, SendQueue* rhs)
        {
            InitSendQueue(c);
            *(int*)((byte*)c + 4L) = *(int*)((byte*)rhs + 4L);
            *(int*)((byte*)c + 8L) = *(int*)((byte*)rhs + 8L);
            *(int*)c = *(int*)rhs;
            *(int*)((byte*)c + 12L) = *(int*)((byte*)rhs + 12L);
            *(int*)((byte*)c + 16L) = *(int*)((byte*)rhs + 16L);
            *(int*)((byte*)c + 20L) = *(int*)((byte*)rhs + 20L);
            *(int*)((byte*)c + 24L) = *(int*)((byte*)rhs + 24L);
            return c;
        }

        /// <summary>
        /// Zeroes the counters and pointers and creates the critical section; each call needs a
        /// matching DestroySendQueue.
        /// </summary>
        internal static unsafe void InitSendQueue(SendQueue* c)
        {
            *(int*)((byte*)c + 4L) = 0;
            *(int*)((byte*)c + 8L) = 0;
            *(int*)c = 0;
            InitializeCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)c + 28L));
            *(int*)((byte*)c + 24L) = 0;
            *(int*)((byte*)c + 12L) = 0;
            *(int*)((byte*)c + 16L) = 0;
            *(int*)((byte*)c + 20L) = 0;
        }

        internal static unsafe void DestroySendQueue(SendQueue* c)
        {
            DeleteCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)c + 28L));
        }

        internal static unsafe void NotifyQueueServer(SendQueue* c, sbyte* pszQueueServerName, [In] _send_info* psi, int pagesBack)
        {
        }

        /// <summary>
        /// Bit 1 of sCanDo selects the count at offset 12 and bit 2 the count at offset 16. With
        /// sCanDo 3 and counts 4 and 2 the result is 6, and sCanDo 0 gives 0.
        /// </summary>
        internal static unsafe uint GetSendQueueCount(SendQueue* c, [In] short sCanDo)
        {
            uint num = 0U;
            if ((sCanDo & 1) != 0)
            {
                num = *(uint*)((byte*)c + 12L);
            }
            if ((sCanDo & 2) != 0)
            {
                num = *(uint*)((byte*)c + 16L) + num;
            }
            return num;
        }

        /// <summary>
        /// The count at offset 20 moves only for legacy items that also have bit 1, so it stays
        /// within the offset-12 count as long as increments and decrements use the same arguments.
        /// </summary>
        internal static unsafe void IncrementSendQueueCount(SendQueue* c, [In] short sCanDo, [MarshalAs(UnmanagedType.U1)] bool bLegacy)
        {
            bool flag = (sCanDo & 1) != 0;
            if (flag)
            {
                *(int*)((byte*)c + 12L) = *(int*)((byte*)c + 12L) + 1;
            }
            if ((sCanDo & 2) != 0)
            {
                *(int*)((byte*)c + 16L) = *(int*)((byte*)c + 16L) + 1;
            }
            if (bLegacy && flag)
            {
                *(int*)((byte*)c + 20L) = *(int*)((byte*)c + 20L) + 1;
            }
        }

        /// <summary>
        /// Must be called with the same sCanDo and bLegacy as the matching increment, or the three
        /// counts drift apart.
        /// </summary>
        internal static unsafe void DecrementSendQueueCount(SendQueue* c, [In] short sCanDo, [MarshalAs(UnmanagedType.U1)] bool bLegacy)
        {
            bool flag = (sCanDo & 1) != 0;
            if (flag)
            {
                *(int*)((byte*)c + 12L) = *(int*)((byte*)c + 12L) + -1;
            }
            if ((sCanDo & 2) != 0)
            {
                *(int*)((byte*)c + 16L) = *(int*)((byte*)c + 16L) + -1;
            }
            if (bLegacy && flag)
            {
                *(int*)((byte*)c + 20L) = *(int*)((byte*)c + 20L) + -1;
            }
        }

        internal static unsafe void FlushSendQueue(SendQueue* qSend)
        {
        }

        /// <summary>
        /// Supported rates from 2400 to 33600 in steps of 2400 map to codes 11 through 24, so 14400
        /// gives 16; any other rate gives 0.
        /// </summary>
        internal static byte GetModemSpeedCode(uint ulRate)
        {
            byte result = 0;
            if (ulRate <= 19200U)
            {
                switch (ulRate)
                {
                    case 2400U:
                        result = 11;
                        break;
                    case 4800U:
                        result = 12;
                        break;
                    case 7200U:
                        result = 13;
                        break;
                    case 9600U:
                        result = 14;
                        break;
                    case 12000U:
                        result = 15;
                        break;
                    case 14400U:
                        result = 16;
                        break;
                    default:
                        switch (ulRate)
                        {
                            case 16800U:
                                result = 17;
                                break;
                            case 19200U:
                                result = 18;
                                break;
                        }
                        break;
                }
            }
            else
            {
                switch (ulRate)
                {
                    case 21600U:
                        result = 19;
                        break;
                    case 24000U:
                        result = 20;
                        break;
                    case 26400U:
                        result = 21;
                        break;
                    case 28800U:
                        result = 22;
                        break;
                    case 31200U:
                        result = 23;
                        break;
                    default:
                        if (ulRate == 33600U)
                        {
                            result = 24;
                        }
                        break;
                }
            }
            return result;
        }

        internal static unsafe void MarkServerDown([In] sbyte* pszDestServer, [In] ushort usProtocol, [In] sbyte* pszReason, [MarshalAs(UnmanagedType.U1)] bool bPermDisable, uint ulDisableReason, [In] sbyte* pszMLAcct)
        {
            // The result of MarkServerDownUpdate is discarded; the bool is passed as 1 or 0 and
            // the last argument is fixed at 0.
            _ = MarkServerDownUpdate(pszDestServer, usProtocol, pszReason, (bPermDisable ? 1 : 0), ulDisableReason, pszMLAcct, 0);
        }

        internal static void DisableDialingRule(uint ulDialingRuleID)
        {
            _ = LCRDisableDialingRule(ulDialingRuleID);
        }

        internal static unsafe void DisableP2PDialingRules(uint ulDialingRuleID, [In] sbyte* pszReason)
        {
            _ = LCRDisableP2PDialingRules(ulDialingRuleID, pszReason);
        }

        /// <summary>
        /// Waits up to 30 seconds for the list mutex at offset 20, and on timeout sets *fReleaseSem
        /// to 0 and returns null. Otherwise it removes and returns the first item whose channel
        /// range fits. If *fReleaseSem came in nonzero the mutex is released here; if it came in 0
        /// the mutex stays held and *fReleaseSem is set to 1 so the caller releases it.
        /// </summary>
        internal static unsafe void* GetSendItemForChannel(listElement* list, [In] ushort usChannel, int* fReleaseSem)
        {
            if (WaitForSingleObject((void*)*(int*)((byte*)list + 20L), 30000U) != 0U)
            {
                *fReleaseSem = 0;
                return null;
            }
            void* result = null;
            listElement* next = *(listElement**)((byte*)list + 4L);
            while (next != null)
            {
                void* data = *(void**)((byte*)next + 16L);
                ushort usStart = *(ushort*)((byte*)data + 278L);
                // A start channel of 0 at offset 278 accepts any channel. Otherwise the channel
                // must lie in the inclusive range ending at offset 280, so a range of 3 to 6 takes
                // channel 5 but not 7.
                if (usStart == 0 || ((usChannel >= usStart) && (usChannel <= *(ushort*)((byte*)data + 280L))))
                {
                    result = data;
                    internal_remove(list, next);
                    break;
                }
                next = *(listElement**)((byte*)next + 4L);
            }
            if (*fReleaseSem != 0)
            {
                _ = ReleaseMutex((void*)*(int*)((byte*)list + 20L));
            }
            else
            {
                *fReleaseSem = 1;
            }
            return result;
        }

        /// <summary>
        /// All four conditions must hold: a reservation exists, its expiration is not before the
        /// current UTC time, and it covers at least sActiveChannels channels and
        /// g_NumOEMFoIPChannels OEM channels.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool HasValidChannelsReservation(ChannelsReservationCache channelsReservationCache, [In] short sActiveChannels)
        {
            if (!channelsReservationCache.HasReservation)
            {
                return false;
            }
            ChannelsReservation reservation = channelsReservationCache.GetReservation();
            DateTime utcNow = DateTime.UtcNow;
            return reservation.Response.Expiration >= utcNow && reservation.Request.Channels >= sActiveChannels && reservation.Request.OemChannels >= g_NumOEMFoIPChannels;
        }

        internal static unsafe int TransportsCheckStatusByGuid([In] sbyte* pszFaxGuid, [In] sbyte* pszUserID, [In] pipe_resultdata* pserverres)
        {
            // Forwards to CheckStatus with 0 as its first argument alongside the GUID.
            return CheckStatus(0, pszFaxGuid, pszUserID, pserverres);
        }

        internal static unsafe int TransportIntraSendRcvData(pipe_cmddata* cc, pipe_resultdata* ServerResults, sbyte* pszPhoneNum, sbyte* pszIPKname, sbyte* pszSourceServer, sbyte* pszSourceCSID)
        {
            // Returns 0 without using its arguments.
            return 0;
        }

        internal static unsafe sbyte* CopyString256(Chars256* szDst, [In] sbyte* pszSrc)
        {
            // uint.MaxValue is _TRUNCATE, so a longer source is cut to fit; a 300-character source
            // becomes 255 characters plus a terminator.
            _ = strncpy_s((sbyte*)szDst, 256U, pszSrc, uint.MaxValue);
            return (sbyte*)szDst;
        }

        internal static unsafe sbyte* CopyString350(Chars350* szDst, [In] sbyte* pszSrc)
        {
            // Same truncating copy, into a 350-byte buffer.
            _ = strncpy_s((sbyte*)szDst, 350U, pszSrc, uint.MaxValue);
            return (sbyte*)szDst;
        }

        /// <summary>
        /// Runs at shutdown through RegisterExitHandler. Items are reported before being freed, so
        /// the report still sees them.
        /// </summary>
        internal static void ReportAndFreeAll()
        {
            ReportQueuedItems();
            FreeQueuedItems();
        }
    }
}
