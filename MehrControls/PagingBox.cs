/*
 * A pager: previous and next buttons, the page it shows of how many, and a choice of rows per
 * page (or all rows). The owner sets TotalCount after each query; PageChanged and PageCountChanged
 * tell it to show another page or to page anew.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MehrControls
{
    public class PagingBox : StackPanel
    {
        public static readonly RoutedEvent PageChangedEvent = EventManager.RegisterRoutedEvent("PageChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PagingBox));
        public static readonly RoutedEvent PageCountChangedEvent = EventManager.RegisterRoutedEvent("PageCountChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PagingBox));

        public event RoutedEventHandler PageChanged
        {
            add => AddHandler(PageChangedEvent, value);
            remove => RemoveHandler(PageChangedEvent, value);
        }

        public event RoutedEventHandler PageCountChanged
        {
            add => AddHandler(PageCountChangedEvent, value);
            remove => RemoveHandler(PageCountChangedEvent, value);
        }

        readonly TextBlock page = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        readonly ComboBox rows = new ComboBox { Width = 70, Margin = new Thickness(8, 0, 0, 0) };
        int totalCount;

        public PagingBox()
        {
            Orientation = Orientation.Horizontal;
            var previous = new Button { Content = "قبلی", Padding = new Thickness(8, 2, 8, 2) };
            var next = new Button { Content = "بعدی", Padding = new Thickness(8, 2, 8, 2) };
            previous.Click += (s, e) => Move(-1);
            next.Click += (s, e) => Move(1);
            rows.Items.Add("همه");
            foreach (var count in new[] { 20, 50, 100 })
                rows.Items.Add(count);
            rows.SelectedIndex = 0;
            rows.SelectionChanged += (s, e) =>
            {
                PageNumber = 1;
                RaiseEvent(new RoutedEventArgs(PageCountChangedEvent, this));
            };
            Children.Add(previous);
            Children.Add(page);
            Children.Add(next);
            Children.Add(rows);
            Show();
        }

        /// <summary>Rows on a page; null for all rows on one page.</summary>
        public int? RowPerPage => rows.SelectedItem as int?;

        /// <summary>The page shown, from 1.</summary>
        public int PageNumber { get; set; } = 1;

        public int PageCount => RowPerPage.HasValue ? Math.Max(1, (totalCount + RowPerPage.Value - 1) / RowPerPage.Value) : 1;

        /// <summary>Setting it works out the page count and keeps PageNumber within it.</summary>
        public int TotalCount
        {
            get => totalCount;
            set
            {
                totalCount = value;
                PageNumber = Math.Min(Math.Max(PageNumber, 1), PageCount);
                Show();
            }
        }

        void Move(int step)
        {
            var number = Math.Min(Math.Max(PageNumber + step, 1), PageCount);
            if (number == PageNumber)
                return;
            PageNumber = number;
            Show();
            RaiseEvent(new RoutedEventArgs(PageChangedEvent, this));
        }

        void Show() => page.Text = $"{PageNumber} / {PageCount}";
    }
}
