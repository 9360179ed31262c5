/*
 * Holds a date and time as eight 16-bit fields, in Win32 SYSTEMTIME field order.
 */
namespace ZalroDex.Common.Utilities
{
    public struct _SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }
}
