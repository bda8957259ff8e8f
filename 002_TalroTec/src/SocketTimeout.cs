/*
 * Checks whether a TCP connection to a host and port can be opened within a number of seconds,
 * returns the socket's connected state and then closes the socket. Both entry points take a shared
 * lock, set a static seconds counter and start a one-second timer whose callback counts that
 * counter down. execASYNC waits once for the connection, while execByTimer keeps retrying failed
 * connects until the counter runs out.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace TalroTec
{
    public class SocketTimeout
    {
        private static Timer tmr;
        private static TimerCallback tmrCbk;
        /// <summary>
        /// Holds the seconds left. The caller writes it under the lock, but the timer thread
        /// decrements it without the lock, which is why it is volatile.
        /// </summary>
        private static volatile int connectTimeout;
        /// <summary>
        /// Makes the two entry points run one at a time, because they share the static timer and
        /// counter.
        /// </summary>
        private static readonly object tmrLock = new object();

        public static bool execASYNC(string IPHost, int port, int timeOut)
        {
            lock (tmrLock)
            {
                connectTimeout = timeOut;
                tmrCbk = new TimerCallback(timer);
                tmr = new Timer(tmrCbk);
                tmr.Change(1000, 1000);

                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    IAsyncResult result = socket.BeginConnect(IPHost, port, null, null);
                    // Blocks for at most timeOut seconds, so a timeOut of 3 waits up to 3000 ms.
                    // On expiry the method throws an ApplicationException instead of returning
                    // false.
                    bool success = result.AsyncWaitHandle.WaitOne(timeOut*1000, true);

                    if (!success)
                    {
                        socket.Close();
                        throw new ApplicationException("Failed to connect server.");
                    }
                    return socket.Connected;
                }
                finally
                {
                    socket.Close();
                    tmr.Dispose();
                }   
            }
        }
        public static bool execByTimer(string IPHost, int port, int timeOut)
        {
            lock (tmrLock)
            {
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    // 設定連線逾時的計數與update timer ticker
                    connectTimeout = timeOut;
                    tmrCbk = new TimerCallback(timer);
                    tmr = new Timer(tmrCbk);
                    tmr.Change(1000, 1000);

                    // Ends once the timer has counted the seconds down. With a timeOut of 5 and
                    // two ticks gone, connectTimeout is 3, so the next wait lasts at most 3000 ms.
                    while (connectTimeout > 0)
                    {
                        try
                        {
                            IAsyncResult result = socket.BeginConnect(IPHost, port, null, null);
                            if (!result.AsyncWaitHandle.WaitOne(connectTimeout * 1000, true))
                            {
                                break;
                            }
                            // Raises a SocketException if the connect failed. The exception is
                            // logged below, and the loop retries while seconds remain.
                            socket.EndConnect(result);
                            break;
                        }
                        catch (SocketException ex)
                        {
                            Console.WriteLine(ex.ErrorCode + ": " + ex.Message);
                        }
                    }
              
                    return socket.Connected;
                }
                finally
                {
                    socket.Close();
                    tmr.Dispose();
                }
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread every second. Its state argument is the timer itself,
        /// because the timer was built with the single-argument constructor.
        /// </summary>
        private static void timer(object state)
        {
            System.Console.WriteLine(connectTimeout);
            connectTimeout--;
            if (connectTimeout <= 0)
            {
                Timer stateTimer = (Timer)state;
                stateTimer.Dispose();
            }
        }

    }
}
