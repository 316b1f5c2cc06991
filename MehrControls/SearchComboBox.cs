/*
 * An editable combo box that filters as the user types. The filter is set on the default
 * collection view of ItemsSource, so a grid bound to the same list narrows with it, and empty
 * text shows everything. An item is matched on its SearchName where it has one, otherwise on its
 * DisplayMemberPath value; with no DisplayMemberPath an item shows its SearchName. Once an item
 * is chosen and the box shows its text, every item shows again.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

namespace MehrControls
{
    public class SearchComboBox : ComboBox
    {
        public SearchComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            StaysOpenOnEdit = true;
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((s, e) => ApplyFilter()));
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            if (string.IsNullOrEmpty(DisplayMemberPath))
                foreach (var item in newValue ?? new object[0])
                {
                    if (item?.GetType().GetProperty("SearchName") != null)
                        DisplayMemberPath = "SearchName";
                    break;
                }
        }

        string TextOf(object item)
        {
            var property = item?.GetType().GetProperty("SearchName") ?? (string.IsNullOrEmpty(DisplayMemberPath) ? null : item?.GetType().GetProperty(DisplayMemberPath));
            return (property != null ? property.GetValue(item) : item)?.ToString() ?? "";
        }

        // The text that the box shows for an item.
        string ShownText(object item) => string.IsNullOrEmpty(DisplayMemberPath) ? TextOf(item) : item?.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)?.ToString() ?? "";

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            // Opening selects the text, so the next key would replace what was typed.
            if (GetTemplateChild("PART_EditableTextBox") is TextBox box)
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => box.Select(box.Text.Length, 0)));
        }

        void ApplyFilter()
        {
            if (ItemsSource == null)
                return;
            var view = CollectionViewSource.GetDefaultView(ItemsSource);
            var text = Text;
            // Choosing an item puts its own text in the box, which must not hide the others.
            if (string.IsNullOrEmpty(text) || (SelectedItem != null && ShownText(SelectedItem) == text))
                view.Filter = null;
            else
                view.Filter = item => TextOf(item).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
            if (!string.IsNullOrEmpty(text) && SelectedItem == null && IsKeyboardFocusWithin)
                IsDropDownOpen = true;
        }
    }
}
