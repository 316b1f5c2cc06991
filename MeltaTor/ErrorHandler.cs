/*
 * Two extension methods append an exception's full text to Error log.txt, framed by dashed lines
 * and a heading with the date from PersianDate.MiladyToShamsiDot followed by the hour and minute;
 * the second writes the caller's message above it.
 */
using System;
using System.IO;
using System.Text;

namespace MeltaTor
{
    /// <summary>
    /// پردازشگر خطا
    /// </summary>
    public static class ErrorHandler
    {
        /// <summary>
        /// ثبت خطا
        /// </summary>
        /// <param name="Error">خطای واقع شده</param>
        /// <param name="ShowMessage">نمایش پیغام خطا</param>
        public static void ErrorHandle(this Exception Error, bool ShowMessage = true)
        {
            var dt = DateTime.Now;
            try
            {
                // The relative name resolves against the current working directory; the file is
                // created if missing and written as UTF-16, and any failure, including a null
                // Error, is swallowed so logging cannot throw into the caller's catch block.
                File.AppendAllText("Error log.txt",
                    $"--------------------{PersianDate.MiladyToShamsiDot(DateTime.Now)} {dt.Hour:00}:{dt.Minute:00}--------------------\r\n\r\n" +
                    $"{Error.ToString()}\r\n\r\n--------------------------------------------------------\r\n\r\n", Encoding.Unicode);
            }
            catch
            {

            }


        }
        /// <summary>
        /// ثبت خطا با پیغام دلخواه در فایل
        /// </summary>
        /// <param name="Error"></param>
        /// <param name="Message"></param>
        public static void ErrorHandleCustomMessage(this Exception Error, string Message = "")
        {
            var dt = DateTime.Now;
            try
            {
                File.AppendAllText("Error log.txt",
                     $"--------------------{PersianDate.MiladyToShamsiDot(DateTime.Now)} {dt.Hour:00}:{dt.Minute:00}--------------------\r\n\r\n" +
                     $"{Message}\r\n\r\n{Error.ToString()}\r\n\r\n--------------------------------------------------------\r\n\r\n", Encoding.Unicode);

            }
            catch
            {

            }


        }
    }
}
