namespace ZalroDex.Common.netfx.System
{
    /// <summary>
    /// Unix time in whole seconds. ToEpochTime does not convert: callers pass UTC times.
    /// </summary>
    public static class EpochTime
    {
        private static readonly global::System.DateTime Epoch = new global::System.DateTime(1970, 1, 1, 0, 0, 0, global::System.DateTimeKind.Utc);

        public static long ToEpochTime(this global::System.DateTime dateTime)
        {
            return (long)(dateTime - Epoch).TotalSeconds;
        }

        public static global::System.DateTime ToDateTimeFromEpoch(this long epochTime)
        {
            return Epoch.AddSeconds(epochTime);
        }
    }
}
