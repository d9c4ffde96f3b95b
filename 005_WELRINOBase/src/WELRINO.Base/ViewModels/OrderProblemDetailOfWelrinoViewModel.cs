/*
 * Backs a detail dialog for one order problem and the outbound order linked to it. Every property
 * raises a change notice for WPF binding, and the constructor wires Prism delegate commands from
 * buttons to the handler methods. Query loads the problem row by waybill number, its description
 * and feedback attachment tables, then the linked outbound order with its tracking items and
 * goods. Loaded does the same order lookup from the bound Row. The save, update, notice, label and
 * attachment handlers turn bound values into JSON, post it through DataRequest, and report the
 * result with Toast or MessageBox. Fee, weight and volumetric values come in parallel current,
 * Old, Save and Compute sets, and FeeChange totals the Compute fees into ComputeTotalFee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Common.Models;
using WELRINO.Base.Models;
using Newtonsoft.Json;
using System.Net;
using WELRINO.Base.Views;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using System.Text;
using Microsoft.Win32;

namespace WELRINO.Base.ViewModels
{
	/// <summary>
	/// Inherits RaisePropertyChanged from Prism's NotificationObject, and each setter passes its
	/// own name as a string. If a string differs from the property name, bindings on that property
	/// are not refreshed when it changes.
	/// </summary>
	public class OrderProblemDetailOfWelrinoViewModel : NotificationObject
	{
		/// <summary>
		/// Starts collapsed and stays that way until a caller sets ModifySkuWeightVisible.
		/// </summary>
		private Visibility _modifySkuWeightVisible = Visibility.Collapsed;

		/// <summary>
		/// Goods grid row whose SKU and WEIGHT columns UpdateSkuWeight sends; while it is null that
		/// command returns without posting anything.
		/// </summary>
		private DataRowView _selectRow;

		private IList<StringEntry> _skuList;

		private DataTable _operLogData;

		/// <summary>
		/// Tracking items of the current order, sorted newest first by time with id as tie-breaker;
		/// both Loaded and Query replace this table as a whole.
		/// </summary>
		private DataTable _trackData;

		/// <summary>
		/// Goods lines of the order joined to the goods master. The g_ prefixed aliases keep
		/// goods-table names, values and HS codes apart from item columns that may share the same
		/// names.
		/// </summary>
		private DataTable _goodsData;

		/// <summary>
		/// Receives the dialog's ScrollViewer as its parameter so Loaded can move the view after
		/// the order data has been fetched.
		/// </summary>
		public Microsoft.Practices.Prism.Commands.DelegateCommand<ScrollViewer> LoadedCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// Takes the grid as its parameter, but UpdateSkuWeight builds its request only from
		/// SelectRow and Data.
		/// </summary>
		public Microsoft.Practices.Prism.Commands.DelegateCommand<DataGrid> UpdateSkuWeightCommand
		{
			get;
			private set;
		}

		public Visibility ModifySkuWeightVisible
		{
			get
			{
				return _modifySkuWeightVisible;
			}
			set
			{
				_modifySkuWeightVisible = value;
				base.RaisePropertyChanged("ModifySkuWeightVisible");
			}
		}

		public DataRowView SelectRow
		{
			get
			{
				return _selectRow;
			}
			set
			{
				_selectRow = value;
				base.RaisePropertyChanged("SelectRow");
			}
		}

		public IList<StringEntry> SKUList
		{
			get
			{
				return _skuList;
			}
			set
			{
				_skuList = value;
				base.RaisePropertyChanged("SKUList");
			}
		}

		public DataTable OperLogData
		{
			get
			{
				return _operLogData;
			}
			set
			{
				_operLogData = value;
				base.RaisePropertyChanged("OperLogData");
			}
		}

		public DataTable TrackData
		{
			get
			{
				return _trackData;
			}
			set
			{
				_trackData = value;
				base.RaisePropertyChanged("TrackData");
			}
		}

		public DataTable GoodsData
		{
			get
			{
				return _goodsData;
			}
			set
			{
				_goodsData = value;
				base.RaisePropertyChanged("GoodsData");
			}
		}

		/// <summary>
		/// Both commands receive the hosting Window: save sets its DialogResult on success, and
		/// CloseWindown closes it directly.
		/// </summary>
		public Microsoft.Practices.Prism.Commands.DelegateCommand<Window> SaveCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand<Window> CloseCommand { get; private set; }

		/// <summary>
		/// Backing value for ProblemNotice; Notice refuses to send while it is null.
		/// </summary>
		public int? _problemNotice;

		private int? _problemStatus;

		public int? ProblemNotice
		{
			get
			{
				return _problemNotice;
			}
			set
			{
				_problemNotice = value;
				base.RaisePropertyChanged("ProblemNotice");
			}
		}

		public int? ProblemStatus
		{
			get
			{
				return _problemStatus;
			}
			set
			{
				_problemStatus = value;
				// Reads the new value back as a nullable so the check below uses lifted equality.
				int? problemStatus = _problemStatus;
				int num = 22;
				// Matches only a value of exactly 22, since a null status fails HasValue. Only
				// this branch writes IsVisibilitySave, so after 22 is set the save button stays
				// collapsed even if a later status differs.
				if (problemStatus.GetValueOrDefault() == num && problemStatus.HasValue)
				{
					IsVisibilitySave = System.Windows.Visibility.Collapsed;
				}
				base.RaisePropertyChanged("ProblemStatus");
			}
		}

		/// <summary>
		/// Defaults to Visible, the zero member of the Visibility enum, so the save button shows
		/// until ProblemStatus hides it.
		/// </summary>
		private Visibility _isVisibilitySave;
		public Visibility IsVisibilitySave
		{
			get
			{
				return _isVisibilitySave;
			}
			set
			{
				_isVisibilitySave = value;
				this.RaisePropertyChanged("IsVisibilitySave");
			}
		}

        /// <summary>
        /// Also defaults to Visible, the enum's zero value, until a caller changes it.
        /// </summary>
        private Visibility _isVisibility;

        public Visibility IsVisibility
        {
            get
            {
                return _isVisibility;
            }
            set
            {
                _isVisibility = value;
                this.RaisePropertyChanged("IsVisibility");
            }
        }

		/// <summary>
		/// Each of these three commands receives the text typed into a combo box and narrows the
		/// matching Data list from its full Save list.
		/// </summary>
		public Microsoft.Practices.Prism.Commands.DelegateCommand<string> SelectOrderStatusCommand { get; set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand<string> SelectServiceTypeCommand { get; set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand<string> SelectLineCommand { get; set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand DownloadFeeBackCommand { get; set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand AddAttachmentCommand { get; set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand DeleteAttachmentCommand { get; set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand DownloadDescribeCommand { get; set; }

        /// <summary>
        /// Starts collapsed, unlike the other two Visibility properties, which default to Visible.
        /// </summary>
        private Visibility _isVisibilityPre = Visibility.Collapsed;

        public Visibility IsVisibilityPre
        {
            get
            {
                return _isVisibilityPre;
            }
            set
            {
                _isVisibilityPre = value;
                this.RaisePropertyChanged("IsVisibilityPre");
            }

        }

        public Microsoft.Practices.Prism.Commands.DelegateCommand<TextBox> TextBoxGotFocusCommand { get; set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand QueryCommand { get; set; }

		/// <summary>
		/// Bound to Query like QueryCommand, so triggering it reloads the whole problem and its
		/// order.
		/// </summary>
		public Microsoft.Practices.Prism.Commands.DelegateCommand fileNameCommand { get; set; }

        /// <summary>
        /// Key for the attachment queries in Query, AddAttachment and DeleteAttachment. Query finds
        /// the linked order through Id instead, so both must be set before it runs.
        /// </summary>
        private int? _problemId;

        public int? ProblemId
        {
            get
            {
                return _problemId;
            }
            set
            {
                _problemId = value;
                base.RaisePropertyChanged("ProblemId");
            }
        }

        /// <summary>
        /// Filled from the problem row by Query. Replenishment uses it to look up the latest
        /// charge, and ReplenishmentFee passes it to the detail window.
        /// </summary>
        private string _wayBillNumberP;

		public string WayBillNumberP
		{
			get
			{
				return _wayBillNumberP;
			}
			set
			{
				_wayBillNumberP = value;
				RaisePropertyChanged("WayBillNumberP");
			}
		}

        /// <summary>
        /// Type through Memo hold the columns of the problem row: Query fills them, and update
        /// posts most of them back.
        /// </summary>
        private int? _type;

        public int? Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }

        private string description;

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// update refuses a deadline whose calendar date is before today, but accepts today or
        /// null.
        /// </summary>
        private DateTime? _deadline;

        public DateTime? Deadline
        {
            get
            {
                return _deadline;
            }
            set
            {
                _deadline = value;
                RaisePropertyChanged("Deadline");
            }
        }

        private string _principal;

        public string Principal
        {
            get
            {
                return _principal;
            }
            set
            {
                _principal = value;
                RaisePropertyChanged("Principal");
            }
        }

        private string _manager;

        public string Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                _manager = value;
                RaisePropertyChanged("Manager");
            }
        }

        private string _solution;

        public string Solution
        {
            get
            {
                return _solution;
            }
            set
            {
                _solution = value;
                RaisePropertyChanged("Solution");
            }
        }

        private decimal? _fee;

        public decimal? Fee
        {
            get
            {
                return _fee;
            }
            set
            {
                _fee = value;
                RaisePropertyChanged("Fee");
            }
        }

        private string _feedback;

        public string Feedback
        {
            get
            {
                return _feedback;
            }
            set
            {
                _feedback = value;
                RaisePropertyChanged("Feedback");
            }
        }

        private int? _urgency;

        public int? Urgency
        {
            get
            {
                return _urgency;
            }
            set
            {
                _urgency = value;
                RaisePropertyChanged("Urgency");
            }
        }

        /// <summary>
        /// After a successful update, a status of 11 also sends a notice request for the client.
        /// </summary>
        private int? _status;

        public int? Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }


        private string _createUser;

        public string CreateUser
        {
            get
            {
                return _createUser;
            }
            set
            {
                _createUser = value;
                RaisePropertyChanged("CreateUser");
            }
        }

        private DateTime? _createDate;

        public DateTime? CreateDate
        {
            get
            {
                return _createDate;
            }
            set
            {
                _createDate = value;
                RaisePropertyChanged("CreateDate");
            }
        }

        private string _modifyUser;

		public string ModifyUser
		{
			get
			{
				return _modifyUser;
			}
			set
			{
				_modifyUser = value;
				base.RaisePropertyChanged("ModifyUser");
			}
		}

        private DateTime? _modifyDate;

        public DateTime? ModifyDate
        {
            get
            {
                return _modifyDate;
            }
            set
            {
                _modifyDate = value;
                RaisePropertyChanged("ModifyDate");
            }
        }

        private string _memo;

        public string Memo
        {
            get
            {
                return _memo;
            }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }

        /// <summary>
        /// Holds the text produced by the SQL decode in Query. It maps the three source codes to
        /// display strings and any other value, null included, to a fallback string.
        /// </summary>
        private string _source;

        public string Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                RaisePropertyChanged("Source");
            }
        }

		private List<OrderProblemAtt> _attachmentDescribe;

		private List<OrderProblemAtt> _attachmentFeedback;

		/// <summary>
		/// Selected rows of the description and feedback attachment grids; DownloadDescribe and
		/// DownloadFeeBack read FILE_NAME and FILE_ID from them.
		/// </summary>
		private DataRowView _rowDescrible;

		private DataRowView _rowFeeBack;

		/// <summary>
		/// File id of the selected description attachment; DeleteAttachment looks up the attachment
		/// row by it and refuses to run when it is empty.
		/// </summary>
		private string _fileIdDescrible;

		private string _fileIdFeedback;

		/// <summary>
		/// DtDescribe holds attachment rows of type 1 and DtFeedback rows of type 2, both selected
		/// by ProblemId.
		/// </summary>
		private DataTable _dtDescribe;

		private DataTable _dtFeedback;

		/// <summary>
		/// Each Data list is what a combo box shows, and each Save list is the full set it is
		/// filtered from. The filter handlers assign the Save list back to Data when the typed text
		/// is empty.
		/// </summary>
		private List<IntEntry> _dataOrderStatus;

		private List<IntEntry> _saveOrderStatus;

		private IList<ServiceTypeModel> _saveServiceType;

		private IList<ServiceTypeModel> _dataServiceType;

		private IList<ServiceProviderModel> _dataServiceProvider;

		public List<OrderProblemAtt> AttachmentDescribe
		{
			get
			{
				return _attachmentDescribe;
			}
			set
			{
				_attachmentDescribe = value;
				base.RaisePropertyChanged("AttachmentDescribe");
			}
		}

		public List<OrderProblemAtt> AttachmentFeedback
		{
			get
			{
				return _attachmentFeedback;
			}
			set
			{
				_attachmentFeedback = value;
				base.RaisePropertyChanged("AttachmentFeedback");
			}
		}

		public DataRowView RowDescrible
		{
			get
			{
				return _rowDescrible;
			}
			set
			{
				_rowDescrible = value;
				base.RaisePropertyChanged("RowDescrible");
			}
		}

		public DataRowView RowFeeBack
		{
			get
			{
				return _rowFeeBack;
			}
			set
			{
				_rowFeeBack = value;
				base.RaisePropertyChanged("RowFeeBack");
			}
		}

		public string FileIdDescrible
		{
			get
			{
				return _fileIdDescrible;
			}
			set
			{
				_fileIdDescrible = value;
				base.RaisePropertyChanged("FileIdDescrible");
			}
		}

		public string FileIdFeedback
		{
			get
			{
				return _fileIdFeedback;
			}
			set
			{
				_fileIdFeedback = value;
				base.RaisePropertyChanged("FileIdFeedback");
			}
		}

		public DataTable DtDescribe
		{
			get
			{
				return _dtDescribe;
			}
			set
			{
				_dtDescribe = value;
				base.RaisePropertyChanged("DtDescribe");
			}
		}

		public DataTable DtFeedback
		{
			get
			{
				return _dtFeedback;
			}
			set
			{
				_dtFeedback = value;
				base.RaisePropertyChanged("DtFeedback");
			}
		}

		public List<IntEntry> SaveOrderStatus
		{
			get
			{
				return _saveOrderStatus;
			}
			set
			{
				_saveOrderStatus = value;
				base.RaisePropertyChanged("SaveOrderStatus");
			}
		}

		public List<IntEntry> DataOrderStatus
		{
			get
			{
				return _dataOrderStatus;
			}
			set
			{
				_dataOrderStatus = value;
				base.RaisePropertyChanged("DataOrderStatus");
			}
		}

		public IList<ServiceTypeModel> SaveServiceType
		{
			get
			{
				return _saveServiceType;
			}
			set
			{
				_saveServiceType = value;
				base.RaisePropertyChanged("SaveServiceType");
			}
		}

		public IList<ServiceTypeModel> DataServiceType
		{
			get
			{
				return _dataServiceType;
			}
			set
			{
				_dataServiceType = value;
				base.RaisePropertyChanged("DataServiceType");
			}
		}

		public IList<ServiceProviderModel> DataServiceProvider
		{
			get
			{
				return _dataServiceProvider;
			}
			set
			{
				_dataServiceProvider = value;
				base.RaisePropertyChanged("DataServiceProvider");
			}
		}

		/// <summary>
		/// _dataLine is the shown line list and _saveLine, declared below, the full list that
		/// SelectLine filters by Name.
		/// </summary>
		private List<ExpressModel> _dataLine;

		public List<ExpressModel> SaveLine
		{
			get
			{
				return _saveLine;
			}
			set
			{
				_saveLine = value;
				base.RaisePropertyChanged("SaveLine");
			}
		}

		public List<ExpressModel> DataLine
		{
			get
			{
				return _dataLine;
			}
			set
			{
				_dataLine = value;
				base.RaisePropertyChanged("DataLine");
			}
		}

		private List<ExpressModel> _saveLine;

		private object _selectedItem;

		public object SelectedItem
		{
			get
			{
				return _selectedItem;
			}
			set
			{
				_selectedItem = value;
				_ = _selectedItem;
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		private bool _isDisplayM;

		private string _orderAuth;

		/// <summary>
		/// Kept as a string rather than a Visibility value; when it is bound to a Visibility
		/// property, WPF's type converter turns the text into the enum member.
		/// </summary>
		private string _feeVisi = "Visible";

		private string _changeOrderAuth;

		/// <summary>
		/// PrintTransNum returns without a request while this is null or empty.
		/// </summary>
		private string _transferNum;

		/// <summary>
		/// SelectedChange and SelectedChangeServiceType fill both ids from lookups, and AddPiece
		/// refuses to add a piece while ServiceTypeId is null.
		/// </summary>
		private int? _serviceProviderId;

		private int? _serviceTypeId;

		/// <summary>
		/// Piece number freed by the last DeletePiece. AddPiece gives it to the next new row while
		/// the table still has rows, then clears it.
		/// </summary>
		private int? _saveNum;

		private decimal? _billAmount;

		private decimal? _totalAmount;

		private decimal? _totalArrears;

		private decimal? _accountBalance;

		private string _paymentAccount;

		public bool IsDisplayM
		{
			get
			{
				return _isDisplayM;
			}
			set
			{
				_isDisplayM = value;
				base.RaisePropertyChanged("IsDisplayM");
			}
		}

		public string OrderAuth
		{
			get
			{
				return _orderAuth;
			}
			set
			{
				_orderAuth = value;
				base.RaisePropertyChanged("OrderAuth");
			}
		}

		public string FeeVisi
		{
			get
			{
				return _feeVisi;
			}
			set
			{
				_feeVisi = value;
				base.RaisePropertyChanged("FeeVisi");
			}
		}

		public string ChangeOrderAuth
		{
			get
			{
				return _changeOrderAuth;
			}
			set
			{
				_changeOrderAuth = value;
				base.RaisePropertyChanged("ChangeOrderAuth");
			}
		}

		public string TransferNum
		{
			get
			{
				return _transferNum;
			}
			set
			{
				_transferNum = value;
				base.RaisePropertyChanged("TransferNum");
			}
		}


		public int? ServiceProviderId
		{
			get
			{
				return _serviceProviderId;
			}
			set
			{
				_serviceProviderId = value;
				base.RaisePropertyChanged("ServiceProviderId");
			}
		}

		public int? ServiceTypeId
		{
			get
			{
				return _serviceTypeId;
			}
			set
			{
				_serviceTypeId = value;
				base.RaisePropertyChanged("ServiceTypeId");
			}
		}


		public int? SaveNum
		{
			get
			{
				return _saveNum;
			}
			set
			{
				_saveNum = value;
				base.RaisePropertyChanged("SaveNum");
			}
		}


		public decimal? BillAmount
		{
			get
			{
				return _billAmount;
			}
			set
			{
				_billAmount = value;
				base.RaisePropertyChanged("BillAmount");
			}
		}

		public decimal? TotalAmount
		{
			get
			{
				return _totalAmount;
			}
			set
			{
				_totalAmount = value;
				base.RaisePropertyChanged("TotalAmount");
			}
		}

		public decimal? TotalArrears
		{
			get
			{
				return _totalArrears;
			}
			set
			{
				_totalArrears = value;
				base.RaisePropertyChanged("TotalArrears");
			}
		}

		public decimal? AccountBalance
		{
			get
			{
				return _accountBalance;
			}
			set
			{
				_accountBalance = value;
				base.RaisePropertyChanged("AccountBalance");
			}
		}

		public string PaymentAccount
		{
			get
			{
				return _paymentAccount;
			}
			set
			{
				_paymentAccount = value;
				base.RaisePropertyChanged("PaymentAccount");
			}
		}

		public Microsoft.Practices.Prism.Commands.DelegateCommand<System.Windows.Window> CancelFeeCommand { get; private set; }

        public Microsoft.Practices.Prism.Commands.DelegateCommand<System.Windows.Window> CancelVolumCommand { get; set; }


        public Microsoft.Practices.Prism.Commands.DelegateCommand<System.Windows.Window> SaveVolumCommand { get; set; }

        public Microsoft.Practices.Prism.Commands.DelegateCommand ImageAddCommand { get; private set; }
		public Microsoft.Practices.Prism.Commands.DelegateCommand ImageDeleteCommand { get; private set; }
		public Microsoft.Practices.Prism.Commands.DelegateCommand<System.Windows.Window> ConfirmCommand { get; private set; }

		/// <summary>
		/// Cleared by the completion callbacks of the background downloads, whether or not the
		/// download succeeded.
		/// </summary>
		private bool _isLoadingImage;
		private string _imageStr;
		/// <summary>
		/// LoadPicture and DownloadAttachment replace this collection as a whole once their
		/// downloads end, so the view is told once, through the setter.
		/// </summary>
		private ObservableCollection<ImageParamter> _pictures;
		private string _volumetricRule;


		public bool IsLoadingImage
		{
			get
			{
				return _isLoadingImage;
			}
			set
			{
				_isLoadingImage = value;
				this.RaisePropertyChanged(nameof(IsLoadingImage));
			}
		}

		public string ImageStr
		{
			get
			{
				return _imageStr;
			}
			set
			{
				_imageStr = value;
				this.RaisePropertyChanged("ImageStr");
			}
		}

		public ObservableCollection<ImageParamter> Pictures
		{
			get
			{
				return _pictures;
			}
			set
			{
				_pictures = value;
				this.RaisePropertyChanged("Pictures");
			}
		}

		/// <summary>
		/// The constructor sets this and _volumetricType to zero, so both start as 0 instead of the
		/// nullable default of null.
		/// </summary>
		private decimal? _volumetricRatio;


		private decimal? _volumetricType;


		public decimal? VolumetricRatio
		{
			get
			{
				return _volumetricRatio;
			}
			set
			{
				_volumetricRatio = value;
				base.RaisePropertyChanged("VolumetricRatio");
			}
		}

		public decimal? VolumetricType
		{
			get
			{
				return _volumetricType;
			}
			set
			{
				_volumetricType = value;
				base.RaisePropertyChanged("VolumetricType");
			}
		}

		public string VolumetricRule
		{
			get
			{
				return _volumetricRule;
			}
			set
			{
				_volumetricRule = value;
				RaisePropertyChanged("VolumetricRule");
			}
		}

		/// <summary>
		/// SelectDes filters the full destination list in _saveDes into _desList, which the combo
		/// box shows.
		/// </summary>
		private IList<DestinationModel> _saveDes;

		private IList<DestinationModel> _desList;

		/// <summary>
		/// SelectDes sets this true after filtering so the combo box drops open on the narrowed
		/// list.
		/// </summary>
		private bool _isDropDownOpen;

		public IList<DestinationModel> SaveDes
		{
			get
			{
				return _saveDes;
			}
			set
			{
				_saveDes = value;
				base.RaisePropertyChanged("SaveDes");
			}
		}

		public IList<DestinationModel> DesList
		{
			get
			{
				return _desList;
			}
			set
			{
				_desList = value;
				base.RaisePropertyChanged("DesList");
			}
		}

		public bool IsDropDownOpen
		{
			get
			{
				return _isDropDownOpen;
			}
			set
			{
				_isDropDownOpen = value;
				base.RaisePropertyChanged("IsDropDownOpen");
			}
		}

		/// <summary>
		/// DataLog is filled by Log and DataOperationLog by OperationLog; each call replaces the
		/// table.
		/// </summary>
		public DataTable DataLog
		{
			get
			{
				return _dataLog;
			}
			set
			{
				_dataLog = value;
				base.RaisePropertyChanged("DataLog");
			}
		}

		public DataTable DataOperationLog
		{
			get
			{
				return _dataOperationLog;
			}
			set
			{
				_dataOperationLog = value;
				base.RaisePropertyChanged("DataOperationLog");
			}
		}

		/// <summary>
		/// Each fee has four members: the current value, an Old copy, a Save copy and a Compute
		/// copy declared further down. Only the Compute copies take part in the FeeChange total.
		/// </summary>
		private decimal? _baseFee;


		private decimal? _oldBaseFee;


		private decimal? _saveBaseFee;


		private decimal? _fuelFee;


		private decimal? _oldFuelFee;


		private decimal? _saveFuelFee;


		private decimal? _customsFee;


		private decimal? _oldCustomsFee;


		private decimal? _saveCustomsFee;


		private decimal? _pickFee;


		private decimal? _oldPickFee;


		private decimal? _SavePickFee;


		private decimal? _shipFee;


		private decimal? _oldShipFee;


		private decimal? _saveShipFee;


		private decimal? _tariffFee;


		private decimal? _oldTariffFee;


		private decimal? _saveTariffFee;


		private decimal? _nonStandardFee;


		private decimal? _oldNonStandardFee;


		private decimal? _saveNonStandardFee;


		private decimal? _packFee;


		private decimal? _oldPackFee;


		private decimal? _savePackFee;


		private decimal? _checkFee;


		private decimal? _oldCheckFee;


		private decimal? _saveCheckFee;


		private decimal? _remoteFee;


		private decimal? _oldRemoteFee;


		private decimal? _saveRemoteFee;


		private decimal? _otherFee;


		private decimal? _oldOtherFee;


		private decimal? _saveOtherFee;


		private decimal? _insuranceFee;


		private decimal? _oldInsuranceFee;


		private decimal? _saveInsuranceFee;


		private decimal? _discount;


		private decimal? _oldDiscount;


		private decimal? _saveDiscount;


		private string _baseFeeMemo;


		private string _oldBaseFeeMemo;


		/// <summary>
		/// Input to SelectedChange, which derives service type and provider from it; AddPiece
		/// refuses to add a piece while it is empty.
		/// </summary>
		private string _expressModeCode;


		/// <summary>
		/// SelectNetwork appends each chosen network to this text, separated by commas.
		/// </summary>
		private string _trackingNetwork;


		/// <summary>
		/// Waybill number typed for Query. When it is empty, Query adds no waybill filter to its
		/// SQL.
		/// </summary>
		private string num;


		/// <summary>
		/// Key for OperationLog's query. It is separate from WayBillNumberP, which Query fills from
		/// the problem row.
		/// </summary>
		private string _waybillNumber;


		/// <summary>
		/// Number of the piece being edited. AddPiece treats null or 0 as adding a new piece and
		/// any other value as updating the row with that Num.
		/// </summary>
		private int? _pieceNum;


		/// <summary>
		/// _isShowS is flipped by Sender each time CloseSenderCommand runs.
		/// </summary>
		private bool _isShowV;


		private bool _isShowS;


		public decimal? BaseFee
		{
			get
			{
				return _baseFee;
			}
			set
			{
				_baseFee = value;
				base.RaisePropertyChanged("BaseFee");
			}
		}

		public decimal? OldBaseFee
		{
			get
			{
				return _oldBaseFee;
			}
			set
			{
				_oldBaseFee = value;
				base.RaisePropertyChanged("OldBaseFee");
			}
		}

		public decimal? SaveBaseFee
		{
			get
			{
				return _saveBaseFee;
			}
			set
			{
				_saveBaseFee = value;
				base.RaisePropertyChanged("SaveBaseFee");
			}
		}

		public decimal? FuelFee
		{
			get
			{
				return _fuelFee;
			}
			set
			{
				_fuelFee = value;
				base.RaisePropertyChanged("FuelFee");
			}
		}

		public decimal? OldFuelFee
		{
			get
			{
				return _oldFuelFee;
			}
			set
			{
				_oldFuelFee = value;
				base.RaisePropertyChanged("OldFuelFee");
			}
		}

		public decimal? SaveFuelFee
		{
			get
			{
				return _saveFuelFee;
			}
			set
			{
				_saveFuelFee = value;
				base.RaisePropertyChanged("SaveFuelFee");
			}
		}

		public decimal? CustomsFee
		{
			get
			{
				return _customsFee;
			}
			set
			{
				_customsFee = value;
				base.RaisePropertyChanged("CustomsFee");
			}
		}

		public decimal? OldCustomsFee
		{
			get
			{
				return _oldCustomsFee;
			}
			set
			{
				_oldCustomsFee = value;
				base.RaisePropertyChanged("OldCustomsFee");
			}
		}

		public decimal? SaveCustomsFee
		{
			get
			{
				return _saveCustomsFee;
			}
			set
			{
				_saveCustomsFee = value;
				base.RaisePropertyChanged("SaveCustomsFee");
			}
		}

		public decimal? PickFee
		{
			get
			{
				return _pickFee;
			}
			set
			{
				_pickFee = value;
				base.RaisePropertyChanged("PickFee");
			}
		}

		public decimal? OldPickFee
		{
			get
			{
				return _oldPickFee;
			}
			set
			{
				_oldPickFee = value;
				base.RaisePropertyChanged("OldPickFee");
			}
		}

		public decimal? SavePickFee
		{
			get
			{
				return _SavePickFee;
			}
			set
			{
				_SavePickFee = value;
				base.RaisePropertyChanged("SavePickFee");
			}
		}

		public decimal? ShipFee
		{
			get
			{
				return _shipFee;
			}
			set
			{
				_shipFee = value;
				base.RaisePropertyChanged("ShipFee");
			}
		}

		public decimal? OldShipFee
		{
			get
			{
				return _oldShipFee;
			}
			set
			{
				_oldShipFee = value;
				base.RaisePropertyChanged("OldShipFee");
			}
		}

		public decimal? SaveShipFee
		{
			get
			{
				return _saveShipFee;
			}
			set
			{
				_saveShipFee = value;
				base.RaisePropertyChanged("SaveShipFee");
			}
		}

		public decimal? TariffFee
		{
			get
			{
				return _tariffFee;
			}
			set
			{
				_tariffFee = value;
				base.RaisePropertyChanged("TariffFee");
			}
		}

		public decimal? OldTariffFee
		{
			get
			{
				return _oldTariffFee;
			}
			set
			{
				_oldTariffFee = value;
				base.RaisePropertyChanged("OldTariffFee");
			}
		}

		public decimal? SaveTariffFee
		{
			get
			{
				return _saveTariffFee;
			}
			set
			{
				_saveTariffFee = value;
				base.RaisePropertyChanged("SaveTariffFee");
			}
		}

		public decimal? NonStandardFee
		{
			get
			{
				return _nonStandardFee;
			}
			set
			{
				_nonStandardFee = value;
				base.RaisePropertyChanged("NonStandardFee");
			}
		}

		public decimal? OldNonStandardFee
		{
			get
			{
				return _oldNonStandardFee;
			}
			set
			{
				_oldNonStandardFee = value;
				base.RaisePropertyChanged("OldNonStandardFee");
			}
		}

		public decimal? SaveNonStandardFee
		{
			get
			{
				return _saveNonStandardFee;
			}
			set
			{
				_saveNonStandardFee = value;
				base.RaisePropertyChanged("SaveNonStandardFee");
			}
		}

		public decimal? PackFee
		{
			get
			{
				return _packFee;
			}
			set
			{
				_packFee = value;
				base.RaisePropertyChanged("PackFee");
			}
		}

		public decimal? OldPackFee
		{
			get
			{
				return _oldPackFee;
			}
			set
			{
				_oldPackFee = value;
				base.RaisePropertyChanged("OldPackFee");
			}
		}

		public decimal? SavePackFee
		{
			get
			{
				return _savePackFee;
			}
			set
			{
				_savePackFee = value;
				base.RaisePropertyChanged("SavePackFee");
			}
		}

		public decimal? CheckFee
		{
			get
			{
				return _checkFee;
			}
			set
			{
				_checkFee = value;
				base.RaisePropertyChanged("CheckFee");
			}
		}

		public decimal? OldCheckFee
		{
			get
			{
				return _oldCheckFee;
			}
			set
			{
				_oldCheckFee = value;
				base.RaisePropertyChanged("OldCheckFee");
			}
		}

		public decimal? SaveCheckFee
		{
			get
			{
				return _saveCheckFee;
			}
			set
			{
				_saveCheckFee = value;
				base.RaisePropertyChanged("SaveCheckFee");
			}
		}

		public decimal? RemoteFee
		{
			get
			{
				return _remoteFee;
			}
			set
			{
				_remoteFee = value;
				base.RaisePropertyChanged("RemoteFee");
			}
		}

		public decimal? OldRemoteFee
		{
			get
			{
				return _oldRemoteFee;
			}
			set
			{
				_oldRemoteFee = value;
				base.RaisePropertyChanged("OldRemoteFee");
			}
		}

		public decimal? SaveRemoteFee
		{
			get
			{
				return _saveRemoteFee;
			}
			set
			{
				_saveRemoteFee = value;
				base.RaisePropertyChanged("SaveRemoteFee");
			}
		}

		public decimal? OtherFee
		{
			get
			{
				return _otherFee;
			}
			set
			{
				_otherFee = value;
				base.RaisePropertyChanged("OtherFee");
			}
		}

		public decimal? OldOtherFee
		{
			get
			{
				return _oldOtherFee;
			}
			set
			{
				_oldOtherFee = value;
				base.RaisePropertyChanged("OldOtherFee");
			}
		}

		public decimal? SaveOtherFee
		{
			get
			{
				return _saveOtherFee;
			}
			set
			{
				_saveOtherFee = value;
				base.RaisePropertyChanged("SaveOtherFee");
			}
		}

		public decimal? InsuranceFee
		{
			get
			{
				return _insuranceFee;
			}
			set
			{
				_insuranceFee = value;
				base.RaisePropertyChanged("InsuranceFee");
			}
		}

		public decimal? OldInsuranceFee
		{
			get
			{
				return _oldInsuranceFee;
			}
			set
			{
				_oldInsuranceFee = value;
				base.RaisePropertyChanged("OldInsuranceFee");
			}
		}

		public decimal? SaveInsuranceFee
		{
			get
			{
				return _saveInsuranceFee;
			}
			set
			{
				_saveInsuranceFee = value;
				base.RaisePropertyChanged("SaveInsuranceFee");
			}
		}

		public decimal? Discount
		{
			get
			{
				return _discount;
			}
			set
			{
				_discount = value;
				base.RaisePropertyChanged("Discount");
			}
		}

		public decimal? OldDiscount
		{
			get
			{
				return _oldDiscount;
			}
			set
			{
				_oldDiscount = value;
				base.RaisePropertyChanged("OldDiscount");
			}
		}

		public decimal? SaveDiscount
		{
			get
			{
				return _saveDiscount;
			}
			set
			{
				_saveDiscount = value;
				base.RaisePropertyChanged("SaveDiscount");
			}
		}

		public string BaseFeeMemo
		{
			get
			{
				return _baseFeeMemo;
			}
			set
			{
				_baseFeeMemo = value;
				base.RaisePropertyChanged("BaseFeeMemo");
			}
		}

		public string OldBaseFeeMemo
		{
			get
			{
				return _oldBaseFeeMemo;
			}
			set
			{
				_oldBaseFeeMemo = value;
				base.RaisePropertyChanged("OldBaseFeeMemo");
			}
		}

		public string ExpressModeCode
		{
			get
			{
				return _expressModeCode;
			}
			set
			{
				_expressModeCode = value;
				base.RaisePropertyChanged("ExpressModeCode");
			}
		}

		public string TrackingNetwork
		{
			get
			{
				return _trackingNetwork;
			}
			set
			{
				_trackingNetwork = value;
				base.RaisePropertyChanged("TrackingNetwork");
			}
		}

		public string Num
		{
			get
			{
				return num;
			}
			set
			{
				num = value;
				base.RaisePropertyChanged("Num");
			}
		}

		public string WaybillNumber
		{
			get
			{
				return _waybillNumber;
			}
			set
			{
				_waybillNumber = value;
				base.RaisePropertyChanged("WaybillNumber");
			}
		}

		public int? PieceNum
		{
			get
			{
				return _pieceNum;
			}
			set
			{
				_pieceNum = value;
				base.RaisePropertyChanged("PieceNum");
			}
		}

		public bool IsShowV
		{
			get
			{
				return _isShowV;
			}
			set
			{
				_isShowV = value;
				base.RaisePropertyChanged("IsShowV");
			}
		}

		/// <summary>
		/// Kept as text and turned into a Visibility value by WPF when bound, the same way as
		/// _feeVisi.
		/// </summary>
		private string _isShowC = "Collapsed";


		public string IsShowC
		{
			get
			{
				return _isShowC;
			}
			set
			{
				_isShowC = value;
				base.RaisePropertyChanged("IsShowC");
			}
		}

		public bool IsShowS
		{
			get
			{
				return _isShowS;
			}
			set
			{
				_isShowS = value;
				base.RaisePropertyChanged("IsShowS");
			}
		}

		/// <summary>
		/// Used as the key in update, Query, LoadPicture, DownloadAttachment and Log. What it
		/// matches in each depends on the column it is compared to there.
		/// </summary>
		private int? _id;

		public int? Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
				base.RaisePropertyChanged("Id");
			}
		}

		/// <summary>
		/// Sent with update and with both notice requests, so the server can tell which client the
		/// problem belongs to.
		/// </summary>
		private int? _clientId;

		public int? ClientId
		{
			get
			{
				return _clientId;
			}
			set
			{
				_clientId = value;
				base.RaisePropertyChanged("ClientId");
			}
		}

		private string _clientName;

		public string ClientName
		{
			get
			{
				return _clientName;
			}
			set
			{
				_clientName = value;
				base.RaisePropertyChanged("ClientName");
			}
		}

		/// <summary>
		/// AddPiece reads the declared piece count from the PIECES entry and will not add more rows
		/// than that.
		/// </summary>
		private Dictionary<string, object> _dic;

		/// <summary>
		/// Piece rows with Num, LENGTH, WIDTH, HEIGHT, SCALE_WEIGHT, WEIGHT and IsSelected columns,
		/// kept up to date by AddPiece and DeletePiece.
		/// </summary>
		private DataTable _dataPiece;

		/// <summary>
		/// The outbound order as a dictionary keyed by column name. save reads the receiver and
		/// memo keys, and UpdateSkuWeight reads WAYBILL_NUM.
		/// </summary>
		private Dictionary<string, object> _data;

		private DataTable _dataTrack;

		/// <summary>
		/// Selected row: Loaded reads its ID to load the order, and SelectChange copies its piece
		/// columns into the editing fields.
		/// </summary>
		private DataRowView _row;

		private decimal? _volume;

		private string _preSize;

		private decimal? _volumetricMethod;

		private decimal? _volumetricWeight;

		private decimal? _oldVolumetricWeight;

		private decimal? _oldVolumetricMethod;

		private decimal? _computeVolumetricMethod;

		private decimal? _saveVolumetricMethod;

		private decimal? _saveVolumetricWeight;

		private decimal? _computeVolumetricWeight;

		/// <summary>
		/// AddPiece writes this value into each piece's WEIGHT column; WeightP, which SelectChange
		/// fills, is not used there.
		/// </summary>
		private decimal? _weight;

		private decimal? _saveWeight;

		private decimal? _oldWeight;

		private decimal? _computeWeight;

		private decimal? _totalFee;

		private decimal? _computeBaseFee;

		private decimal? _computeCheckFee;

		private decimal? _computeDiscount;

		private decimal? _computeCustomsFee;

		private decimal? _computeFuelFee;

		private decimal? _computeInsuranceFee;

		private decimal? _computeOtherFee;

		private decimal? _computePackFee;

		private decimal? _computePickFee;

		private decimal? _computeRemoteFee;

		private decimal? _computeTariffFee;

		private decimal? _computeNonStandardFee;

		private decimal? _computeShipFee;

		private string _computeBaseFeeMemo;

		private decimal? _computeTotalFee;

		private decimal? _oldTotalFee;

		private decimal? _saveTotalFee;

		private string _saveBaseFeeMemo;

		private string _address;

		private decimal? _creditLimit;

		private decimal? _balance;

		private decimal? _unsettledBalance;

		private decimal? _scaleWeight;

		private decimal? _preScaleWeight;

		private decimal? _preLength;

		private decimal? _preWidth;

		private decimal? _preHeight;

		private int? _length;

		private int? _width;

		private int? _height;

		private DateTime? _orderDate;

		private DateTime? _creatDate;

		private DateTime? _outDate;

		private DateTime? _signDate;

		/// <summary>
		/// Scale reading for the piece being entered. AddPiece refuses null or 0 and sets it back
		/// to 0 after each add or update.
		/// </summary>
		private decimal? _weighing;

		/// <summary>
		/// Dimensions of the piece being entered. AddPiece stores a null as 0 in the row and resets
		/// all three to 0 afterwards.
		/// </summary>
		private int? _lengthP;

		private int? _widthP;

		private int? _heightP;

		private decimal? _volumetricWeightP;

		private decimal? _weightP;

		private DataTable _dataLog;

		private DataTable _dataOperationLog;

		public string Address
		{
			get
			{
				return _address;
			}
			set
			{
				_address = value;
				RaisePropertyChanged("Address");
			}
		}

		public Dictionary<string, object> Dic
		{
			get
			{
				return _dic;
			}
			set
			{
				_dic = value;
				base.RaisePropertyChanged("Dic");
			}
		}

		public DataTable DataPiece
		{
			get
			{
				return _dataPiece;
			}
			set
			{
				_dataPiece = value;
				base.RaisePropertyChanged("DataPiece");
			}
		}

		public Dictionary<string, object> Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
				base.RaisePropertyChanged("Data");
			}
		}

		public DataTable DataTrack
		{
			get
			{
				return _dataTrack;
			}
			set
			{
				_dataTrack = value;
				base.RaisePropertyChanged("DataTrack");
			}
		}

		public DataRowView Row
		{
			get
			{
				return _row;
			}
			set
			{
				_row = value;
				// Also raises a change notice for Editable, so any binding on that name is read
				// again whenever the selected row changes.
				base.RaisePropertyChanged("Row");
				base.RaisePropertyChanged("Editable");
			}
		}

		public decimal? Volume
		{
			get
			{
				return _volume;
			}
			set
			{
				_volume = value;
				base.RaisePropertyChanged("Volume");
			}
		}

		public string PreSize
		{
			get
			{
				return _preSize;
			}
			set
			{
				_preSize = value;
				base.RaisePropertyChanged("PreSize");
			}
		}

	
		public decimal? VolumetricMethod
		{
			get
			{
				return _volumetricMethod;
			}
			set
			{
				_volumetricMethod = value;
				base.RaisePropertyChanged("VolumetricMethod");
			}
		}

		public decimal? VolumetricWeight
		{
			get
			{
				return _volumetricWeight;
			}
			set
			{
				_volumetricWeight = value;
				base.RaisePropertyChanged("VolumetricWeight");
			}
		}

		public decimal? OldVolumetricWeight
		{
			get
			{
				return _oldVolumetricWeight;
			}
			set
			{
				_oldVolumetricWeight = value;
				base.RaisePropertyChanged("oldVolumetricWeight");
			}
		}

		public decimal? OldVolumetricMethod
		{
			get
			{
				return _oldVolumetricMethod;
			}
			set
			{
				_oldVolumetricMethod = value;
				base.RaisePropertyChanged("OldVolumetricMethod");
			}
		}

		public decimal? ComputeVolumetricMethod
		{
			get
			{
				return _computeVolumetricMethod;
			}
			set
			{
				_computeVolumetricMethod = value;
				base.RaisePropertyChanged("ComputeVolumetricMethod");
			}
		}

		public decimal? SaveVolumetricMethod
		{
			get
			{
				return _saveVolumetricMethod;
			}
			set
			{
				_saveVolumetricMethod = value;
				base.RaisePropertyChanged("SaveVolumetricMethod");
			}
		}

		public decimal? SaveVolumetricWeight
		{
			get
			{
				return _saveVolumetricWeight;
			}
			set
			{
				_saveVolumetricWeight = value;
				base.RaisePropertyChanged("SaveVolumetricWeight");
			}
		}

		public decimal? ComputeVolumetricWeight
		{
			get
			{
				return _computeVolumetricWeight;
			}
			set
			{
				_computeVolumetricWeight = value;
				base.RaisePropertyChanged("ComputeVolumetricWeight");
			}
		}

		public decimal? Weight
		{
			get
			{
				return _weight;
			}
			set
			{
				_weight = value;
				base.RaisePropertyChanged("Weight");
			}
		}

		public decimal? CreditLimit
		{
			get
			{
				return _creditLimit;
			}
			set
			{
				_creditLimit = value;
				base.RaisePropertyChanged("CreditLimit");
			}
		}

		public decimal? Balance
		{
			get
			{
				return _balance;
			}
			set
			{
				_balance = value;
				base.RaisePropertyChanged("Balance");
			}
		}

		public decimal? UnsettledBalance
		{
			get
			{
				return _unsettledBalance;
			}
			set
			{
				_unsettledBalance = value;
				base.RaisePropertyChanged("UnsettledBalance");
			}
		}

		public decimal? SaveWeight
		{
			get
			{
				return _saveWeight;
			}
			set
			{
				_saveWeight = value;
				base.RaisePropertyChanged("SaveWeight");
			}
		}

		public decimal? OldWeight
		{
			get
			{
				return _oldWeight;
			}
			set
			{
				_oldWeight = value;
				base.RaisePropertyChanged("OldWeight");
			}
		}

		public decimal? ComputeWeight
		{
			get
			{
				return _computeWeight;
			}
			set
			{
				_computeWeight = value;
				base.RaisePropertyChanged("ComputeWeight");
			}
		}

		public decimal? TotalFee
		{
			get
			{
				return _totalFee;
			}
			set
			{
				_totalFee = value;
				base.RaisePropertyChanged("TotalFee");
			}
		}

		public decimal? ComputeBaseFee
		{
			get
			{
				return _computeBaseFee;
			}
			set
			{
				_computeBaseFee = value;
				base.RaisePropertyChanged("ComputeBaseFee");
			}
		}

		public decimal? ComputeCheckFee
		{
			get
			{
				return _computeCheckFee;
			}
			set
			{
				_computeCheckFee = value;
				base.RaisePropertyChanged("ComputeCheckFee");
			}
		}

		public decimal? ComputeDiscount
		{
			get
			{
				return _computeDiscount;
			}
			set
			{
				_computeDiscount = value;
				base.RaisePropertyChanged("ComputeDiscount");
			}
		}

		public decimal? ComputeCustomsFee
		{
			get
			{
				return _computeCustomsFee;
			}
			set
			{
				_computeCustomsFee = value;
				base.RaisePropertyChanged("ComputeCustomsFee");
			}
		}

		public decimal? ComputeFuelFee
		{
			get
			{
				return _computeFuelFee;
			}
			set
			{
				_computeFuelFee = value;
				base.RaisePropertyChanged("ComputeFuelFee");
			}
		}

		public decimal? ComputeInsuranceFee
		{
			get
			{
				return _computeInsuranceFee;
			}
			set
			{
				_computeInsuranceFee = value;
				base.RaisePropertyChanged("ComputeInsuranceFee");
			}
		}

		public decimal? ComputeOtherFee
		{
			get
			{
				return _computeOtherFee;
			}
			set
			{
				_computeOtherFee = value;
				base.RaisePropertyChanged("ComputeOtherFee");
			}
		}

		public decimal? ComputePackFee
		{
			get
			{
				return _computePackFee;
			}
			set
			{
				_computePackFee = value;
				base.RaisePropertyChanged("ComputePackFee");
			}
		}

		public decimal? ComputePickFee
		{
			get
			{
				return _computePickFee;
			}
			set
			{
				_computePickFee = value;
				base.RaisePropertyChanged("ComputePickFee");
			}
		}

		public decimal? ComputeRemoteFee
		{
			get
			{
				return _computeRemoteFee;
			}
			set
			{
				_computeRemoteFee = value;
				base.RaisePropertyChanged("ComputeRemoteFee");
			}
		}

		public decimal? ComputeTariffFee
		{
			get
			{
				return _computeTariffFee;
			}
			set
			{
				_computeTariffFee = value;
				base.RaisePropertyChanged("ComputeTariffFee");
			}
		}

		public decimal? ComputeNonStandardFee
		{
			get
			{
				return _computeNonStandardFee;
			}
			set
			{
				_computeNonStandardFee = value;
				base.RaisePropertyChanged("ComputeNonStandardFee");
			}
		}

		public decimal? ComputeShipFee
		{
			get
			{
				return _computeShipFee;
			}
			set
			{
				_computeShipFee = value;
				base.RaisePropertyChanged("ComputeShipFee");
			}
		}

		public string ComputeBaseFeeMemo
		{
			get
			{
				return _computeBaseFeeMemo;
			}
			set
			{
				_computeBaseFeeMemo = value;
				base.RaisePropertyChanged("ComputeBaseFeeMemo");
			}
		}

		public decimal? ComputeTotalFee
		{
			get
			{
				return _computeTotalFee;
			}
			set
			{
				_computeTotalFee = value;
				base.RaisePropertyChanged("ComputeTotalFee");
			}
		}

		public decimal? OldTotalFee
		{
			get
			{
				return _oldTotalFee;
			}
			set
			{
				_oldTotalFee = value;
				base.RaisePropertyChanged("OldTotalFee");
			}
		}

		public decimal? SaveTotalFee
		{
			get
			{
				return _saveTotalFee;
			}
			set
			{
				_saveTotalFee = value;
				base.RaisePropertyChanged("SaveTotalFee");
			}
		}

		public string SaveBaseFeeMemo
		{
			get
			{
				return _saveBaseFeeMemo;
			}
			set
			{
				_saveBaseFeeMemo = value;
				base.RaisePropertyChanged("SaveBaseFeeMemo");
			}
		}

		public decimal? ScaleWeight
		{
			get
			{
				return _scaleWeight;
			}
			set
			{
				_scaleWeight = value;
				base.RaisePropertyChanged("ScaleWeight");
			}
		}

		public decimal? PreScaleWeight
		{
			get
			{
				return _preScaleWeight;
			}
			set
			{
				_preScaleWeight = value;
				base.RaisePropertyChanged("PreScaleWeight");
			}
		}

		public decimal? PreLength
		{
			get
			{
				return _preLength;
			}
			set
			{
				_preLength = value;
				base.RaisePropertyChanged("PreLength");
			}
		}

		public decimal? PreWidth
		{
			get
			{
				return _preWidth;
			}
			set
			{
				_preWidth = value;
				base.RaisePropertyChanged("PreWidth");
			}
		}

		public decimal? PreHeight
		{
			get
			{
				return _preHeight;
			}
			set
			{
				_preHeight = value;
				base.RaisePropertyChanged("PreHeight");
			}
		}

		public int? Length
		{
			get
			{
				return _length;
			}
			set
			{
				_length = value;
				base.RaisePropertyChanged("Length");
			}
		}

		public int? Width
		{
			get
			{
				return _width;
			}
			set
			{
				_width = value;
				base.RaisePropertyChanged("Width");
			}
		}

		public int? Height
		{
			get
			{
				return _height;
			}
			set
			{
				_height = value;
				base.RaisePropertyChanged("Height");
			}
		}

		public DateTime? OrderDate
		{
			get
			{
				return _orderDate;
			}
			set
			{
				_orderDate = value;
				base.RaisePropertyChanged("OrderDate");
			}
		}

		public DateTime? CreatDate
		{
			get
			{
				return _creatDate;
			}
			set
			{
				_creatDate = value;
				base.RaisePropertyChanged("CreatDate");
			}
		}

		public DateTime? OutDate
		{
			get
			{
				return _outDate;
			}
			set
			{
				_outDate = value;
				base.RaisePropertyChanged("OutDate");
			}
		}

		public DateTime? SignDate
		{
			get
			{
				return _signDate;
			}
			set
			{
				_signDate = value;
				base.RaisePropertyChanged("SignDate");
			}
		}

		public decimal? Weighing
		{
			get
			{
				return _weighing;
			}
			set
			{
				_weighing = value;
				base.RaisePropertyChanged("Weighing");
			}
		}

		public int? LengthP
		{
			get
			{
				return _lengthP;
			}
			set
			{
				_lengthP = value;
				base.RaisePropertyChanged("LengthP");
			}
		}

		public int? WidthP
		{
			get
			{
				return _widthP;
			}
			set
			{
				_widthP = value;
				base.RaisePropertyChanged("WidthP");
			}
		}

		public int? HeightP
		{
			get
			{
				return _heightP;
			}
			set
			{
				_heightP = value;
				base.RaisePropertyChanged("HeightP");
			}
		}

		public decimal? VolumetricWeightP
		{
			get
			{
				return _volumetricWeightP;
			}
			set
			{
				_volumetricWeightP = value;
				base.RaisePropertyChanged("VolumetricWeightP");
			}
		}

		public decimal? WeightP
		{
			get
			{
				return _weightP;
			}
			set
			{
				_weightP = value;
				base.RaisePropertyChanged("WeightP");
			}
		}

		public Microsoft.Practices.Prism.Commands.DelegateCommand SelectDesCommand { get; private set; }

		private string _des;

		public string Des
		{
			get
			{
				return _des;
			}
			set
			{
				_des = value;
				base.RaisePropertyChanged("Des");
			}
		}

		public Microsoft.Practices.Prism.Commands.DelegateCommand<Window> UpdateCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand IndemnityCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand ReplenishmentCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand NoticeCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand ReplenishmentFeeCommand { get; set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand AddLineCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand DeleteLineCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand CloseSenderCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand AddPieceCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand DeletePieceCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand SelectCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand SelectNetworkCommand { get; private set; }

		/// <summary>
		/// AddPiece refuses to add a piece while no cargo type is chosen.
		/// </summary>
		private int? _cargType;


		public Microsoft.Practices.Prism.Commands.DelegateCommand CargoTypeChangeCommand { get; set; }


		public Microsoft.Practices.Prism.Commands.DelegateCommand TextChangeCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand FeeDetailCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand PrintTransNumCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand SelectedChangeCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand SelectedChangeServiceTypeCommand { get; private set; }

		public Microsoft.Practices.Prism.Commands.DelegateCommand ReBillingCommand { get; private set; }

		public int? CargType
		{
			get
			{
				return _cargType;
			}
			set
			{
				_cargType = value;
				base.RaisePropertyChanged("CargType");
			}
		}

		/// <summary>
		/// Creates every command, binding each to its handler, and runs a first query into Data
		/// before the dialog is shown.
		/// </summary>
		public OrderProblemDetailOfWelrinoViewModel()
		{
				_volumetricRatio = Decimal.Zero;
				_volumetricType = Decimal.Zero;
				LoadedCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<ScrollViewer>(Loaded);
				SaveCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<Window>(save);
				UpdateSkuWeightCommand = new DelegateCommand<DataGrid>(UpdateSkuWeight);
				CloseCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<Window>(CloseWindown);
				Data = new Dictionary<string, object>();
				try
				{
					// The 1=2 condition matches no row, so this call returns no order values. Any
					// exception is written to the console and rethrown, so the view model is not
					// constructed.
					Data = DataRequest.QueryDictionary($"select s.*,c.name from T_SENDIN_ORDER s,t_client c where  1=2");
				}
				catch (Exception EX)
				{
					Console.WriteLine(EX);
					throw;
				}
				TextBoxGotFocusCommand = new DelegateCommand<TextBox>(GotFocus);
				QueryCommand = new DelegateCommand(Query);
				fileNameCommand = new DelegateCommand(Query);
				SelectDesCommand = new DelegateCommand(SelectDes);
				UpdateCommand = new DelegateCommand<Window>(update);
				IndemnityCommand = new DelegateCommand(Indemnity);
				ReplenishmentCommand = new DelegateCommand(Replenishment);
				NoticeCommand = new DelegateCommand(Notice);
				ReplenishmentFeeCommand = new DelegateCommand(ReplenishmentFee);
				CloseCommand = new DelegateCommand<Window>(CloseWindown);
				CloseSenderCommand = new DelegateCommand(Sender);
				AddPieceCommand = new DelegateCommand(AddPiece);
				DeletePieceCommand = new DelegateCommand(DeletePiece);
				SelectCommand = new DelegateCommand(SelectChange);
				SelectNetworkCommand = new DelegateCommand(SelectNetwork);
				CargoTypeChangeCommand = new DelegateCommand(CarTypeChange);
				TextChangeCommand = new DelegateCommand(FeeChange);
				PrintTransNumCommand = new DelegateCommand(PrintTransNum);
				SelectedChangeCommand = new DelegateCommand(SelectedChange);
				SelectedChangeServiceTypeCommand = new DelegateCommand(SelectedChangeServiceType);
				ImageDeleteCommand = new DelegateCommand(ImageDelete);
				DownloadFeeBackCommand = new DelegateCommand(DownloadFeeBack);
				DownloadDescribeCommand = new DelegateCommand(DownloadDescribe);
				AddAttachmentCommand = new DelegateCommand(AddAttachment);
				DeleteAttachmentCommand = new DelegateCommand(DeleteAttachment);
				SelectLineCommand = new DelegateCommand<string>(SelectLine);
				SelectServiceTypeCommand = new DelegateCommand<string>(SelectServiceType);
				SelectOrderStatusCommand = new DelegateCommand<string>(SelectOrderStatus);
		}

		/// <summary>
		/// With no Row it returns at once. Otherwise it loads the order whose id is in Row, with
		/// its client name, tracking items and goods, then scrolls the view.
		/// </summary>
		public void Loaded(ScrollViewer sc)
		{
			if (Row == null)
			{
				return;
			}
			int? id = Converter.Convert<int?>(Row["ID"]);
			try
			{
				// The inner join on client_id means an order whose client row is missing returns
				// nothing for this lookup.
				Data = DataRequest.QueryDictionary($"select s.*,c.name from T_SENDOUT_ORDER s,t_client c where s.client_id = c.id and  s.id = ?", new object[] { id }, true);
				//物流追踪
				TrackData = DataRequest.Query($"SELECT * FROM t_tracking_item where order_id = ? order by time desc,id desc ", new object[] { id }, DataColumnUtils.IsSelectedDefaultFalse, true);
				//货物表
				GoodsData = DataRequest.Query($"SELECT i.*,g.goods_cn_name g_goods_cn_name,g.goods_en_name g_goods_en_name,g.hs_code g_hs_code,g.declare_value g_declare_value FROM t_sendout_item i, t_goods g where i.goods_id = g.id and  sendout_order_id =  ?", new object[] { id }, DataColumnUtils.IsSelectedDefaultFalse, true);
			}
			catch (Exception EX)
			{
				Console.WriteLine(EX);
				throw;
			}

			// Reached only when all three queries succeed, because a failure is rethrown before
			// this line; the offset is a fixed 616.
			sc.ScrollToVerticalOffset(616);
		}

		/// <summary>
		/// Sends the selected goods row's SKU and weight, together with the order's waybill number,
		/// to the weight-update endpoint, then reports success or failure in a message box.
		/// </summary>
		private void UpdateSkuWeight(DataGrid grid)
		{
			try
			{
				if (SelectRow == null)
				{
					return;
				}
				decimal? weight = Converter.Convert<decimal?>(SelectRow["WEIGHT"]);

				// The single parameter object is wrapped in a list, so the request body is a JSON
				// array with one entry.
				var request = JsonConvert.SerializeObject(new List<object>(){
						new UpdateRowParameter { waybillNum = Data["WAYBILL_NUM"].ToString(), sku = Converter.Convert<string>(SelectRow["SKU"]), weight = weight }
				});
				Result<BatchResult> result = DataRequest.Post<BatchResult>("/welrino/sendout/updateWeight", request, 300000);
				// Only the exact status string success counts as success; every other status goes
				// to the failure message.
				if (result.Status == "success")
				{
					MessageBox.Show(Language.Get("Lang.SaveSuccess"));
				}
				else
				{
					string msg = "";
					if (result.Data != null)
					{
						foreach (var item in result.Data.errorList)
						{
						}
					}
					else
					{
						// The server's message is appended only when the result carries no batch
						// data.
						msg += result.Message;
					}
					MessageBox.Show($"{Language.Get("Lang.UpdateFailed")}\r\n{msg}");
				}
			}
			catch (Exception EX)
			{
				Console.WriteLine(EX);
				// Unlike save, which shows errors in a message box, this handler logs them to the
				// console and rethrows them to the command's caller.
				throw;
			}
		}


		/// <summary>
		/// Posts the editable receiver, memo and status fields of Data to the edit endpoint; on
		/// success it shows a toast and closes the dialog with a true result.
		/// </summary>
		public void save(Window win)
		{
			if (Data == null)
			{
				return;
			}
			try
			{
				// Every key read here must exist in Data; a missing one makes the Dictionary
				// indexer throw KeyNotFoundException, which the catch below shows as a message.
				string request = JsonConvert.SerializeObject(new { ID = Converter.Convert<int?>(Data["ID"]), RECEIVER_NAME = Converter.Convert<string>(Data["RECEIVER_NAME"]), RECEIVER_ADDR = Converter.Convert<string>(Data["RECEIVER_ADDR"]), RECEIVER_CITY = Converter.Convert<string>(Data["RECEIVER_CITY"]), RECEIVER_POSTCODE = Converter.Convert<string>(Data["RECEIVER_POSTCODE"]), RECEIVER_PROVINCE = Converter.Convert<string>(Data["RECEIVER_PROVINCE"]), RECEIVER_COUNTRY = Converter.Convert<string>(Data["RECEIVER_COUNTRY"]), RECEIVER_PHONE = Converter.Convert<string>(Data["RECEIVER_PHONE"]), RECEIVER_SMS = Converter.Convert<string>(Data["RECEIVER_SMS"]), RECEIVER_IDNUMBER = Converter.Convert<string>(Data["RECEIVER_IDNUMBER"]), RECEIVER_TAXNUMBER = Converter.Convert<string>(Data["RECEIVER_TAXNUMBER"]), OPER_MEMO = Converter.Convert<string>(Data["OPER_MEMO"]), MODEL_CODE = Converter.Convert<string>(Data["MODEL_CODE"]), MEMO = Converter.Convert<string>(Data["MEMO"]), MEMO1 = Converter.Convert<string>(Data["MEMO1"]), MEMO2 = Converter.Convert<string>(Data["MEMO2"]), MEMO3 = Converter.Convert<string>(Data["MEMO3"]), MEMO4 = Converter.Convert<string>(Data["MEMO4"]), MEMO5 = Converter.Convert<string>(Data["MEMO5"]), STATUS = Converter.Convert<int?>(Data["STATUS"]) });
				Result<int?> result = DataRequest.Post<int?>("/welrino/sendout/edit", request, 300000);
				if (result.Status == "success")
				{
					Toast.Show(Language.Get("Lang.UpdateSuccess"));
					// Setting DialogResult on a window opened with ShowDialog closes it and
					// returns true to the code that opened it.
					win.DialogResult = true;

				}
				else
				{

					MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + result.Message);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}

		}

		/// <summary>
		/// Filters order statuses by a substring of Name; empty text restores the full list.
		/// </summary>
		private void SelectOrderStatus(string name)
		{
			try
			{
				if (string.IsNullOrEmpty(name.ToString()))
				{
					DataOrderStatus = SaveOrderStatus;
				}
				else
				{
					// Contains is an ordinal, case-sensitive match. Example: for names Open and
					// Opened, the text Open keeps both, and the text open keeps neither.
					DataOrderStatus = SaveOrderStatus.Where(p => p.Name.Contains(name)).ToList();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Same filter as SelectOrderStatus, applied to service types: a Name substring, or the
		/// full list for empty text.
		/// </summary>
		private void SelectServiceType(string name)
		{
			try
			{
				if (string.IsNullOrEmpty(name.ToString()))
				{
					DataServiceType = SaveServiceType;
				}
				else
				{
					DataServiceType = SaveServiceType.Where(p => p.Name.Contains(name)).ToList();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Same filter for lines, matching the typed text against each ExpressModel Name.
		/// </summary>
		private void SelectLine(string text)
		{
			try
			{
				if (string.IsNullOrEmpty(text.ToString()))
				{
					DataLine = SaveLine;
				}
				else
				{
					DataLine = SaveLine.Where(p => p.Name.Contains(text)).ToList();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Copies the selected piece row into the editing fields, so a following AddPiece updates
		/// that piece in place, matched by its Num.
		/// </summary>
		public void SelectChange()
		{
			if (null != Row)
			{
				// Converted to a non-nullable int, so PieceNum holds a number, not null, after
				// this call.
				PieceNum = Converter.Convert<int>(Row["Num"]);
				Weighing = Converter.Convert<decimal?>(Row["SCALE_WEIGHT"]);
				LengthP = Converter.Convert<int?>(Row["LENGTH"]);
				WidthP = Converter.Convert<int?>(Row["WIDTH"]);
				HeightP = Converter.Convert<int?>(Row["HEIGHT"]);
                VolumetricWeightP = Converter.Convert<decimal?>(Row["VOLUMETRIC_WEIGHT"]);
				WeightP = Converter.Convert<decimal?>(Row["WEIGHT"]);

			}
		}

		/// <summary>
		/// Opens the network picker as a modal window and uses its Result only when it closes with
		/// true; a cancelled picker leaves TrackingNetwork unchanged.
		/// </summary>
		public void SelectNetwork()
		{
			TrackNetworkSelectWindow window = new TrackNetworkSelectWindow();
			bool? show = window.ShowDialog();
			if (show == true)
			{
				if (TrackingNetwork != "")
				{
					// Appends with a comma separator. Example: current text A and picked B give
					// A,B.
					TrackingNetwork = TrackingNetwork + "," + (window.DataContext as TrackNetworkSelectWindowViewModel).Result;
				}
				else
				{
					TrackingNetwork = (window.DataContext as TrackNetworkSelectWindowViewModel).Result;
				}

			}
		}

		/// <summary>
		/// Loads the problem row, copies its columns into the bound properties, and reloads both
		/// attachment tables. It then finds the outbound order linked to problem Id and loads that
		/// order's data, tracking items and goods.
		/// </summary>
		public void Query()
		{
			try
			{
                Dictionary<string, object> data = new Dictionary<string, object>();
                Dictionary<string, object> dic = new Dictionary<string, object>();
                Dictionary<string, object> object1 = new Dictionary<string, object>();
                Dictionary<string, object> object3 = new Dictionary<string, object>();
                string s = "";
                List<Object> Pram = new List<Object>();
                // The waybill filter is added only when Num has text, and the value is bound as a
                // parameter.
                if (!string.IsNullOrEmpty(Num))
                {
                    s = s + $"and o.waybill_num=?";
                    Pram.Add(Num);
                }
                // The code below reads the keys in upper case, matching how the database reports
                // these unquoted column names.
                string sql = $@"
                                        select o.id,
                                               o.waybill_num,
                                               o.type,
                                               o.description,
                                               o.deadline,
                                               o.principal,
                                               o.manager,
                                               o.solution,
                                               o.fee,
                                               o.client_id,
                                               o.feedback,
                                               o.urgency,
                                               o.status,
                                               o.create_user,
                                               o.create_date,
                                               o.modify_user,
                                               o.modify_date,
                                               o.memo,
                                               decode(o.source, 'PRE', '预录', 'NOR', '正式', 'OTH', '其他', '无') source,
                                               o.express_model_code
                                          from t_order_problem o
                                         where 1 = 1 {s}";
				data = DataRequest.QueryDictionary(sql,Pram.ToArray(),true);
				// If the query returns no row, this first read throws, and the error window below
				// shows the message.
				WayBillNumberP = Converter.Convert<string>(data["WAYBILL_NUM"].ToString());
				Type = Converter.Convert<int?>(data["TYPE"].ToString());
				Description = Converter.Convert<string>(data["DESCRIPTION"]);
				Deadline = Converter.Convert<DateTime?>(data["DEADLINE"]);
				Principal = Converter.Convert<string>(data["PRINCIPAL"]);
				Manager = Converter.Convert<string>(data["MANAGER"]);
				Solution = Converter.Convert<string>(data["SOLUTION"]);
				Fee = Converter.Convert<decimal?>(data["FEE"]);
				Feedback = Converter.Convert<string>(data["FEEDBACK"]);
				Urgency = Converter.Convert<int?>(data["URGENCY"]);
				Status = Converter.Convert<int?>(data["STATUS"]);
				CreateUser = Converter.Convert<string>(data["CREATE_USER"]);
				CreateDate = Converter.Convert<DateTime?>(data["CREATE_DATE"]);
				ModifyUser = Converter.Convert<string>(data["MODIFY_USER"]);
				ModifyDate = Converter.Convert<DateTime?>(data["MODIFY_DATE"]);
				Memo = Converter.Convert<string>(data["MEMO"]);
				Source = Converter.Convert<string>(data["SOURCE"]);
				// Attachments are selected by ProblemId, while the order lookup below uses Id.
				string describe = $"select * from t_order_problem_att t where t.type=1 and t.problem_id=?";//图片描述
				DtDescribe = DataRequest.Query(describe, new object[] { ProblemId }, true);
				string feedback = $"select * from t_order_problem_att t where t.type=2 and t.problem_id=?";//反馈文件
				DtFeedback = DataRequest.Query(feedback, new object[] { ProblemId }, true);
				// The left join returns a null order id when no outbound order has the problem's
				// waybill number.
				string orderSql = "select o.id from  t_order_problem a left join T_SENDOUT_ORDER o on a.waybill_num=o.waybill_num  where a.id=?";
				int? orderId = DataRequest.QueryOne<int>(orderSql, new object[] { Id });
				try
				{
					Data = DataRequest.QueryDictionary($"select s.*,c.name from T_SENDOUT_ORDER s,t_client c where s.client_id = c.id and  s.id = ?", new object[] { orderId }, true);
					TrackData = DataRequest.Query($"SELECT * FROM t_tracking_item where order_id = ? order by time desc,id desc ", new object[] { orderId }, DataColumnUtils.IsSelectedDefaultFalse, true);
					GoodsData = DataRequest.Query($"SELECT i.*,g.goods_cn_name g_goods_cn_name,g.goods_en_name g_goods_en_name,g.hs_code g_hs_code,g.declare_value g_declare_value FROM t_sendout_item i, t_goods g where i.goods_id = g.id and  sendout_order_id =  ?", new object[] { orderId }, DataColumnUtils.IsSelectedDefaultFalse, true);
				}
				catch (Exception EX)
				{
					Console.WriteLine(EX);
					throw;
				}
			}
			catch (Exception e)
			{
				// Every failure in Query ends here, including the one rethrown by the inner block,
				// and its message is shown in a modal text window.
				Common.Views.TextWindow window = new Common.Views.TextWindow();
				window.Text = e.Message;
				window.ShowDialog();
			}

		}

		/// <summary>
		/// Downloads every image recorded for order Id into a local cache folder on a background
		/// worker, then shows them through Pictures.
		/// </summary>
		public void DownloadAttachment()
		{
			if (Id == null)
			{
				return;
			}
			try
			{
				ObservableCollection<ImageParamter> ImageCollection = new ObservableCollection<ImageParamter>();
				string FileServerURL = Language.Get("server.file.url");
				List<string> fileIds = DataRequest.QueryList<string>($"select distinct ot.image_id from (select distinct t.image_id,t.create_date from t_order_image t where t.order_id = {Id} order by t.create_date desc) ot", null);
				// Files go into a cache folder under the application's base directory; the folder
				// is created on first use.
				string dir = AppDomain.CurrentDomain.BaseDirectory + "cache\\";
				BackgroundWorker bgw = new BackgroundWorker();
				bgw.DoWork += (ee,se) =>
				{
					foreach (var fileId in fileIds)
					{
						// Each file is named by the current time down to milliseconds and has no
						// extension.
						string path = dir + DateTime.Now.ToString("yyyyMMddHHmmssfff");
						if (!Directory.Exists(dir))
						{
							Directory.CreateDirectory(dir);
						}
						WebClient webClient = new WebClient();
						webClient.DownloadFile(FileServerURL + '/' + fileId, path);
						ImageParamter image = new ImageParamter();
						image.ImageUrl = path;
						image.ImageId = fileId;
						// The collection is filled on the worker thread but handed to Pictures
						// only in RunWorkerCompleted, which BackgroundWorker runs on the thread
						// that started it.
						ImageCollection.Add(image);
					}
				};
				bgw.RunWorkerCompleted += (ew, sw) =>
				{
					// A download error ends the loop early; images fetched before the error are
					// still shown.
					if (sw.Error != null) MessageBox.Show(sw.Error.Message);
					Pictures = ImageCollection;
					IsLoadingImage = false;
				};
				bgw.RunWorkerAsync();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Loads log rows for order Id and for the pre-order record linked to it, merged and sorted
		/// newest first.
		/// </summary>
		private void Log()
		{
			List<Object> Pram = new List<Object>();

			// UNION ALL keeps both sources, including duplicates; it works because both halves
			// select every column of the same t_log table.
			string sql = $@"select *
                                                      from (select *
                                                              from t_log l
                                                             where l.ref_id =?
                                                               and l.source = 'order'
                                                            union all
                                                            select *
                                                              from t_log l
                                                             where l.ref_id =
                                                                   (select p.id from t_order_pre p where p.order_id =?)
                                                               and l.source = 'orderPre') s
                                                     order by s.modify_date desc";
			// Id is added twice because the SQL has two placeholders, the order ref_id and the
			// pre-order lookup, and they are bound in order.
			Pram.Add(Id);
			Pram.Add(Id);
            DataLog = DataRequest.Query(sql, Pram.ToArray(), DataColumnUtils.IsSelectedDefaultFalse,true);
        }

		public void OperationLog()
		{
			string sql = $@"SELECT t.id,
                               t.waybill_num,
                               t.activity_type,
                               t.place,
                               t.memo,
                               t.modify_date,
                               t.modify_user
                          FROM t_order_activity t
                          where 1=1 and t.waybill_num=? order by t.modify_date desc";
			// Parameters bind by position; a null WaybillNumber compares equal to no row, so the
			// table comes back empty.
			DataOperationLog = DataRequest.Query(sql, new object[] { WaybillNumber }, DataColumnUtils.IsSelectedDefaultFalse,true);
		}

		/// <summary>
		/// Filters destinations by the typed text, then opens the drop-down.
		/// </summary>
		private void SelectDes()
		{
			try
			{
				if (string.IsNullOrWhiteSpace(Des))
				{
					DesList = SaveDes;
				}
				char[] cs = Des.ToCharArray();
				// The filter is rebuilt for each character, so only the last character decides the
				// result. Example: text ending in a CJK character filters by Name; text ending in
				// a digit filters by upper-cased Code.
				for (int i = 0; i < cs.Length; i++)
				{
					// U+4E00 to U+9FBB covers most of the CJK Unified Ideographs block.
					if (cs[i] >= '\u4e00' && cs[i] <= '\u9fbb')
					{
						DesList = SaveDes.Where(p => p.Name.Contains(Des)).ToList();
					}
					else
					{
						// Codes are compared with the trimmed, upper-cased text, so entries with a
						// null or empty Code never match.
						DesList = SaveDes.Where(P => !string.IsNullOrEmpty(P.Code) && P.Code.Contains(Des.ToUpper().Trim())).ToList();
					}
					// Runs once per character, so the drop-down opens for any non-empty text but
					// stays as it was for an empty string.
					IsDropDownOpen = true;
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Posts the edited problem fields after checking the deadline. On success with status 11,
		/// a second notice request must also succeed before the dialog closes.
		/// </summary>
		public void update(Window win)
		{
			try
			{
				var request = new
				{
					id = Id,
					type = Type,
					description = Description,
					deadline = Deadline,
					principal = Principal,
					manager = Manager,
					solution = Solution,
					fee = Fee,
					clientId = ClientId,
					feedback = Feedback,
					urgency = Urgency,
					status = Status,
					memo = Memo
				};
				// Compares dates only: both sides are formatted as yyyy-MM-dd and parsed back.
				// Example: a deadline earlier today gives 0 and passes, yesterday gives 1 and is
				// refused. A null deadline prints as the empty string, which also gives 0.
				if((request.deadline.ToString()==""?0: DateTime.Compare(Converter.Convert<DateTime>(DateTime.Now.ToString("yyyy-MM-dd")), Converter.Convert<DateTime>(Converter.Convert<DateTime>(request.deadline).ToString("yyyy-MM-dd")))) > 0)
				{
					MessageBox.Show(Language.Get("Lang.Alert.CannotBeLessThanTheDay"));
					return;
				}
				string json =JsonConvert.SerializeObject(request);
				Result<int?> result = DataRequest.Post<int?>( "/problem/update", json, 300000);
				if (result.Status == "success")
				{
					// Status 11 also posts a notice with message type 4 and event type 1 for the
					// client. If that post fails, the update is already saved but the dialog stays
					// open.
					if (request.status == 11)
					{
						var args = JsonConvert.SerializeObject(new { clientId = ClientId, msgType = 4, eventType = 1 });
						Result<int?> sendResult = DataRequest.Post<int?>("/problem/send/dingTalk", args, 300000);
						if (sendResult.Status == "success")
						{
							Toast.Show(Language.Get("Lang.SaveSuccess"));
							win.DialogResult = true;
						}
						else
						{
							MessageBox.Show(Language.Get("Lang.RunFailed") + " " + sendResult.Message);
						}
					}
					else
					{
						Toast.Show(Language.Get("Lang.SaveSuccess"));
						win.DialogResult = true;
					}
				}
				else
				{
					MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
		}

		/// <summary>
		/// Opens the indemnity window as a modal window and shows a toast only when it returns
		/// true; nothing on this view model is reloaded.
		/// </summary>
		public void Indemnity()
		{
			IndemnityOfWelrinoWindow indemnity = new IndemnityOfWelrinoWindow();
			bool? show = indemnity.ShowDialog();
			if (show == true)
			{
				Toast.Show(Language.Get("Lang.AddSuccess"));
			}
		}

		/// <summary>
		/// Posts the selected notice type for the client to the notice endpoint and reports the
		/// outcome.
		/// </summary>
		public void Notice()
		{
			try
			{
				// Stops with a prompt to choose a notice type before any request is built.
				if (ProblemNotice == null)
				{
					MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.NoticeOfProblem"));
					return;

				}
                
				var args = JsonConvert.SerializeObject(new { clientId = ClientId, msgType = ProblemNotice});
				Result<int?> result = DataRequest.Post<int?>("/problem/send/dingTalk", args, 300000);
				if (result.Status == "success")
				{
					Toast.Show(Language.Get("Lang.RunSuccess"));
				}
				else
				{
					MessageBox.Show(Language.Get("Lang.RunFailed") + " " + result.Message);
					return;
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
		}

		/// <summary>
		/// Opens the replenishment window in Add mode. After it reports success, Fee is refreshed
		/// from the newest charge amount for WayBillNumberP.
		/// </summary>
		public void Replenishment()
		{
			ReplenishmentAddOfWelrinoWindow replenishment = new ReplenishmentAddOfWelrinoWindow();
			(replenishment.DataContext as ReplenishmentAddOfWelrinoWindowViewModel).OperType = "Add";
			replenishment.ShowDialog();
			// ShowDialog returns this same DialogResult, so reading the property after the call
			// gives the same value.
			bool? show = replenishment.DialogResult;
			if (show == true)
			{
				Toast.Show(Language.Get("Lang.AddSuccess"));
				// Oracle applies rownum before ORDER BY within one query, so the sort is in the
				// subquery and rownum <= 1 on the outer query keeps only the newest charge.
				string sql = $@"select *
  from (select p.amount
          from t_charge p
         where p.waybill_num =?
         order by p.create_date desc)
 where rownum <= 1";
				Dictionary<string, object> data = DataRequest.QueryDictionary(sql, new object[] { WayBillNumberP }, true);
				if (data != null)
				{
					Fee = Converter.Convert<decimal?>(data["AMOUNT"]);
				}
			}
		}

		/// <summary>
		/// Shows the replenishment detail window for WayBillNumberP without waiting, so the method
		/// returns at once.
		/// </summary>
		public void ReplenishmentFee()
		{
			ReplenishmentDetailOfWelrinoWindow replenishment = new ReplenishmentDetailOfWelrinoWindow();
			(replenishment.DataContext as ReplenishmentDetailOfWelrinoWindowViewModel).WaybillNumber = WayBillNumberP;
			replenishment.Show();
		}

		/// <summary>
		/// Selects the whole text when the box gets focus, so the next keystroke replaces the old
		/// value.
		/// </summary>
		public void GotFocus(TextBox txt)
		{
			txt.SelectAll();
		}

		public void CloseWindown(Window win)
		{
			win.Close();
		}

		/// <summary>
		/// Flips IsShowS between true and false on each call.
		/// </summary>
		public void Sender()
		{
			if (IsShowS)
			{
				IsShowS = false;
			}
			else
			{
				IsShowS = true;
			}
		}

		public void CarTypeChange()
		{
        }

		/// <summary>
		/// 费用改变,实时计算总费用
		/// </summary>
		public void FeeChange()
		{
			// Adds the twelve Compute fees into ComputeTotalFee; ComputeDiscount and
			// ComputeBaseFeeMemo are not part of the sum.
			try
			{
				// This local Fee hides the Fee property, so this method never changes the
				// problem's fee.
				double Fee = 0;

                decimal? ComputeBaseFee = this.ComputeBaseFee;
                decimal? ComputeCheckFee = this.ComputeCheckFee;
                // Each step is lifted nullable addition: a null operand makes the running sum
                // null, and it stays null to the end. Example: base 10 and check 2 give 12, but a
                // null check fee leaves the whole chain null.
                decimal? Num1 = ((ComputeBaseFee.HasValue & ComputeCheckFee.HasValue) ? new decimal?(ComputeBaseFee.GetValueOrDefault() + ComputeCheckFee.GetValueOrDefault()) : null);
				decimal? Num2 = ComputeCustomsFee;
                decimal? Num3 = ((Num1.HasValue & Num2.HasValue) ? new decimal?(Num1.GetValueOrDefault() + Num2.GetValueOrDefault()) : null);
                decimal? ComputeTariffFee = this.ComputeTariffFee;
                decimal? num6 = ((Num3.HasValue & ComputeTariffFee.HasValue) ? new decimal?(Num3.GetValueOrDefault() + ComputeTariffFee.GetValueOrDefault()) : null);
                decimal? ComputeNonStandardFee = this.ComputeNonStandardFee;
                decimal? num9 = ((num6.HasValue & ComputeNonStandardFee.HasValue) ? new decimal?(num6.GetValueOrDefault() + ComputeNonStandardFee.GetValueOrDefault()) : null);
                decimal? ComputeFuelFee = this.ComputeFuelFee;
                decimal? num12 = ((num9.HasValue & ComputeFuelFee.HasValue) ? new decimal?(num9.GetValueOrDefault() + ComputeFuelFee.GetValueOrDefault()) : null);
                decimal? ComputeInsuranceFee = this.ComputeInsuranceFee;
                decimal? num15 = ((num12.HasValue & ComputeInsuranceFee.HasValue) ? new decimal?(num12.GetValueOrDefault() + ComputeInsuranceFee.GetValueOrDefault()) : null);
                decimal? ComputeOtherFee = this.ComputeOtherFee;
                decimal? num18 = ((num15.HasValue & ComputeOtherFee.HasValue) ? new decimal?(num15.GetValueOrDefault() + ComputeOtherFee.GetValueOrDefault()) : null);
                decimal? ComputePackFee = this.ComputePackFee;
                decimal? num21 = ((num18.HasValue & ComputePackFee.HasValue) ? new decimal?(num18.GetValueOrDefault() + ComputePackFee.GetValueOrDefault()) : null);
                decimal? ComputePickFee = this.ComputePickFee;
                decimal? num24 = ((num21.HasValue & ComputePickFee.HasValue) ? new decimal?(num21.GetValueOrDefault() + ComputePickFee.GetValueOrDefault()) : null);
                decimal? ComputeRemoteFee = this.ComputeRemoteFee;
                decimal? num27 = ((num24.HasValue & ComputeRemoteFee.HasValue) ? new decimal?(num24.GetValueOrDefault() + ComputeRemoteFee.GetValueOrDefault()) : null);
                decimal? ComputeShipFee = this.ComputeShipFee;
                decimal? num30 = ((num27.HasValue & ComputeShipFee.HasValue) ? new decimal?(num27.GetValueOrDefault() + ComputeShipFee.GetValueOrDefault()) : null);
                // The decimal sum passes through double here and is turned back into decimal on
                // the next line.
                Fee = Converter.Convert<double>(num30);

				// Rounded to three decimals. Example: 12.3456 becomes 12.346.
				ComputeTotalFee = Math.Round(Converter.Convert<decimal>(Fee), 3);
			}
			catch (Exception e)
			{
				MessageBox.Show("FeeChange():" + e.Message);
			}
		}

		/// <summary>
		/// 添加装箱信息
		/// </summary>
		public void AddPiece()
		{
			// The checks run in order, and the first failure shows its message and returns:
			// declared piece count, capacity, scale weight, express mode, service type,
			// destination, then cargo type.
			try
			{

				if (Dic["PIECES"] == null || Converter.Convert<int>(Dic["PIECES"]) == 0)
				{
					MessageBox.Show(Language.Get("Lang.PleaseEnterTheNumberOfPieces"));
					return;
				}
				// With PieceNum null this call would add a row, so it stops once the table holds
				// the declared number of pieces.
				if (PieceNum == null && DataPiece.Rows.Count == Converter.Convert<int>(Dic["PIECES"]))
				{
					MessageBox.Show(Language.Get("Lang.ExceededPieces"));
					return;
				}
				if (Weighing == 0 || Weighing == null)
				{
					MessageBox.Show(Language.Get("Lang.ScanWeight"));
					return;
				}

				if (string.IsNullOrEmpty(ExpressModeCode))
				{
					MessageBox.Show(Language.Get("Lang.ChooseExpressCode"));
					return;
				}
				if (ServiceTypeId == null)
				{
					MessageBox.Show(Language.Get("Lang.ChooseServiceType"));
					return;
				}
				if (string.IsNullOrEmpty(Des))
				{
					MessageBox.Show(Language.Get("Lang.ChooseDes"));
					return;
				}
				if (CargType == null)
				{
					MessageBox.Show(Language.Get("Lang.ChooseCargoType"));
					return;
				}

				// Same count check, now also covering PieceNum 0 and updates: when the table is
				// full, even editing an existing piece is refused.
				if (Converter.Convert<int>(Dic["PIECES"]) == DataPiece.Rows.Count)
				{
					MessageBox.Show(Language.Get("Lang.ExceededPieces"));
					return;
				}
				// A non-zero PieceNum updates the row with that Num in place. If no row has it,
				// nothing is changed, but the fields are still reset below.
				if (PieceNum != null && PieceNum != 0)
				{
					if (DataPiece.AsEnumerable()
							.Any(i => int.Parse(i["Num"].ToString()) == PieceNum))
					{
						DataRow row = DataPiece.AsEnumerable().First(i => int.Parse(i["Num"].ToString()) == PieceNum);
						// BeginEdit and EndEdit group the column writes, so the row's change
						// events wait until the edit ends.
						row.BeginEdit();
						row["Num"] = PieceNum;
						// A missing dimension is stored as 0, not DBNull.
						row["LENGTH"] = LengthP == null ? 0 : LengthP;
						row["WIDTH"] = WidthP == null ? 0 : WidthP;
						row["HEIGHT"] = HeightP == null ? 0 : HeightP;
						row["SCALE_WEIGHT"] = Weighing;
						// WEIGHT takes the Weight property; IsSelected is set to false so
						// DeletePiece can read it as a boolean.
						row["WEIGHT"] = Weight;
						row["IsSelected"] = false;
						row.EndEdit();
					}
				}
				else
				{
					DataRow row = DataPiece.NewRow();
					// A number freed by DeletePiece is reused only while rows remain; otherwise
					// numbering continues at Count + 1. Example: rows 1, 2 and 3, delete 2, and
					// the next add gets 2; with no delete it gets 4.
					if (SaveNum != null && DataPiece.Rows.Count > 0)
					{
						row["Num"] = SaveNum;
					}
					else
					{
						row["Num"] = DataPiece.Rows.Count + 1;
					}
					row["LENGTH"] = LengthP == null ? 0 : LengthP;
					row["WIDTH"] = WidthP == null ? 0 : WidthP;
					row["HEIGHT"] = HeightP == null ? 0 : HeightP;
					row["SCALE_WEIGHT"] = Weighing;
					row["WEIGHT"] = Weight;
					row["IsSelected"] = false;
					DataPiece.Rows.Add(row);
					// The view is sorted by Num, so a reused number shows up in its place, not at
					// the end.
					DataPiece.DefaultView.Sort = "Num asc";
					SaveNum = null;
				}
				// Clearing to 0 instead of null leaves PieceNum at 0, which the next call treats
				// as adding a new piece.
				Weighing = 0;
				LengthP = 0;
				WidthP = 0;
				HeightP = 0;
				PieceNum = 0;
			}
			catch (Exception ex)
			{
				string s = ex.Message;
			}
		}

		/// <summary>
		/// 删除装箱信息
		/// </summary>
		public void DeletePiece()
		{
			// Rows are collected first and removed after the loop, because removing from
			// DataPiece.Rows while enumerating it throws.
			List<DataRow> list = new List<DataRow>();
			foreach (DataRow row in DataPiece.Rows)
			{
				// Convert.ToBoolean throws on DBNull, so every row needs IsSelected set; AddPiece
				// sets it on each row it creates.
				if (Convert.ToBoolean(row["IsSelected"]))
				{
					// With several rows selected, SaveNum ends as the number of the last one in
					// table order, and only that number is reused.
					SaveNum = Converter.Convert<int>(row["NUM"]);
					list.Add(row);
				}
			}
			foreach (DataRow row in list)
			{
				DataPiece.Rows.Remove(row);
			}
			Weighing = 0;
			LengthP = 0;
			WidthP = 0;
			HeightP = 0;
			PieceNum = 0;
		}

		/// <summary>
		/// Asks the label endpoint for TransferNum's document and decodes the returned Base64 text
		/// into a PDF under DownloadTemplate in the current directory. It then opens the file.
		/// </summary>
		private void PrintTransNum()
		{
			if (string.IsNullOrEmpty(TransferNum))
			{
				return;
			}
			var param = JsonConvert.SerializeObject(new { source = "ORDER", transferNum = TransferNum });
			Result<string> result = DataRequest.Post<string>("/label/transferNum", param, 300000);
			if (result.Status == "success" && !string.IsNullOrEmpty(result.Data))
			{
				string dir = System.Environment.CurrentDirectory + @"\DownloadTemplate";
				// A timestamp to the second is added to the name, so printing the same number
				// twice gives separate files.
				string fileName = dir + @"\转单号-" + TransferNum + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
				// Spaces are turned back into plus signs, because a Base64 plus becomes a space
				// when the text has been form-URL-decoded; decoding would otherwise fail or give
				// the wrong bytes.
				result.Data = result.Data.Replace(' ', '+');
				// FromBase64String throws FormatException on invalid text, and this line is
				// outside the try, so the exception reaches the command's caller.
				byte[] buffer = new MemoryStream(Convert.FromBase64String(result.Data)).ToArray();
				try
				{
					if (!Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
					}
					FileStream fs = File.Create(fileName);
					fs.Close();
					using (FileStream fs1 = new FileStream(fileName, FileMode.Create, FileAccess.Write))
					{
						fs1.Write(buffer, 0, buffer.Length);
						fs1.Flush();
						fs1.Close();
					}
					// Process.Start with a file path opens it through the shell's program for that
					// file type.
					Process.Start(fileName);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
			else
			{
				MessageBox.Show(Language.Get("Lang.PrintFail") + result.Message);
			}
		}


		/// <summary>
		/// 快递方式跟随变化
		/// </summary>
		public void SelectedChange()
		{
			//根据快递方式选择 服务类型
			if (!string.IsNullOrEmpty(ExpressModeCode))
			{
				// Looks up the express mode by code and copies its service type and provider ids.
				// A null id leaves the current selection unchanged.
				Dictionary<string, object> obj = new Dictionary<string, object>();
				string sql = $@"select e.service_type_id, s.service_provider_id
                                          from t_express_model e left join t_service_type s
                                            on e.service_type_id = s.id
                                         where e.code=?";
				obj = DataRequest.QueryDictionary(sql, new object[] { ExpressModeCode }, true);
				// The left join leaves the provider id null when the express mode has no service
				// type.
				if (Converter.Convert<int?>(obj["SERVICE_PROVIDER_ID"]) != null)
				{
					ServiceProviderId = Converter.Convert<int?>(obj["SERVICE_PROVIDER_ID"]);
				}
				if (Converter.Convert<int?>(obj["SERVICE_TYPE_ID"]) != null)
				{
					ServiceTypeId = Converter.Convert<int?>(obj["SERVICE_TYPE_ID"]);
				}
			}
		}


		/// <summary>
		/// Reloads the chosen service type to set its provider; nothing happens while ServiceTypeId
		/// is null.
		/// </summary>
		public void SelectedChangeServiceType()
		{
			if (ServiceTypeId != null)
			{
				Dictionary<string, object> obj = new Dictionary<string, object>();
				string sql = $@"select s.id, s.service_provider_id
                                          from t_service_type s
                                            where s.id ='{ServiceTypeId}'";
				obj = DataRequest.QueryDictionary(sql);
				if (Converter.Convert<int?>(obj["SERVICE_PROVIDER_ID"]) != null)
				{
					ServiceProviderId = Converter.Convert<int?>(obj["SERVICE_PROVIDER_ID"]);
				}
				if (Converter.Convert<int?>(obj["ID"]) != null)
				{
					// Assigns the id just read back to ServiceTypeId, so bindings get a second
					// change notice for it.
					ServiceTypeId = Converter.Convert<int?>(obj["ID"]);
				}
			}
		}

		/// <summary>
		/// 下载反馈
		/// </summary>
		public void DownloadFeeBack()
		{
			// Downloads the selected feedback file, saved under its stored FILE_NAME, into the
			// cache folder on a background worker and opens it.
			if (RowFeeBack == null)
			{
				return;
			}
			try
			{
				ObservableCollection<ImageParamter> ImageCollection = new ObservableCollection<ImageParamter>();
				string FileServerURL = Language.Get("server.file.url");
				string dir = AppDomain.CurrentDomain.BaseDirectory + "cache\\";
				BackgroundWorker bgw = new BackgroundWorker();
				bgw.DoWork += (ee, se) =>
				{
						// A file of the same name already in the cache is overwritten, since
						// WebClient.DownloadFile replaces existing files.
						string fileName = dir + RowFeeBack["FILE_NAME"].ToString();
						if (!Directory.Exists(dir))
						{
							Directory.CreateDirectory(dir);
						}
						WebClient webClient = new WebClient();
						webClient.DownloadFile(FileServerURL + '/' + RowFeeBack["FILE_ID"].ToString(), fileName);
						// Opens the file with its associated program; any exception here or in the
						// download is shown by the completion callback.
						Process.Start(fileName);
				};
				bgw.RunWorkerCompleted += (ew, sw) =>
				{
					if (sw.Error != null) MessageBox.Show(sw.Error.Message);
					IsLoadingImage = false;
				};
				bgw.RunWorkerAsync();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// 下载描述
		/// </summary>
		public void DownloadDescribe()
		{
			// Same flow as DownloadFeeBack, for the selected description attachment: download into
			// the cache under FILE_NAME, then open.
			if (RowDescrible == null)
			{
				return;
			}
			try
			{
				ObservableCollection<ImageParamter> ImageCollection = new ObservableCollection<ImageParamter>();
				string FileServerURL = Language.Get("server.file.url");
				string dir = AppDomain.CurrentDomain.BaseDirectory + "cache\\";
				BackgroundWorker bgw = new BackgroundWorker();
				bgw.DoWork += (ee, se) =>
				{
						string fileName = dir + RowDescrible["FILE_NAME"].ToString();
						if (!Directory.Exists(dir))
						{
							Directory.CreateDirectory(dir);
						}
						WebClient webClient = new WebClient();
						webClient.DownloadFile(FileServerURL + '/' + RowDescrible["FILE_ID"].ToString(), fileName);
						Process.Start(fileName);
				};
				bgw.RunWorkerCompleted += (ew, sw) =>
				{
					if (sw.Error != null) MessageBox.Show(sw.Error.Message);
					IsLoadingImage = false;
				};
				bgw.RunWorkerAsync();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// 删除图片
		/// </summary>
		public void ImageDelete()
		{
			// Sends ImageStr to the image-delete endpoint, with a timeout of 60000 instead of the
			// 300000 used elsewhere, and reloads the pictures on success.
			try
			{
				var request = new
				{
					image = ImageStr
				};
                if (string.IsNullOrEmpty(request.image))
				{
					MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
					return;
				}
				string json = JsonConvert.SerializeObject(request);
				Result<int?> result = DataRequest.Post<int?>("/order/deleteImage", json, 60000);
				if (result.Status == "success")
				{
					// LoadPicture fetches every image of order Id again, so the deleted one drops
					// out of Pictures.
					LoadPicture();
				}
				else
				{
					MessageBox.Show(Language.Get("Lang.DeleteFailed") + $":{result.Message}");
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(Language.Get("Lang.DeleteFailed") + $":{e.Message}");
			}
		}

		/// <summary>
		/// 增加问题描述附件
		/// </summary>
		public void AddAttachment()
		{
			// Reads the chosen file whole and Base64-encodes it on the calling thread. It then
			// posts it as a type 1 attachment for ProblemId on a background thread and reloads
			// DtDescribe.
			ObservableCollection<String> ImageCollection = new ObservableCollection<string>();
			OpenFileDialog dialog = new OpenFileDialog { Filter = "所有文件|*.*" };
			bool? openFileDialogResult = dialog.ShowDialog();
			if ((bool)openFileDialogResult && !string.IsNullOrEmpty(dialog.SafeFileName))
			{
				List<object> obj = new List<object>();
				// fileSuffix is everything after the first dot. Example: report.final.pdf gives
				// final.pdf; a name with no dot gives the whole name, since IndexOf returns -1 and
				// Substring starts at 0.
				var paramTwo = new { problemId = ProblemId, type = 1, fileName = dialog.SafeFileName, fileSuffix = dialog.SafeFileName.Substring(dialog.SafeFileName.IndexOf(".") + 1), file = Convert.ToBase64String(File.ReadAllBytes(dialog.FileName)) };//1.描述附件
				obj.Add(paramTwo);
				string json = JsonConvert.SerializeObject(obj);
				// The upload runs on its own thread, so the window stays usable while it runs; as
				// a background thread it does not keep the process alive when the app exits.
				Thread thread = new Thread(() =>
			  {

				  try
				  {
					  Result<int?> result = DataRequest.Post<int?>("/problem/add/att", json, 300000);
					  if (result.Status == "success")
					  {
						  string describe = $"select * from t_order_problem_att t where t.type=1 and t.problem_id=?";//图片描述
						  DtDescribe = DataRequest.Query(describe, new object[] { ProblemId }, true);
					  }
					  else
					  {
						  MessageBox.Show(Language.Get("Lang.RunFailed") + $":{result.Message}");
					  }
				  }
				  catch (Exception e)
				  {
					  Thread.Sleep(500);
				  }
			  })
				{
					IsBackground = true
				};
				thread.Start();
			}
		}

		/// <summary>
		/// 删除问题描述附件
		/// </summary>
		public void DeleteAttachment()
		{
			// Finds the attachment row id from FileIdDescrible, posts it to the delete endpoint,
			// and reloads DtDescribe on success.
			try
			{
				if(String.IsNullOrEmpty(FileIdDescrible))
				{
					MessageBox.Show(Language.Get("Lang.Alert.Select","Lang.Attachment"));
					return;
				}
				string str = $"select a.id from t_order_problem_att a where a.file_id=?";
				Dictionary<string, object> AttachmentData = DataRequest.QueryDictionary(str, new object[] { FileIdDescrible }, true);
				List<object> obj = new List<object>();
				// The id is sent as a string inside a one-element JSON array.
				var paramTwo = new
				{
					id = AttachmentData["ID"].ToString()
				};
				if (string.IsNullOrEmpty(paramTwo.id))
				{
					MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
					return;
				}
				obj.Add(paramTwo);
				string json = JsonConvert.SerializeObject(obj);
				// Uses the same 60000 timeout as ImageDelete; on failure the server's message is
				// appended to the delete-failed text.
				Result<int?> result = DataRequest.Post<int?>("/problem/delete/att", json, 60000);
				if (result.Status == "success")
				{
					string describe = $"select * from t_order_problem_att t where t.type=1 and t.problem_id=?";//图片描述
					DtDescribe = DataRequest.Query(describe, new object[] { ProblemId }, true);
				}
				else
				{
					MessageBox.Show(Language.Get("Lang.DeleteFailed") + $":{result.Message}");
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(Language.Get("Lang.DeleteFailed") + $":{e.Message}");
			}
		}

		/// <summary>
		/// Same flow as DownloadAttachment: read order Id's image ids, download each into the cache
		/// on a worker, then replace Pictures once.
		/// </summary>
		public void LoadPicture()
		{
			if (Id == null)
			{
				return;
			}
			try
			{
				ObservableCollection<ImageParamter> ImageCollection = new ObservableCollection<ImageParamter>();
				string FileServerURL = Language.Get("server.file.url");
				List<string> fileIds = DataRequest.QueryList<string>($"select distinct ot.image_id from (select distinct t.image_id,t.create_date from t_order_image t where t.order_id = {Id} order by t.create_date desc) ot", null);
				string dir = AppDomain.CurrentDomain.BaseDirectory + "cache\\";
				BackgroundWorker bgw = new BackgroundWorker();
				bgw.DoWork += (ee, se) =>
				{
					foreach (var fileId in fileIds)
					{
						string path = dir + DateTime.Now.ToString("yyyyMMddHHmmssfff");
						if (!Directory.Exists(dir))
						{
							Directory.CreateDirectory(dir);
						}
						WebClient webClient = new WebClient();
						webClient.DownloadFile(FileServerURL + '/' + fileId, path);
						ImageParamter image = new ImageParamter();
						image.ImageUrl = path;
						image.ImageId = fileId;
						ImageCollection.Add(image);
					}
				};
				bgw.RunWorkerCompleted += (ew, sw) =>
				{
					if (sw.Error != null) MessageBox.Show(sw.Error.Message);
					Pictures = ImageCollection;
					IsLoadingImage = false;
				};
				bgw.RunWorkerAsync();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Copies into first each entry of second whose key first lacks, so on a clash first's
		/// value wins. first is changed in place and returned. Example: first {A:1} and second
		/// {A:2, B:3} give {A:1, B:3}. A null first becomes a new empty dictionary, and a null
		/// second returns first unchanged.
		/// </summary>
		public Dictionary<string, object> MergeDictionary(Dictionary<string, object> first, Dictionary<string, object> second)
		{
			if (first == null)
			{
				first = new Dictionary<string, object>();
			}
			if (second == null)
			{
				return first;
			}

			foreach (var kv in second)
			{
				if (!first.ContainsKey(kv.Key))
				{
					first.Add(kv.Key, kv.Value);
				}
			}
			return first;
		}
	}
}
