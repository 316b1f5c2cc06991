/*
 * MainWindow's menu tiles (GridButton), its support button (WhatsAppSupportBase) and its timed
 * message strip (NotificationCenterBase). The buttons paint their background with the brush that
 * Source.ControlBrush holds, and follow it when it changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MehrControls.Source
{
    public static class ControlBrush
    {
        /// <summary>The resource key of the brush.</summary>
        public const string Key = "MehrControlBrush";

        public static void SetBrush(Brush brush)
        {
            if (Application.Current != null)
                Application.Current.Resources[Key] = brush;
        }
    }
}

namespace MehrControls
{
    public class GridButton : Button
    {
        public GridButton()
        {
            SetResourceReference(BackgroundProperty, Source.ControlBrush.Key);
            Foreground = Brushes.White;
        }
    }

    public class WhatsAppSupportBase : GridButton
    {
        public WhatsAppSupportBase()
        {
            Content = "پشتیبانی";
            Margin = new Thickness(8);
            Padding = new Thickness(12, 6, 12, 6);
        }
    }

    public class NotificationCenterBase : Border
    {
        readonly TextBlock text = new TextBlock { Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(12, 8, 12, 8) };
        readonly DispatcherTimer timer = new DispatcherTimer();

        public NotificationCenterBase()
        {
            Child = text;
            Background = new SolidColorBrush(Color.FromArgb(220, 40, 40, 40));
            CornerRadius = new CornerRadius(4);
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Bottom;
            Margin = new Thickness(8);
            Visibility = Visibility.Collapsed;
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        /// <summary>
        /// Shows the message for that many milliseconds; an empty message shows nothing. The
        /// other arguments are the caller's kind and style codes, which this strip does not tell apart.
        /// </summary>
        public void DisplayNotification(int kind, int style, string message, int milliseconds, bool sound, bool keep)
        {
            if (string.IsNullOrEmpty(message))
                return;
            text.Text = message;
            Visibility = Visibility.Visible;
            timer.Stop();
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Start();
        }
    }
}
