/*
 * Runs Module1.Main as a service on a background task and captures console output to read its
 * state reports. Main is then stopped either through the console control handler or through
 * ServiceCtrl. Start must return before any call that expects a running service. Each run ends
 * with a stop, so the task finishes within the test.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DocTransportNET.Tests
{
    public unsafe class ServiceTests
    {
        StringWriter text;
        TextWriter output;

        // Main on its own thread, once it has reported running.
        Task<int> Start()
        {
            // A fresh writer on each start keeps a second run from matching the first run's
            // SERVICE_RUNNING.
            output = TextWriter.Synchronized(text = new StringWriter());
            Console.SetOut(output);
            Task<int> service = Task.Run(Module1.Main);
            // The wait lasts up to 10 seconds, and the test fails if Main never reports running.
            Assert.True(SpinWait.SpinUntil(() => Output().Contains("SERVICE_RUNNING"), 10000));
            return service;
        }

        static int Stopped(Task<int> service)
        {
            // Waits up to 10 seconds for Main to return, then yields its exit code.
            Assert.True(service.Wait(10000));
            return service.Result;
        }

        string Output()
        {
            // Locking the synchronized wrapper keeps this read from racing Main's writes.
            lock (output)
                return text.ToString();
        }

        [Fact]
        public void StartsAndStopsThroughTheConsoleHandlerAndTheServiceControl()
        {
            Task<int> service = Start();
            Assert.Equal(0U, Module1.AcceptConnection(null));
            // Console event 0 is handled, returning 1, and Main exits with 0.
            Assert.Equal(1, Module1.MyConsoleCtrlHandler(0U));
            Assert.Equal(0, Stopped(service));
            Assert.Contains("SERVICE_STOPPED", Output());
            // After the stop, remoteBoardQueueDelete returns 1115, not 0.
            Assert.Equal(1115U, Module1.remoteBoardQueueDelete(null, 1, null));

            service = Start();
            Module1.ServiceCtrl(1U);
            Assert.Equal(0, Stopped(service));
            // Control 1 stops Main, which reports stop pending with checkpoint 1 before reporting
            // stopped.
            Assert.Contains("SERVICE_STOP_PENDING (exit code 0, checkpoint 1", Output());
            Assert.Contains("SERVICE_STOPPED", Output());
        }

        [Fact]
        public void AControlOtherThanStopLeavesItRunning()
        {
            Task<int> service = Start();
            // Neither control 4 nor console event 2 stops Main, and the handler returns 0 for
            // event 2. The 300 ms wait shows Main is still running.
            Module1.ServiceCtrl(4U);
            Assert.Equal(0, Module1.MyConsoleCtrlHandler(2U));
            Assert.False(service.Wait(300));
            Assert.Equal(0U, Module1.AcceptConnection(null));
            Module1.ServiceCtrl(1U);
            Assert.Equal(0, Stopped(service));
        }
    }
}
