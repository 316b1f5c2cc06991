/*
 * Provides Exception extension methods that show an error box and append the full exception text
 * to "Error log.txt" in the current working directory. Each entry is framed by a header holding a
 * Shamsi date and the hour and minute. If the log write fails, a second box reports that failure
 * and nothing is thrown from the log step.
 */
using System;
using MeltaTor;
using CalsaTia.Windows;
using System.Text;
using System.IO;

namespace CalsaTia.Sources
{
    public static class MehrErrorHandler
    {
        /// <summary>
        /// Passing ShowMessage as false logs without showing a box; otherwise the box shows the
        /// exception's own Message.
        /// </summary>
        public static void MehrHandle(this Exception Error,bool ShowMessage = true)
        {
            var DT = DateTime.Now;
            if (ShowMessage)
            {
                new PersianMessageBox().Show(Error.Message, "خطا", PMBButtons.OK, PMBIcons.Error);
            }
            try
            {
                // The {1:00} and {2:00} formats pad the hour and minute to two digits, e.g. 9:05
                // is written as 09:05. Encoding.Unicode writes UTF-16 text.
                File.AppendAllText("Error log.txt", string.Format("--------------------{0} {1:00}:{2:00}--------------------\r\n\r\n{3}\r\n\r\n--------------------------------------------------------\r\n\r\n", PersianDate.MiladyToShamsiDot(DateTime.Now), DT.Hour, DT.Minute, Error.ToString()), Encoding.Unicode);
            }
            catch (Exception ex)
            {
                new PersianMessageBox().Show(ex.Message, "مشکل در ثبت خطا", PMBButtons.OK, PMBIcons.Error);
            }
        }

        /// <summary>
        /// Always shows a box, using the given Message rather than the exception's; the default
        /// empty text shows an empty box. The log still receives the full exception.
        /// </summary>
        public static void MehrHandleCustomMessage(this Exception Error, string Message = "")
        {
            var DT = DateTime.Now;
            new PersianMessageBox().Show(Message, "خطا", PMBButtons.OK, PMBIcons.Error);

            try
            {
                File.AppendAllText("Error log.txt", string.Format("--------------------{0} {1:00}:{2:00}--------------------\r\n\r\n{3}\r\n\r\n--------------------------------------------------------\r\n\r\n", PersianDate.MiladyToShamsiDot(DateTime.Now), DT.Hour, DT.Minute, Error.ToString()), Encoding.Unicode);
            }
            catch (Exception ex)
            {
                new PersianMessageBox().Show(ex.Message, "مشکل در ثبت خطا", PMBButtons.OK, PMBIcons.Error);
            }
        }
    }
}
