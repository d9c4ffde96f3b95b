/*
 * Dialog window that holds the chosen client either as a single Id, name and row, or as lists for
 * multiple choice; the Id, name and list properties start out null. On load it runs LoadedCommand
 * of its ClientSelectWindowViewModel data context.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// ClientSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClientSelectWindow : Window
    {
        /// <summary>
        /// 已选择货主的Id
        /// </summary>
        public int? ClientId { get; set; } = null;
        /// <summary>
        /// 已选择的货主名称
        /// </summary>
        public string ClientName { get; set; } = null;
        public System.Data.DataRow ReturnRow { get; set; }
        /// <summary>
        /// 已选择货主的Id列表
        /// </summary>
        public List<int?> MultipleClientId { get; set; } = null;
        /// <summary>
        /// 已选择的货主名称列表
        /// </summary>
        public List<string> MultipleClientName { get; set; } = null;
        public List<DataRow> MultipleReturnRow { get; set; } = null;

        public ClientSelectWindow()
        {
            InitializeComponent();
            // The null-conditional call means a missing or different data context skips this step
            // instead of throwing.
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.ClientSelectWindowViewModel)?.LoadedCommand.Execute();
        }
    }
}
