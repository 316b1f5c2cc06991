/*
 * Converts between Gregorian dates and Shamsi (Persian calendar) dates written as zero-padded
 * yyyy/MM/dd text, the layout the invoices keep in DateStr, so that dates compare correctly as
 * text.
 */
using System;
using System.Globalization;

namespace MeltaTor
{
    public static class PersianDate
    {
        static readonly PersianCalendar Calendar = new PersianCalendar();

        /// <summary>
        /// تاریخ شمسی، مثلا 1403/01/05
        /// </summary>
        public static string MiladyToShamsi(DateTime date)
        {
            return $"{Calendar.GetYear(date):0000}/{Calendar.GetMonth(date):00}/{Calendar.GetDayOfMonth(date):00}";
        }

        /// <summary>
        /// تاریخ شمسی با نقطه، مثلا 1403.01.05
        /// </summary>
        public static string MiladyToShamsiDot(DateTime date)
        {
            return MiladyToShamsi(date).Replace('/', '.');
        }

        /// <summary>
        /// The Shamsi date, a space and the time, e.g. 1403/01/05 14:30:00.
        /// </summary>
        public static string ToPersian(DateTime date)
        {
            return MiladyToShamsi(date) + " " + date.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a Shamsi yyyy/MM/dd date (dots or dashes also part it); text that is not such a
        /// date gives null.
        /// </summary>
        public static DateTime? ToGregorianDate(string shamsi)
        {
            try
            {
                var parts = shamsi.Trim().Split('/', '.', '-');
                return Calendar.ToDateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), 0, 0, 0, 0);
            }
            catch
            {
                return null;
            }
        }
    }
}
