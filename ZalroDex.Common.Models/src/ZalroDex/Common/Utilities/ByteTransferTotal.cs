using System.Threading;

namespace ZalroDex.Common.Utilities
{
    /// <summary>
    /// Process-wide totals of the bytes received from the APIs and of the API calls made.
    /// </summary>
    public static class ByteTransferTotal
    {
        private static long _totalBytesTransferred;
        private static int _totalApiAccessCount;

        public static long TotalBytesTransferred => Interlocked.Read(ref _totalBytesTransferred);

        public static int TotalApiAccessCount => Volatile.Read(ref _totalApiAccessCount);

        public static void AddBytes(long bytes, int apiCalls)
        {
            Interlocked.Add(ref _totalBytesTransferred, bytes);
            Interlocked.Add(ref _totalApiAccessCount, apiCalls);
        }

        public static void Reset()
        {
            Interlocked.Exchange(ref _totalBytesTransferred, 0);
            Interlocked.Exchange(ref _totalApiAccessCount, 0);
        }
    }
}
