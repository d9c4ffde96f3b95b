/*
 * Edits and tries out a price calculation script written in JScript. Generate puts a sample script
 * into an empty editor. Test wraps the editor text as the body of a function taking Destination,
 * City, PostCode, Weight and FileType, runs it with the bound test values, and shows the result or
 * the error text in ReturnValue. Save and Cancel only close the dialog; Save also sets
 * DialogResult to true. PriceRule must hold a TextDocument before Generate or Test run, since both
 * read its Text directly.
 */
using ICSharpCode.AvalonEdit.Document;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Utils;
using System;
using System.Windows;

namespace WELRINO.Base.ViewModels.LineChinel
{/// <summary>
 /// 价格表运算式
 /// </summary>
    internal class PriceScriptEditViewmodel : NotificationObject
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PriceScriptEditViewmodel()
        {
            TestCommand = new DelegateCommand(Test);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            SaveCommand = new DelegateCommand<Window>(Save);
            GenerateCommand = new DelegateCommand(Generate);
        }


        public DelegateCommand GenerateCommand { get; private set; }


        public DelegateCommand TestCommand { get; private set; }


        public DelegateCommand<Window> SaveCommand { get; private set; }


        public DelegateCommand<Window> CancelCommand { get; private set; }


        /// <summary>
        /// 运算脚本
        /// </summary>
        public TextDocument PriceRule
        {
            // The editor's document; its Text is the script body without the function header.
            get { return _riceRule; }
            set
            {
                _riceRule = value;
                RaisePropertyChanged("PriceRule");
            }
        }
        private TextDocument _riceRule;


        /// <summary>
        /// 返回运算结果
        /// </summary>
        public string ReturnValue
        {
            get { return _returnValue; }
            set
            {
                _returnValue = value;
                RaisePropertyChanged("ReturnValue");
            }
        }
        private string _returnValue;


        /// <summary>
        /// 目的地
        /// </summary>
        public string Destination
        {
            get { return _destination; }
            set
            {
                _destination = value;
                RaisePropertyChanged("Destination");
            }
        }
        private string _destination;


        /// <summary>
        /// 城市
        /// </summary>
        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                RaisePropertyChanged("City");
            }
        }
        private string _city;


        /// <summary>
        /// 邮编编号
        /// </summary>
        public string PostCode
        {
            get { return _postCode; }
            set
            {
                _postCode = value;
                RaisePropertyChanged("PostCode");
            }
        }
        private string _postCode;


        /// <summary>
        /// 重量
        /// </summary>
        public double? Weight
        {
            get { return _weight; }
            set
            {
                _weight = value;
                RaisePropertyChanged("Weight");
            }
        }
        private double? _weight;


        /// <summary>
        /// 文件类型
        /// </summary>
        public int? FileType
        {
            get { return _fileType; }
            set
            {
                _fileType = value;
                RaisePropertyChanged("FileType");
            }
        }
        public int? _fileType;


        /// <summary>
        /// 生成测试
        /// </summary>
        public void Generate()
        {

            // Only an empty or whitespace-only script is replaced, so existing work is never
            // overwritten. With the sample, Weight 5 and PostCode "64100" gives 10, because the
            // first two characters are "64"; PostCode "10001" gives 15.
            if (string.IsNullOrEmpty(PriceRule.Text.Trim()))
            {
                PriceRule.Text = @"
//Destination,City,PostCode,Weight,FileType
if (PostCode.substr(0, 2)==('64'))
{
  return Weight * 2;
} 
else{
  return Weight * 3;
}
              ";
            }

        }


        /// <summary>
        /// 测试
        /// </summary>
        public void Test()
        {
            //传入参数
            var argsList = "Destination,City,PostCode,Weight,FileType";

            // The parameter names in argsList must stay in the same order as the values passed to
            // CallMethod below, since the script sees them by position. For example, the body
            // "return Weight * 2;" becomes function
            // MyFunc(Destination,City,PostCode,Weight,FileType){return Weight * 2;}.
            var scr = @"function MyFunc(" + argsList + "){" + PriceRule.Text.Trim() +
                      "}";

            try
            {
                // A fresh engine is created for each test and disposed afterwards, so no state
                // carries over between runs.
                using (var engine = new ScriptEngine("jscript"))
                {
                    var script = engine.Parse(scr);
                    // Null test values are passed as null, and the returned value is turned into
                    // text with Convert.ToString.
                    ReturnValue = Convert.ToString(script.CallMethod("MyFunc",
                        new object[] { Destination, City, PostCode, Weight, FileType }));
                }
            }
            catch (Exception ex)
            {
                // Parse and run errors are shown in the result field instead of a message box.
                ReturnValue = ex.Message;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="window"></param>
        public void Cancel(Window window)
        {
            window.Close();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="window"></param>
        public void Save(Window window)
        {
            // Nothing is validated or stored here; DialogResult true ends ShowDialog, and the
            // script text stays in PriceRule.
            window.DialogResult = true;
            window.Close();
        }
    }
}
