/*
 * Load creates or reuses the WPF Application and shows a modal login. After a successful login it
 * composes plug-ins with MEF from a folder beside the executable, runs every Init and then every
 * Started in InitIndex order, and shows the main window. MainWindow builds its menu tree from
 * PluginAPI.Environment.Menus only after all plug-ins have started. Login results reach the rest
 * of the program through Application.Current.Properties.
 */
using PluginAPI;
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Frame
{
    /// <summary>
    /// 宿主: creates the application, logs in, loads the plug-ins and shows the menu beside a content frame.
    /// </summary>
    public class App : IFrame
    {
        string IFrame.IndexPage { get; set; }

        string IFrame.Title { get; set; }

        string IFrame.Icon { get; set; }

        Action IFrame.Starting { get; set; }

        void IFrame.Load()
        {
            // The IFrame members are explicit interface implementations, so they can only be
            // reached through an IFrame reference.
            IFrame frame = this;
            var app = Application.Current ?? new Application();
            app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            frame.Starting?.Invoke();
            // ShowDialog gives true only when the OK handler set DialogResult. Closing the window
            // gives false, which ends the app before any plug-in loads.
            if (ShowLogin(frame) != true)
            {
                app.Shutdown();
                return;
            }
            // The folder is resolved against the executable's base directory, not the current
            // directory.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Plugins.PluginFolder.Name);
            var container = new CompositionContainer(new DirectoryCatalog(folder));
            // Only exports under the contract name "IPlugin" are taken. OrderBy is stable, so
            // plug-ins with equal InitIndex keep their catalog order.
            var plugins = container.GetExportedValues<IPlugin>("IPlugin").OrderBy(p => p.InitIndex).ToList();
            plugins.ForEach(p => p.Init());
            plugins.ForEach(p => p.Started());
            var window = MainWindow(frame);
            app.MainWindow = window;
            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Run blocks until the main window closes, so Load returns only then.
            app.Run(window);
        }

        private static bool? ShowLogin(IFrame frame)
        {
            var account = new TextBox { Margin = new Thickness(0, 0, 0, 8) };
            var password = new PasswordBox { Margin = new Thickness(0, 0, 0, 8) };
            var message = new TextBlock { Foreground = System.Windows.Media.Brushes.Red, TextWrapping = TextWrapping.Wrap };
            var ok = new Button { Content = "Login", IsDefault = true, Margin = new Thickness(0, 0, 0, 8) };
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = "Account" });
            panel.Children.Add(account);
            panel.Children.Add(new TextBlock { Text = "Password" });
            panel.Children.Add(password);
            panel.Children.Add(ok);
            panel.Children.Add(message);
            var window = new Window
            {
                Title = frame.Title,
                Width = 320,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = panel,
            };
            SetIcon(window, frame.Icon);
            ok.Click += (s, e) =>
            {
                try
                {
                    // The server URL comes from an application resource keyed "server.url".
                    // Without that resource, Login gets null.
                    var url = Application.Current.TryFindResource("server.url")?.ToString();
                    // Login.Run throws on an empty account or a refused login. The catch shows the
                    // reason in red and leaves the dialog open for another try. On success, each
                    // returned key overwrites any earlier value in Properties.
                    foreach (var item in new Login(url).Run(account.Text, password.Password))
                        Application.Current.Properties[item.Key] = item.Value;
                    window.DialogResult = true;
                }
                catch (Exception ex)
                {
                    message.Text = ex.Message;
                }
            };
            return window.ShowDialog();
        }

        private static Window MainWindow(IFrame frame)
        {
            // IndexPage must be set, since new Uri throws on null.
            var content = new System.Windows.Controls.Frame { Source = new Uri(frame.IndexPage, UriKind.RelativeOrAbsolute) };
            var tree = new TreeView { MinWidth = 220 };
            foreach (var menu in PluginAPI.Environment.Menus)
                tree.Items.Add(MenuItem(menu));
            tree.SelectedItemChanged += (s, e) =>
            {
                // Only leaves carry a Runner in Tag, so selecting a group entry leaves the content
                // frame unchanged.
                if ((e.NewValue as TreeViewItem)?.Tag is Runner runner)
                    content.Navigate(new Uri(runner.Link, UriKind.RelativeOrAbsolute));
            };
            var grid = new Grid();
            // The auto-sized first column holds the tree (at least 220 wide), and the second
            // column gives the rest of the width to the content frame.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(content, 1);
            grid.Children.Add(tree);
            grid.Children.Add(content);
            var window = new Window { Title = frame.Title, Width = 1280, Height = 800, Content = grid, WindowState = WindowState.Maximized };
            SetIcon(window, frame.Icon);
            return window;
        }

        private static TreeViewItem MenuItem(PluginAPI.Menu menu)
        {
            // Recursion turns each child Menu into a nested item, with every level shown expanded.
            var item = new TreeViewItem { Header = menu.Name, Tag = menu.Runner, IsExpanded = true };
            foreach (var child in menu.Items)
                item.Items.Add(MenuItem(child));
            return item;
        }

        private static void SetIcon(Window window, string icon)
        {
            // A null or empty icon keeps the window's default icon.
            if (!string.IsNullOrEmpty(icon))
                window.Icon = BitmapFrame.Create(new Uri(icon, UriKind.RelativeOrAbsolute));
        }
    }
}
