/*
 * Lets the user pick a speech voice and rate, hear a sample, and write both back to the
 * application's configuration file. The constructor loads Voice and Rate from the Speech.Voice and
 * Speech.Rate app settings. Entries in VoiceList carry a parenthesised system note, and Save and
 * Listen both cut the text at the first '(' to get the voice name.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Configuration;
using System.Speech.Synthesis;
using System.Windows;

namespace WELRINO.Base.ViewModels.SystemSetting
{
    public class TextToSpeechViewModel : NotificationObject
    {
        public TextToSpeechViewModel()
        {
            #region 界面按钮command绑定
            this.SaveCommand = new DelegateCommand(Save);
            this.ListenCommand = new DelegateCommand(Listen);

            #endregion

            this.Voice = ConfigurationManager.AppSettings["Speech.Voice"];
            // int.Parse throws if Speech.Rate is missing or not numeric. The constructor has no
            // catch, so creating the view model then fails.
            this.Rate = int.Parse(ConfigurationManager.AppSettings["Speech.Rate"]);
            this.TestListenText = WELRINO.Base.Data.Language.Get("Lang.SpeechTestContent");
        }
        /// <summary>
        /// 触发保存事件
        /// </summary>
        public DelegateCommand SaveCommand { get; private set; }
        /// <summary>
        /// 试听事件
        /// </summary>
        public DelegateCommand ListenCommand { get; private set; }

        public string[] VoiceList
        {
            get
            {
                // A new array is built on each read. A Voice loaded from configuration holds only
                // the part before '(', so it does not equal any of these entries.
                return new string[] {
                    "Microsoft Lili(操作系统：Win7)",
                    "Microsoft Anna(操作系统：Win7)",
                    "Microsoft Huihui Desktop(操作系统：Win10)",
                    "Microsoft Zira Desktop(操作系统：Win10)"
                };
            }
        }
        private string _voice;
        public string Voice
        {
            get { return _voice; }
            set
            {
                _voice = value;
                this.RaisePropertyChanged("Voice");
            }
        }

        private int _rate;
        public int Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                this.RaisePropertyChanged("Rate");
            }
        }

        private string _testListenText;
        public string TestListenText
        {
            get { return _testListenText; }
            set
            {
                _testListenText = value;
                this.RaisePropertyChanged("TestListenText");
            }
        }




        /// <summary>
        ///  保存方法
        /// </summary>
        public void Save()
        {
            try
            {
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings["Speech.Rate"].Value = this.Rate.ToString();
                // Split('(')[0] keeps the text before the first parenthesis, so "Microsoft Zira
                // Desktop(...)" becomes "Microsoft Zira Desktop". If either key is absent from the
                // file, the indexer yields null and the exception is shown.
                config.AppSettings.Settings["Speech.Voice"].Value = this.Voice.Split('(')[0];
                config.Save();
                // Refreshing the section makes later ConfigurationManager.AppSettings reads return
                // the saved values instead of cached ones.
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        ///  试听方法
        /// </summary>
        public void Listen()
        {
            try
            {
                SpeechSynthesizer speech = new SpeechSynthesizer();
                speech.Rate = this.Rate;
                speech.Volume = 100;
                // SelectVoice throws when no installed voice has this name, and the catch reports
                // any failure as one localized hint.
                speech.SelectVoice(this.Voice.Split('(')[0]);
                // Speak blocks until the whole sample text has been spoken.
                speech.Speak(TestListenText);
                speech.Dispose();
            }
            catch
            {
                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.CheckSystemAndVoice"));
            }
        }
    }
}
