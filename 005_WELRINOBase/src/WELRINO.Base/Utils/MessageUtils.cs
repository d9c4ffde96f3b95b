/*
 * Wraps the application's user prompts. Most helpers show a modal message box with text from
 * Language.Get, while SaveSuccess and IsDoing use a non-blocking Toast. ConfirmWithOkCancel
 * returns the user's OK/Cancel choice as a bool. The ShowText overloads open a modal TextWindow
 * for longer text.
 */
using System;
using Common.Utils;
using Common.Views;
using WELRINO.Base.Data;

namespace WELRINO.Base.Utils
{
    public class MessageUtils
    {
        public static void Show(String info)
        {
            System.Windows.MessageBox.Show(info);
        }

        /// <summary>
        /// 请完善信息
        /// </summary>
        public static void PleaseCompleteTheInformation()
        {
            System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCompleteTheInformation"));
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        public static void Required(String info)
        {
            // The field label comes first and the localized suffix is appended with no separator;
            // for example, Required("Account") shows Account followed directly by the IsRequired
            // text.
            System.Windows.MessageBox.Show(info + Language.Get("Lang.IsRequired"));
        }
        /// <summary>
        /// 只能选择一条数据
        /// </summary>
        public static void OnlyOneCanBeSelected()
        {
            System.Windows.MessageBox.Show(Language.Get("Lang.OnlyOneCanBeSelected"));
        }

        /// <summary>
        /// 保存成功
        /// </summary>
        public static void SaveSuccess()
        {
            Toast.Show(Language.Get("Lang.SaveSuccess"));
        }

       
        /// <summary>
        /// 保存失败
        /// </summary>
        public static void SaveFailed(String errinfo)
        {
            // The error detail goes on its own line under the localized failure text.
            System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + "\r\n" + errinfo);
        }

        /// <summary>
        /// 操作中，请稍后
        /// </summary>
        public static void IsDoing()
        {
            Toast.Show(Language.Get("Lang.IsDoing"));
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        public static void NotNull(String key)
        {
            // Passes the key as an argument to the Lang.Validate.Required entry, the same message
            // DataCheck shows for a missing value.
            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", key));
        }

        /// <summary>
        /// 结果集为空
        /// </summary>
        public static void NotNull()
        {
            // The parameterless overload reports an empty result set rather than a missing field.
            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.NoData"));
        }

        /// <summary>
        ///     请检查数据
        /// </summary>
        public static void PleaseCheckTheSata()
        {
            System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
        }

        /// <summary>
        /// 是否进行操作
        /// </summary>
        ///<returns>OK true</returns>
        public static bool ConfirmWithOkCancel(string confirmInfo)
        {
            // Any result other than OK, including closing the box, returns false.
            if (System.Windows.MessageBox.Show(confirmInfo, Language.Get("Lang.Title.Alert"), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question)
                == System.Windows.MessageBoxResult.OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 助表窗口显示文本
        /// </summary>
        public static void ShowText(string title, string text)
        {
            TextWindow win = new TextWindow();
            win.Title = title;
            win.Text = text;
            // ShowDialog blocks the caller until the text window is closed.
            win.ShowDialog();
        }
        /// <summary>
        /// 助表窗口显示文本
        /// </summary>
        public static void ShowText(string title, string text, bool warn)
        {
            TextWindow win = new TextWindow();
            win.Title = title;
            win.Text = text;

            win.ShowDialog();
        }

        /// <summary>
        /// 助表窗口显示文本
        /// </summary>
        public static void ShowText(string text)
        {
            TextWindow win = new TextWindow();
            // This overload has no title argument and uses the localized alert title.
            win.Title = Language.Get("Lang.Title.Alert");
            win.Text = text;
            win.ShowDialog();
        }

    }
}
