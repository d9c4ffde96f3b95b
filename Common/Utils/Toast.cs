/*
 * Show hands the work to the application's dispatcher with BeginInvoke, so ShowWindow builds the
 * window on the UI thread whichever thread called. The window is borderless, transparent, topmost
 * and never takes focus. It is placed once its size is known, and a DispatcherTimer on the same
 * thread closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Common.Utils
{
    /// <summary>
    /// 轻提示: 屏幕下方显示一段文字, 2 秒后自动关闭; 任何线程都可调用。
    /// </summary>
    public static class Toast
    {
        public static void Show(string message)
        {
            var app = Application.Current;
            // With no WPF Application running, as in a console host, the message is dropped
            // without error.
            if (app == null) return;
            // BeginInvoke returns at once, so the caller never waits for the window to appear.
            app.Dispatcher.BeginInvoke(new Action(() => ShowWindow(message)));
        }

        private static void ShowWindow(string message)
        {
            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.Manual,
                Content = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x33, 0x33, 0x33)),
                    CornerRadius = new CornerRadius(4),
                    Padding = new Thickness(16, 8, 16, 8),
                    Child = new TextBlock { Text = message ?? "", Foreground = Brushes.White, FontSize = 14 }
                }
            };
            // ActualWidth and ActualHeight are only known after SizeToContent has measured the
            // text, so placement waits for Loaded; e.g. a 1920-wide work area and a 200-wide toast
            // give Left = 860, and the bottom edge sits 80 px above the work area's bottom.
            window.Loaded += (s, e) =>
            {
                var area = SystemParameters.WorkArea;
                window.Left = area.Left + (area.Width - window.ActualWidth) / 2;
                window.Top = area.Bottom - window.ActualHeight - 80;
            };
            // The timer belongs to the UI thread's dispatcher, so Tick runs where the window may
            // be closed.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            timer.Tick += (s, e) =>
            {
                // Stopping first makes the tick fire only once.
                timer.Stop();
                window.Close();
            };
            window.Show();
            timer.Start();
        }
    }
}
