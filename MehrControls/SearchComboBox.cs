/*
 * An editable combo box that filters as the user types. The filter is set on the default
 * collection view of ItemsSource, so a grid bound to the same list narrows with it, and empty
 * text shows everything. An item is matched on its SearchName where it has one, otherwise on its
 * DisplayMemberPath value; with no DisplayMemberPath an item shows its SearchName.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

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

        void ApplyFilter()
        {
            if (ItemsSource == null)
                return;
            var view = CollectionViewSource.GetDefaultView(ItemsSource);
            var text = Text;
            // Choosing an item puts its own text in the box, which must not hide the others.
            if (string.IsNullOrEmpty(text) || (SelectedItem != null && TextOf(SelectedItem) == text))
                view.Filter = null;
            else
                view.Filter = item => TextOf(item).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
            if (!string.IsNullOrEmpty(text) && SelectedItem == null && IsKeyboardFocusWithin)
                IsDropDownOpen = true;
        }
    }
}
