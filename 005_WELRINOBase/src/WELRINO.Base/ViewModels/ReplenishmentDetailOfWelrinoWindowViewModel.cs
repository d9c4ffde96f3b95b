/*
 * Looks up the charge records for one waybill number and shows them with client, settlement,
 * creator organization and client bill status. QueryCommand runs Query, which builds a
 * parameterized statement and runs it on a background worker while IsLoading is true. When the
 * worker completes, a copy of the result goes into DataList and TotalCount is set to its row
 * count.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using WELRINO.Base.Include.DataAccess;


namespace WELRINO.Base.ViewModels
{
	public class ReplenishmentDetailOfWelrinoWindowViewModel : NotificationObject
	{
		/// <summary>
		/// 补款跟踪单数据
		/// </summary>
		private DataTable _dataList = null;
		/// <summary>
		/// Nullable so the view can bind a three-state indicator; this class only sets it to true
		/// or false.
		/// </summary>
		private bool? _isLoading = false;
		private string waybillNumber;

		public DelegateCommand QueryCommand { get; private set; }

		public DataTable DataList
		{
			get => _dataList;
			set
			{
				_dataList = value;
				RaisePropertyChanged("DataList");
			}
		}

		public string WaybillNumber
		{
			get => waybillNumber;
			set
			{
				waybillNumber = value;
				RaisePropertyChanged("WaybillNumber");
			}
		}

		/// <summary>
		/// 加载中
		/// </summary>

		public bool? IsLoading
		{
			get => _isLoading;
			set
			{
				_isLoading = value;
				RaisePropertyChanged("IsLoading");
			}
		}

		private int _totalCount;
		/// <summary>
		/// PageCount is exposed for binding; nothing in this class assigns it.
		/// </summary>
		private int _pageCount;

		public int TotalCount
		{
			get => _totalCount;
			set
			{
				_totalCount = value;
				RaisePropertyChanged("TotalCount");
			}
		}

		public int PageCount
		{
			get => _pageCount;
			set
			{
				_pageCount = value;
				RaisePropertyChanged("PageCount");
			}
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public ReplenishmentDetailOfWelrinoWindowViewModel()
		{
			QueryCommand = new DelegateCommand(Query);
		}

		/// <summary>
		/// 获取客户登记结算信息
		/// </summary>
		private void Query()
		{
			// Charges are inner-joined to their client and to the creating user's organization
			// (matched on the user's name), and outer-joined with (+) to client bill items of type
			// 2, so a charge with no such bill item still appears, with bill status null mapped by
			// decode to its own label.
			String baseSql = @"select t.id,
                                   t.client_id,
                                   c.name         client_name,
                                   t.waybill_num,
                                   t.weight,
                                   t.amount,
                                   t.type,
                                   t.manager_name,
                                   c.service_user_name,
                                   c.settlement_mode,
                                   c.settler_name,
                                   t.description,
                                   t.status,
                                   t.create_user,
                                   t.create_date,
                                   t.modify_user,
                                   t.modify_date,
                                   s.name sitename,
                                   decode(tc.status,null,'未生成',1,'新建',2,'已发布') bill
                              from t_charge t,
                                   t_client c,
                                   (select b.status, bt.waybill_num
                                      from t_client_bill b, t_client_bill_item bt
                                     where b.id = bt.bill_id and bt.type=2) tc,
                                  (select o.name,u.account,u.name user_name from t_user u,
                                     t_organization o where u.organization_id=o.id) s
                             where t.client_id = c.id
                               and t.create_user=s.user_name
                               and t.waybill_num = tc.waybill_num(+) and t.waybill_num=?
                             order by t.create_date desc";

			BackgroundWorker bw = new BackgroundWorker();
			bw.DoWork += (object sender, DoWorkEventArgs e) =>
			{
				try
				{
					// IsLoading is raised from the worker thread; it is reset in the completion
					// handler, which runs whether or not the query failed.
					IsLoading = true;

					// The single "?" is bound to WaybillNumber, so the number is passed as a
					// value, not spliced into the SQL.
					DataTable data = DataRequest.Query(baseSql,new object[] {WaybillNumber}, DataColumnUtils.IsSelectedDefaultFalse,true);
					e.Result = data; 
				}
				catch (Exception ex)
				{
					// On failure e.Result stays null, so the completion handler keeps the previous
					// DataList.
					MessageBox.Show(ex.Message);
				}
			};
			bw.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
			{
				DataTable data = (DataTable) e.Result;
				if (data!=null)
				{
					// DefaultView.ToTable copies the view into a new table, so DataList is a
					// different instance from the one the query returned.
					DataList = data.DefaultView.ToTable();
				}
				
				
				// When no table has ever been loaded, DataList is null and TotalCount becomes 0.
				TotalCount = DataList?.Rows.Count ?? 0;
				IsLoading = false;
			};
			bw.RunWorkerAsync();
		}
	}
}
