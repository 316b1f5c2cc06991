/*
 * Small helpers pick the later or earlier of two times, test inclusive range membership, and
 * measure how many minutes two time ranges share.
 */
using System;

namespace MeltaTor
{
    public static class DateTimeUtils
    {
        public static DateTime Max(DateTime d1, DateTime d2)
        {
            return d1 > d2 ? d1 : d2;
        }

        public static DateTime Min(DateTime d1, DateTime d2)
        {
            return d1 < d2 ? d1 : d2;
        }

        public static bool Between(DateTime d, DateTime first, DateTime last)
        {
            return d >= first && d <= last;
        }

        public static int TimeOverlap(DateTime t1, DateTime t2, DateTime r1, DateTime r2)
        {
            // 8:00–10:00 and 9:30–11:00 give 30; ranges that do not overlap give the gap as a
            // negative number.
            return (int)Min(t2, r2).Subtract(Max(t1, r1)).TotalMinutes;
        }
    }
}
