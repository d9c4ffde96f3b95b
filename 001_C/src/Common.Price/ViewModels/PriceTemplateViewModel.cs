using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Common.Price.ViewModels
{
    /// <summary>
    /// 选择价格模板: 程序目录 ExcelTemplate\ 下的模板文件
    /// </summary>
    public class PriceTemplateViewModel : NotificationObject
    {
        /// <summary>
        /// SaveCommand and CancelCommand take the dialog window as their parameter so they can set
        /// its DialogResult.
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }

        /// <summary>
        /// 模板文件名(不带扩展名)
        /// </summary>
        private string _priceTemplate;
        public string PriceTemplate
        {
            get { return _priceTemplate; }
            set { _priceTemplate = value; this.RaisePropertyChanged("PriceTemplate"); }
        }

        /// <summary>
        /// 可选的模板
        /// </summary>
        public IList<string> Templates { get; private set; }

        public PriceTemplateViewModel()
        {
            string dir = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ExcelTemplate");
            // Lists file names without their extension, and Distinct merges files that differ only
            // by extension. For example, a.xls and a.xlsx give one entry "a". A missing folder
            // gives an empty list.
            Templates = Directory.Exists(dir)
                ? Directory.GetFiles(dir).Select(Path.GetFileNameWithoutExtension).Distinct().ToList()
                : new List<string>();
            SaveCommand = new DelegateCommand<Window>(this.Save);
            CancelCommand = new DelegateCommand<Window>(this.Cancel);
        }

        public void Save(Window window)
        {
            // The dialog stays open until a template is chosen.
            if (string.IsNullOrEmpty(PriceTemplate)) return;
            window.DialogResult = true;
        }

        public void Cancel(Window window)
        {
            window.DialogResult = false;
        }
    }
}
