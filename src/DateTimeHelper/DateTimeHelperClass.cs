/*
 * Converts between DateTime values and whole seconds counted from 1970-01-01 00:00:00, with the
 * epoch built without any time zone kind.
 */
using System;

namespace DateTimeHelper
{
    class DateTimeHelperClass
    {
        public static DateTime FromUnixSec2DateTime(long timestamp)
        {
            DateTime converted = new DateTime(1970, 1, 1, 0, 0, 0);
            // For example, 86400 yields 1970-01-02 00:00:00.
            return converted.AddSeconds((double)timestamp);
        }

        public static long FromDateTime2UnixSec(DateTime date)
        {
            DateTime converted = new DateTime(1970, 1, 1, 0, 0, 0);
            return (uint)(date - converted).TotalSeconds;
        }
    }
}
