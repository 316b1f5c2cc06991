/*
 * Text boxes for numbers: NumericTextBox and AmountTextBox take the digits 0-9 only and give an
 * int, FloatNumberCtrl takes those digits and one decimal point and gives a float. Typed or pasted
 * text that would break that is refused (other digits too, such as Persian ones, which the number
 * and the callers that read the text would not read). An empty box reads as 0.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MehrControls
{
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// Raised whenever the text changes, with the TextChanged arguments.
        /// </summary>
        public event TextChangedEventHandler NumberChanged;

        public NumericTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        public int Number
        {
            get => int.TryParse(Text, out var number) ? number : 0;
            set => Text = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Whether text would be a valid content of the box.
        /// </summary>
        protected virtual bool IsValid(string text) => text.All(char.IsAsciiDigit);

        string Proposed(string input) => Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, input);

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsValid(Proposed(e.Text));
            base.OnPreviewTextInput(e);
        }

        void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!(e.DataObject.GetData(typeof(string)) is string text) || !IsValid(Proposed(text)))
                e.CancelCommand();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            NumberChanged?.Invoke(this, e);
        }
    }

    public class AmountTextBox : NumericTextBox
    {
    }

    public class FloatNumberCtrl : NumericTextBox
    {
        public new float Number
        {
            get => float.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0;
            set => Text = value.ToString(CultureInfo.InvariantCulture);
        }

        protected override bool IsValid(string text) => text.All(c => char.IsAsciiDigit(c) || c == '.') && text.Count(c => c == '.') <= 1;
    }
}
