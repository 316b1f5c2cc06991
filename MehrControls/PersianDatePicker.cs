/*
 * Date boxes for Shamsi dates. PersianDatePicker holds its date as zero-padded yyyy/MM/dd text,
 * the layout invoices keep in DateStr, and gives the same day as a DateTime through
 * MeltaTor.PersianDate; empty text is no date. PersianDatePickerOp shows today's Shamsi date.
 */
using System;
using System.Windows.Controls;
using MeltaTor;

namespace MehrControls
{
    public class PersianDatePicker : TextBox
    {
        public PersianDatePicker()
        {
            MaxLength = 10;
            FlowDirection = System.Windows.FlowDirection.LeftToRight;
        }

        public string DateString
        {
            get => Text;
            set => Text = value ?? "";
        }

        public DateTime? Date
        {
            get => string.IsNullOrEmpty(Text) ? null : PersianDate.ToGregorianDate(Text);
            set => Text = value.HasValue ? PersianDate.MiladyToShamsi(value.Value) : "";
        }

        public DateTime? SelectedDate
        {
            get => Date;
            set => Date = value;
        }
    }

    public class PersianDatePickerOp : TextBlock
    {
        public PersianDatePickerOp()
        {
            Text = PersianDate.MiladyToShamsi(DateTime.Now);
        }
    }
}
