/*
 * Starts the WPF application by configuring a Frame.App through its IFrame interface (index page,
 * title, icon and a Starting callback) and then calling Load. The callback reaches
 * Application.Current, so it depends on the frame having created the WPF application first. It
 * sets global JSON date formatting, hooks both unhandled-exception events, seeds application
 * properties and merges the shared resource dictionaries. Dispatcher exceptions are always marked
 * handled, so the UI keeps running, while exceptions from other threads are only logged.
 */
using Common.Utils;
using Common.Views;
using Frame;
using Newtonsoft.Json;
using NLog;
using PluginAPI;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows;
using System.Windows.Threading;

namespace Starter
{
    internal class App
    {
        private Logger Logger { get; } = LogManager.GetCurrentClassLogger();
        public App()
        {
            var app = new Frame.App();
            ((IFrame)app).IndexPage = "pack://application:,,,/Starter;component/IndexPage.xaml";
            ((IFrame)app).Title = "GR";
            ((IFrame)app).Icon = "pack://application:,,,/Starter;component/Images/TMS-64.ico";
            ((IFrame)app).Starting = () => {
                // JsonConvert calls that pass no explicit settings format dates as year-month-day
                // with a 24-hour time.
                JsonConvert.DefaultSettings = () => {
                    return new JsonSerializerSettings()
                    {
                        DateFormatString = "yyyy-MM-dd HH:mm:ss",
                    };
                };
                Application.Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                // The permission tree starts empty.
                Application.Current.Properties["PermissionRoot"] = new List<Node>();
                ResourceDictionary rd = new ResourceDictionary();
                rd.Source = new Uri("pack://application:,,,/Common;component/Resource.xaml", UriKind.RelativeOrAbsolute);
                ResourceDictionary rd1 = new ResourceDictionary();
                rd1.Source = new Uri("pack://application:,,,/Starter;component/Resource.xaml", UriKind.RelativeOrAbsolute);
                // Starter's dictionary is added after Common's, so for a key defined in both,
                // Starter's entry takes precedence.
                Application.Current.Resources.MergedDictionaries.Add(rd);
                Application.Current.Resources.MergedDictionaries.Add(rd1);
                // This is null if the appSettings key is missing.
                Application.Current.Properties["Lang"] = ConfigurationManager.AppSettings["LanguageType"];
            };
            ((IFrame)app).Load();
        }

        /// <summary>
        /// WPF requires a single-threaded apartment, and the constructor does all the startup work.
        /// </summary>
        [STAThread]
        static void Main()
        {
            new App();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Logging is the only action here, since this event cannot stop the process from
            // terminating.
            Logger.Fatal("全局异常捕获\r\n" + e.ExceptionObject.ToString());
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // 处理Freeze控件的跨线程异常
            if (e.Exception.HResult.Equals( -2146233086))
            {
                e.Handled = true;
                MessageBox.Show("Lang.ColumnExceptionInfo");
                return;
            }
            // 处理上传文件太大后登出
            if (e.Exception.HResult.Equals(-2147221040))
            {
                e.Handled = true;
                return;
            }
            // 处理取消上传
            if (e.Exception.HResult.Equals(unchecked((int)2147746132)))
            {
                e.Handled = true;
                return;
            }
            // Any other exception is also swallowed; its message and stack trace appear in a modal
            // 600×400 window that blocks until it is closed.
            e.Handled = true;
            TextWindow tw = new TextWindow()
            {
                WordWrap = true,
                Width = 600,
                Height = 400,
                Title = "Error",
                Text = e.Exception.Message + "\r\n" + e.Exception.StackTrace
            };
            tw.ShowDialog();
        }
    }
}
