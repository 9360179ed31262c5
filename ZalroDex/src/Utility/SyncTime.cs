using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using ZalroDex.Common.Utilities;

namespace ZalroDex.Utility
{
    /// <summary>
    /// Sets the computer's clock from a network time server (SNTP), so that the menu's clock and
    /// its time-based displays stay right on machines that are never touched.
    /// </summary>
    public static class SyncTime
    {
        /// <summary>
        /// The time server asked; a host name, resolved at each call.
        /// </summary>
        public static string TimeServer { get; set; } = "time.windows.com";

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetSystemTime(ref _SYSTEMTIME systemTime);

        /// <summary>
        /// Reads the time from the time server and sets the system clock (UTC) to it. Needs the
        /// right to change the system time; a failure throws.
        /// </summary>
        public static void Synchronize()
        {
            var utcNow = GetNetworkTime();
            var systemTime = new _SYSTEMTIME
            {
                wYear = (ushort)utcNow.Year,
                wMonth = (ushort)utcNow.Month,
                wDayOfWeek = (ushort)utcNow.DayOfWeek,
                wDay = (ushort)utcNow.Day,
                wHour = (ushort)utcNow.Hour,
                wMinute = (ushort)utcNow.Minute,
                wSecond = (ushort)utcNow.Second,
                wMilliseconds = (ushort)utcNow.Millisecond
            };
            if (!SetSystemTime(ref systemTime))
            {
                throw new InvalidOperationException("The system time could not be set (error " + Marshal.GetLastWin32Error() + ")");
            }
        }

        /// <summary>
        /// One SNTP request (version 3, client mode); the answer's transmit time stamp is the UTC
        /// time, counted in seconds and 2^-32 fractions since 1 January 1900.
        /// </summary>
        private static DateTime GetNetworkTime()
        {
            var ntpData = new byte[48];
            ntpData[0] = 0x1B;
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.ReceiveTimeout = 5000;
                socket.Connect(new IPEndPoint(Dns.GetHostAddresses(TimeServer)[0], 123));
                socket.Send(ntpData);
                socket.Receive(ntpData);
            }

            ulong seconds = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
            ulong fraction = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];
            var milliseconds = seconds * 1000 + fraction * 1000 / 0x100000000UL;
            return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds);
        }
    }
}
