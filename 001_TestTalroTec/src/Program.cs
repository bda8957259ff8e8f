/*
 * NUnit fixture that checks SocketTimeout's two connect-with-timeout calls, execASYNC and
 * execByTimer, against a local TcpListener opened once for all tests. Open ports must yield true
 * and ports with no listener must yield false. A full accept queue must end in timeout. Two calls
 * running at once must each wait out their own time limit.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using NUnit.Framework;

using TalroTec;

namespace Test_TalroTec
{
    [TestFixture]
    class Program
    {
        // 裝置 10.10.100.219 的替身: 本機 TcpListener, 位址由 TALROTEC_HOST 設定
        private static string host = Environment.GetEnvironmentVariable("TALROTEC_HOST") ?? "127.0.0.1";
        private TcpListener device;

        static void Main(string[] args)
        {
        }

        [OneTimeSetUp]
        public void startDevice()
        {
            // The tests reach this fixed port through host, so they pass only if TALROTEC_HOST,
            // when set, points at this loopback listener.
            device = new TcpListener(IPAddress.Loopback, 6050);
            device.Start();
        }

        [OneTimeTearDown]
        public void stopDevice()
        {
            // Stopping frees port 6050 after the last test in the fixture.
            device.Stop();
        }

        [Test]
        public void testTalroTecASYNC()
        {
            Assert.AreEqual(true, SocketTimeout.execASYNC(host, 6050, 20));
        }

        [Test]
        public void testTalroTecByTimer()
        {
            Assert.AreEqual(true, SocketTimeout.execByTimer(host, 6050, 10));
        }

        [Test]
        public void testTalroTecRefused()
        {
            Assert.AreEqual(false, SocketTimeout.execASYNC(host, 6051, 1));
            Assert.AreEqual(false, SocketTimeout.execByTimer(host, 6051, 1));
        }

        [Test]
        public void testTalroTecConcurrent()
        {
            // 兩個同時的呼叫各自倒數完整的逾時
            double otherSeconds = 0;
            // otherSeconds is written on this thread and read only after Join, which makes the
            // write visible.
            Thread other = new Thread(() => { Stopwatch w = Stopwatch.StartNew(); SocketTimeout.execByTimer(host, 6051, 2); otherSeconds = w.Elapsed.TotalSeconds; });
            other.Start();
            Stopwatch watch = Stopwatch.StartNew();
            SocketTimeout.execByTimer(host, 6051, 2);
            other.Join();
            // With a limit of 2, each call must take at least 1.5 s, so one call's timer must not
            // cut the other short.
            Assert.GreaterOrEqual(watch.Elapsed.TotalSeconds, 1.5);
            Assert.GreaterOrEqual(otherSeconds, 1.5);
        }

        [Test, Timeout(10000)]
        public void testTalroTecTimeout()
        {
            // backlog 0 且已有一個未 accept 的連線, 下一個連線會卡住
            using TcpListener full = new TcpListener(IPAddress.Loopback, 0);
            full.Start(0);
            int port = ((IPEndPoint)full.LocalEndpoint).Port;
            using (TcpClient waiting = new TcpClient())
            {
                waiting.Connect(IPAddress.Loopback, port);
                // On the same timeout, execASYNC must throw ApplicationException while execByTimer
                // must return false.
                Assert.Throws<ApplicationException>(() => SocketTimeout.execASYNC(host, port, 1));
                Assert.AreEqual(false, SocketTimeout.execByTimer(host, port, 1));
            }
        }
    }
}
