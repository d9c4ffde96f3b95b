/*
 * Registers a plugin, exported through MEF under the IPlugin contract, that adds a permission tree
 * and a permission-filtered navigation menu to the host application. When the host calls Started,
 * SetPermissions first builds a tree of Node objects whose Tag1 strings are permission codes,
 * stores it in PermissionNode and, if the host keeps an IList<Node> under the "PermissionRoot"
 * application property, appends it there. Started then sets up the static DataRequest client from
 * the Account, Password and server.url values. It then reads the comma-separated "Permission"
 * property and adds one page link per matching code into seven group menus. Each group is
 * de-duplicated by display name through DistinctMenu, and the groups are wrapped in one top-level
 * menu added to PluginAPI.Environment.Menus, while Init does nothing, so all setup happens in
 * Started.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Common.Utils;
using PluginAPI;
using WELRINO.Base.Data;
using WELRINO.Base.Include;

namespace WELRINO.Base
{
    /// <summary>
    /// The named contract "IPlugin" together with the IPlugin type is what a MEF import must ask
    /// for to discover this class; changing either string or type hides the plugin from such an
    /// import.
    /// </summary>
    [Export("IPlugin", typeof(PluginAPI.IPlugin))]
    public class PluginImpl : PluginAPI.IPlugin
    {
        /// <summary>
        /// Fixed display name reported to the host; unlike the menu captions below, it is not
        /// looked up through Language.Get.
        /// </summary>
        public string Name => "海外仓管理";

        /// <summary>
        /// Reported to the host as this plugin's initialization position; the code here only
        /// returns the constant and does not use it itself.
        /// </summary>
        public int InitIndex => 0;

        /// <summary>
        /// Left empty, so nothing is prepared before Started; every piece of state this class sets
        /// (PermissionNode, DataRequest settings, menus) is created in Started.
        /// </summary>
        public void Init()
        {

        }

        /// <summary>
        /// Root of this plugin's permission tree, assigned by SetPermissions during Started; it
        /// stays null until Started has run.
        /// </summary>
        public Node PermissionNode { get; set; }

        /// <summary>
        /// Builds the permission tree first, then configures data access, then builds menus; the
        /// menu part depends on the "Permission" application property and the data part on
        /// "Account" and "Password", so all three must be present before this runs, because
        /// ToString on a missing (null) entry throws.
        /// </summary>
        public void Started()
        {
            /*生成权限授权菜单start*/
            SetPermissions();
            // DataRequest is configured through static members, so these assignments affect every
            // user of DataRequest in this assembly, not only this plugin instance.
            WELRINO.Base.Include.DataAccess.DataRequest.Client = new Common.DataClient();
            // The key and secret are the login values the host stored in
            // Application.Current.Properties; they are converted with ToString, so any stored
            // object type is accepted as long as it is not null.
            WELRINO.Base.Include.DataAccess.DataRequest.Key = Application.Current.Properties["Account"].ToString();
            WELRINO.Base.Include.DataAccess.DataRequest.Secret = Application.Current.Properties["Password"].ToString();
            var ResourceHelper = new LocalResource("");
            // The server address comes from the resource entry "server.url" through the static
            // LocalResource.FindResource lookup; a missing entry would make ToString throw and
            // stop Started before any menu is added.
            WELRINO.Base.Include.DataAccess.DataRequest.URL = LocalResource.FindResource("server.url").ToString();

            /////start
            IList<Menu> Menu = new List<Menu>();
            // Matching below is exact and case-sensitive, and the split does not trim, so "Depot,
            // Goods" yields "Depot" and " Goods", and only Depot matches; an empty property yields
            // one empty code that matches nothing.
            string[] perMissionArr = Application.Current.Properties["Permission"].ToString().Split(',');
            // Seven group menus are created up front and every one of them is added to the result
            // even if no permission fills it, so a user without matching codes still sees empty
            // groups.
            Menu menu = new Menu();
            menu.Name = Language.Get("Lang.Permissions.ExpressModelManagement");
            Menu menu2 = new Menu();
            menu2.Name = Language.Get("Lang.Permissions.WarehouseManagement");
            Menu menu3 = new Menu();
            menu3.Name = Language.Get("Lang.Permissions.CustomerManagement");
            Menu menu4 = new Menu();
            menu4.Name = Language.Get("Lang.Permissions.FinancialManagement");
            Menu menu7 = new Menu();
            menu7.Name = Language.Get("Lang.Permissions.SystemManagement");
            Menu menu8 = new Menu();
            // Group caption for the marketing pages filled by the "MarketingActivityManagement"
            // code.
            menu8.Name = Language.Get("Lang.MarketingActivityManagement");
            Menu menu9 = new Menu();
            // This group is the only one whose entry is added unconditionally after the loop, so
            // every user gets it regardless of permissions.
            menu9.Name = Language.Get("Lang.evveRenOrderManagement");
            // Items are appended in the order the codes appear in the permission string, not in
            // the order of the if blocks; for "Des,Depot" the group lists Destination Setting,
            // then Depot Management, then Warehouse Info.
            foreach (string m in perMissionArr)
            {
                // The Depot code is tested twice in this loop, here and again further down, so one
                // "Depot" code adds two different pages (depot management and warehouse info) to
                // the same group.
                if (m.ToString() == "Depot")//仓库管理
                {
                    menu.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.DepotManagement"),
                        Runner = new Runner()//仓库管理
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/LineChinel/WarehouseManagementPage.xaml"
                        }
                    });
                }
                // Each if is independent rather than an else-if chain, so a code can trigger more
                // than one block, as Depot and Sendout do.
                if (m.ToString() == "Expressmodel")//线路渠道设置
                {
                    menu.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.LineChannelSetting"),
                        Runner = new Runner()//线路渠道管理
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/LineChinel/ExpressModelListPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "Des")//目的地管理
                {
                    menu.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.DestinationSetting"),
                        Runner = new Runner()//目的地管理
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/LineChinel/DestinationManagementPage.xaml"
                        }
                    });
                }
                // Second page opened by the same Depot code; it is placed after the entry above
                // because the blocks run in source order for one code.
                if (m.ToString() == "Depot")//仓库信息
                {
                    menu.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.WarehouseInfo"),
                        Runner = new Runner()//仓库信息
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/LineChinel/WarehouseInfo.xaml"
                        }
                    });
                }
                if (m.ToString() == "WayBillNumber")//运单号管理
                {
                    menu.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.WaybillNumberManagement"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/LineChinel/WaybillNumberManagementPage.xaml"
                        }
                    });
                }
                // Either code opens the same page; when a user has both, two identical entries are
                // added here and DistinctMenu later keeps only the first.
                if (m.ToString() == "CostPriceManagement" || m.ToString() == "CostPriceListManagement")//成本价管理
                {
                    menu.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.CostPriceManagement"),
                        Runner = new Runner()//成本价管理
                        {
                            Link = @"pack://application:,,,/WELRINO.Base;component/Views/ServiceProvider/SupplierCostManagementPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "W_ServiceProvider")//服务商管理
                {
                    menu.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.ServiceProviderManage"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/ServiceProvider/ServiceProviderManagementPage.xaml"
                        }
                    });
                }
                // Both the W_ and R_ codes lead to the same page, so holding both yields a
                // duplicate that DistinctMenu removes.
                if (m.ToString() == "W_ServiceType" || m.ToString() == "R_ServiceType")//服务类型管理
                {
                    menu.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.ServiceTypeManage"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/ServiceProvider/ServiceTypeManagementPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "W_TrackingMap")//跟踪号映射
                {
                    menu.Items.Add(new Menu
                    {
                        Name =Language.Get("Lang.TrackMap"),
                        Runner = new Runner()//跟踪号映射
                        {
                            Link = @"pack://application:,,,/WELRINO.Base;component/Views/LineChinel/TrackMappingPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "W_TrackingConfig")//跟踪号配置管理
                {
                    menu.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.TrackManage"),
                        Runner = new Runner()//跟踪号设置
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/LineChinel/TrackSettingPage.xaml"
                        }
                    });
                }
                // From here the entries go to the warehouse group (menu2) instead of the express
                // model group.
                if (m.ToString() == "Goods")//SKU查询
                {
                    menu2.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.SKUQuery"),
                        Runner = new Runner()//SKU查询
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/WarehouseManage/SKUManage/SKUManagePage.xaml"
                        }
                    });
                }
                if (m.ToString() == "Inventory")//库存查询
                {
                    menu2.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.InventoryQuery"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/WarehouseManage/InventoryQueryPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "Sendin")//入库查询
                {
                    menu2.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.InboundQuery"),
                        Runner = new Runner()//入库查询
                        {
                            Link = @"pack://application:,,,/WELRINO.Base;component/Views/WarehouseManage/InBoundRecordPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "InBoundOrderTrack")
                {
                    menu2.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.ShippingTrackingManage"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/WarehouseManage/InBoundTrack/InBoundTrackManagePage.xaml"
                        }
                    });
                }
                // One Sendout code adds two pages to the warehouse group: outbound query and order
                // problems.
                if (m.ToString() == "Sendout")
                {
                    menu2.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.OutBoundQuery"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/WarehouseManage/OutBoundRecordQueryPage.xaml"
                        }
                    });
                    menu2.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.OrderProblemM"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/WarehouseManage/OrderProblemOfWelrinoPage.xaml"
                        }
                    });
                }
                // Placed in the warehouse group even though its page lives under the
                // CustomerManage views folder.
                if (m.ToString() == "OutOrderTrackManage")//客户端订单跟踪
                {
                    menu2.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.OutOrderTrackManage"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/CustomerManage/OrderTrackManagePage.xaml"
                        }
                    });
                }
                // Customer group (menu3) entries start here.
                if (m.ToString() == "CustomerSpecialPriceManagement")//客户特价管理
                {
                    menu3.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.CustomerSpecialPriceManagement"),
                        Runner = new Runner()//客户特价管理
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/CustomerManage/CustomerPricePage.xaml"
                        }
                    });
                }
                if (m.ToString() == "CustomerClaimsManage")//客户赔偿管理
                {
                    menu3.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.CustomerClaimsManage"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/CustomerManage/CustomerClaimsManagementPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "InventoryDataCompensationList")//库存数据补偿清单
                {
                    menu3.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.InventoryDataCompensationList"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/CustomerManage/CustomerCompensationListPage.xaml"
                        }
                    });
                }
                // Financial group (menu4) entries start here and run through CostInquiry.
                if (m.ToString() == "BillWarehouse")//入库费账单
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.WarehousingFeeManagement"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/FinanceManage/WarehousingFeeManagePage.xaml"
                        }
                    });
                }
                if (m.ToString() == "BillSendout")//出库费账单
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.ShippingFeeManagement"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/FinanceManage/ShippingFeeManagementPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "Bill")//账单查询
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.BillingInquiry"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/FinanceManage/BillIManagePage.xaml"
                        }
                    });
                }
                if (m.ToString() == "Indemnity")//赔偿管理
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.Indemnity"),
                        Runner = new Runner()
                        {
                            Link = @"pack://application:,,,/WELRINO.Base;component/Views/FinanceManage/IndemnityPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "Replenishment")//补款
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.Replenishment"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/FinanceManage/ReplenishmentPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "ServiceBill")//服务商账单
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.ServiceBill"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/ServiceProvider/ServiceProviderBillPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "ServiceProviderPayment")//服务商结付
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.ServiceProviderPayment"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/ServiceProvider/ServiceProviderPaymentPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "ServiceProviderRefund")//服务商退款
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.ServiceProviderRefund"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/ServiceProvider/ServiceProviderRefundPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "CheckPrice")//核价
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.CheckPrice"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/FinanceManage/CheckPricesPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "PreliminaryCost") //预估成本--3.14新增
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.EstimatedCost"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/FinanceManage/EstimatedCostPage.xaml"
                        }
                    });
                }
                if (m.ToString() == "CostInquiry")//成本查询--11.06新增
                {
                    menu4.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.CostInquiry"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/FinanceManage/CostInquiryPage.xaml"
                        }
                    });
                }
                // The caption here is a fixed literal rather than a Language.Get key, so this
                // entry is not switched when the language changes.
                if (m.ToString() == "W_SystemTool")//系统设置
                {
                    menu7.Items.Add(new Menu
                    {
                        Name = "系统设置",
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/CF/SystemSettingPage.xaml"
                        }
                    });
                }
                // One MarketingActivityManagement code adds both marketing pages, group buying
                // first and contract plan second.
                if (m.ToString() == "MarketingActivityManagement")
                { 
                    menu8.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.GroupBuyingManagement"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/MarketingActivityManagement/GroupBuyingActivityManagementPage.xaml"
                        }
                    });
                    menu8.Items.Add(new Menu
                    {
                        Name = Language.Get("Lang.ContractPlan"),
                        Runner = new Runner()
                        {
                            Link = "pack://application:,,,/WELRINO.Base;component/Views/MarketingActivityManagement/ContractPlanManagementPage.xaml"
                        }
                    });
                }
            }
            // Added after the loop with no permission test, so the order management page is shown
            // to every user.
            menu9.Items.Add(new Menu
            {
                Name = Language.Get("Lang.OrderManagement"),
                Runner = new Runner()
                {
                    Link = "pack://application:,,,/WELRINO.Base;component/Views/OrderManagementFor8Exp/OutBoundRecordQueryPage.xaml"
                }
            });
            // The groups are de-duplicated and added in this fixed order, which is the order they
            // appear under the top-level menu: express model, warehouse, customer, financial,
            // system, marketing, order.
            Menu.Add(DistinctMenu(menu));
            Menu.Add(DistinctMenu(menu2));
            Menu.Add(DistinctMenu(menu3));
            Menu.Add(DistinctMenu(menu4));
            Menu.Add(DistinctMenu(menu7));
            Menu.Add(DistinctMenu(menu8));
            Menu.Add(DistinctMenu(menu9));
            // All groups are wrapped in one top-level entry so the plugin contributes a single
            // node to the host's menu list.
            Menu menuTemp = new Menu();
            menuTemp.Name = Language.Get("Lang.WELRINO");
            foreach (var v in Menu)
            {
                menuTemp.Items.Add(v);
            }
            // The host menu collection is only appended to; each call of Started adds another
            // top-level entry.
            PluginAPI.Environment.Menus.Add(menuTemp);

        }

        /// <summary>
        /// Removes entries whose Name repeats an earlier entry in the same group, keeping the
        /// first; it changes the passed menu's Items in place and returns the same instance so
        /// calls can be chained into Menu.Add.
        /// </summary>
        public Menu DistinctMenu(Menu menu)
        {
            // An entry is kept only when the first index with its Name equals its own index; for
            // names [A, B, A] the indexes of first matches are 0, 1, 0, so positions 0 and 1
            // survive and position 2 is dropped. Names are localized captions, so two different
            // links with the same caption also collapse.
            menu.Items = menu.Items.ToList().Where((x, i) => menu.Items.ToList().FindIndex(z => z.Name == x.Name) == i).ToList();//去重复,根据name
            return menu;
        }

        /// <summary>
        /// Builds a fixed tree of permission nodes; Name is the localized caption and Tag1 the
        /// permission code, and several codes (Depot, Goods, Sendout, Bill and others) are the same
        /// strings Started matches against the "Permission" list.
        /// </summary>
        private void SetPermissions()
        {
            //权限菜单
            Node menuTemp = new Node()
            {
                Name = Language.Get("Lang.Permissions.WELRINO"),
                IsSelected = false,
            };
            // PermissionNode is assigned before the tree is filled; children are attached later to
            // the same object, so the property ends up holding the complete tree.
            PermissionNode = menuTemp;
            // Holds the single "Select All" node that sits directly under the plugin root.
            ObservableCollection<Node> good6 = new ObservableCollection<Node>();
            // Every group below is a child of this "Select All" node, giving the shape root →
            // Select All → groups → permissions.
            Node good4 = new Node
            {
                Name = Language.Get("Lang.SelectAll"),
            };
            // Collects the top-level groups; they appear in the order added: customer, data
            // permissions, warehouse, express model, financial, customer data management,
            // marketing.
            ObservableCollection<Node> good3 = new ObservableCollection<Node>();
            Node good2 = new Node
            {
                Name = Language.Get("Lang.Permissions.CustomerManagement"),
            };
            // Leaf permissions of the customer group; these nodes have no children.
            ObservableCollection<Node> good1 = new ObservableCollection<Node>();
            good1.Add(new Node() { Name = Language.Get("Lang.Permissions.ClientBalance"), Tag1 = "CustomerBalanceInquiry" });
            good1.Add(new Node() { Name = Language.Get("Lang.Permissions.CustomerClaimsManage"), Tag1 = "CustomerClaimsManage" }); 
            good1.Add(new Node() { Name = Language.Get("Lang.Permissions.CustomerOrderStatemenAnalysis"), Tag1 = "CustomerOrderStatemenAnalysis" }); 
            good1.Add(new Node() { Name = Language.Get("Lang.Permissions.CustomerSpecialDiscountManagement"), Tag1 = "CustomerSpecialDiscountManagement" }); 
            good1.Add(new Node() { Name = Language.Get("Lang.Permissions.CustomerSpecialPrice"), Tag1 = "CustomerSpecialPriceManagement" }); 
            good1.Add(new Node() { Name = Language.Get("Lang.Permissions.InventoryDataCompensationList"), Tag1 = "InventoryDataCompensationList" }); 
            good2.Children = good1;
            good3.Add(good2); 
            // Group of data-scope permissions, separate from the page permissions of the other
            // groups.
            Node good22 = new Node
            {
                Name = Language.Get("Lang.Permissions.DataPermition"),
            };
            ObservableCollection<Node> good20 = new ObservableCollection<Node>();
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.BillData"), Tag1 = "BillData" });
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.CurstorInfoManagementData"), Tag1 = "CurstorInfoManagementData" }); 
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.CustomerDataManagementData"), Tag1 = "CustomerDataManagementData" }); 
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.InventoryData"), Tag1 = "InventoryData" }); 
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.OutOrderTrackManageDate"), Tag1 = "OutOrderTrackManageDate" });
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.SKUQueryData"), Tag1 = "SKUQueryData" });
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.SQL"), Tag1 = "SQL" });
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.SendInTrackData"), Tag1 = "SendInTrackData" });
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.SendinData"), Tag1 = "SendinData" });
            good20.Add(new Node() { Name = Language.Get("Lang.Permissions.SendoutData"), Tag1 = "SendoutData" });
            good22.Children = good20;
            good3.Add(good22);
         
            //仓库总仓
            Node good12 = new Node
            {
                Name = Language.Get("Lang.Permissions.WarehouseManagement"),
            };
            ObservableCollection<Node> good10 = new ObservableCollection<Node>();
            // This node carries its own code "Goods" and also has child codes, so a parent can
            // grant a page while its children grant actions on it.
            Node good9 = new Node
            {
                Name = Language.Get("Lang.Permissions.Goods"),
                Tag1 = "Goods"
            };
            ObservableCollection<Node> good8 = new ObservableCollection<Node>();
            good8.Add(new Node() { Name = Language.Get("Lang.Permissions.ClassificationSet"),Tag1= "ClassificationSet" });
            good8.Add(new Node() { Name = Language.Get("Lang.Permissions.GoodsAdd"), Tag1 = "GoodsAdd" });
            good8.Add(new Node() { Name = Language.Get("Lang.Permissions.BatchPrintSku"), Tag1 = "GoodsBatchPrintSku" });
            good8.Add(new Node() { Name = Language.Get("Lang.Permissions.GoodsDelete"), Tag1 = "GoodsDelete" });
            good8.Add(new Node() { Name = Language.Get("Lang.Permissions.GoodsInventoryRec"), Tag1 = "GoodsInventoryRec" });
            good8.Add(new Node() { Name = Language.Get("Lang.Permissions.ManuallySynchronizeInventory"), Tag1 = "GoodsManuallySync" });
            good8.Add(new Node() { Name = Language.Get("Lang.Permissions.GoodsMod"), Tag1 = "GoodsMod" });
            good9.Children = good8;
            good10.Add(good9);
            // Same caption key as the "Sendin" node added below, so two entries here can show
            // identical text while holding different codes.
            good10.Add(new Node() { Name = Language.Get("Lang.Permissions.InBoundOrderTrack"), Tag1 = "InBoundOrderTrack" });
            // Inventory page code with three synchronization actions as children.
            good10.Add(new Node()
            {
                Name = Language.Get("Lang.Permissions.InventoryQuery"),
                Tag1 = "Inventory",
                Children = new ObservableCollection<Node>()
                    {
                        new Node(){Name = Language.Get("Lang.Permissions.HandSync"),Tag1="HandSync" },
                        new Node(){Name = Language.Get("Lang.Permissions.InventorySync"),Tag1="InventorySync" },
                        new Node(){Name = Language.Get("Lang.Permissions.SynchronizedSKU"),Tag1="SynchronizedSKU" },
                    }
            });
            good10.Add(new Node() { Name = Language.Get("Lang.Permissions.OutOrderTrackManage"), Tag1 = "OutOrderTrackManage" });

            // Inbound records page; its second child uses the caption key of an outbound action
            // but carries the code "SendinSend".
            good10.Add(new Node()
            {
                Name = Language.Get("Lang.Permissions.InBoundOrderTrack"),
                Tag1 = "Sendin",
                Children = new ObservableCollection<Node>()
                    {
                        new Node(){Name = Language.Get("Lang.Permissions.SendinEdit"),Tag1="SendinEdit" },
                        new Node(){Name = Language.Get("Lang.Permissions.SendoutSend"),Tag1="SendinSend" }
                    }
            });
            // Outbound page; the edit action has its own child, making this the deepest branch of
            // the tree (root, Select All, group, Sendout, SendoutEdit, UpdateSkuWeight).
            good10.Add(new Node()
            {
                Name = Language.Get("Lang.Permissions.OutBoundQuery"),
                Tag1 = "Sendout",
                Children = new ObservableCollection<Node>()
                    {
                        new Node(){ Name = Language.Get("Lang.Permissions.SendoutCancel"),Tag1="SendoutCancel"},
                        new Node(){Name = Language.Get("Lang.Permissions.SendoutEdit"),Tag1="SendoutEdit" ,Children=new ObservableCollection<Node>(){
                            new Node(){Name = Language.Get("Lang.Permissions.UpdateSkuWeight"),Tag1="UpdateSkuWeight" },
                        } },
                        new Node(){Name = Language.Get("Lang.Permissions.CalcPrice"),Tag1="SendoutReCal" },
                        new Node(){Name = Language.Get("Lang.Permissions.ForwardToTheWarehouse"),Tag1="SendoutSend" },
                        new Node(){Name = Language.Get("Lang.Permissions.W_Billing"),Tag1="W_Billing" }
                    }
            });
            // A separate code for the older outbound view, not matched by any menu block in
            // Started.
            good10.Add(new Node() { Name = Language.Get("Lang.Permissions.SendoutOld"), Tag1 = "SendoutOld" });
            good12.Children = good10;
            good3.Add(good12);
            //生成物流
            Node good42 = new Node
            {
                Name = Language.Get("Lang.Permissions.ExpressModelManagement"),
            };
            // Children of the express model group; captions repeat for some entries, but each
            // carries its own Tag1 code.
            ObservableCollection<Node> good39 = new ObservableCollection<Node>();
            // Area page permission with add and delete actions.
            Node good38 = new Node
            {
                Name = Language.Get("Lang.Permissions.SetPartition"),
                Tag1 = "Area",
                Children = new ObservableCollection<Node>()
                    {
                        new Node(){Name = Language.Get("Lang.Permissions.AreaAdd"),Tag1="AreaAdd"},
                        new Node(){Name = Language.Get("Lang.Permissions.AreaDelete"),Tag1="AreaDelete"},
                    }
            };
            good39.Add(good38);
            // Only "CostPriceListManagement" is granted here, which is one of the two codes that
            // open the cost price page in Started.
            good39.Add(new Node() { Name = Language.Get("Lang.Permissions.CostPriceManagement"), Tag1 = "CostPriceListManagement" });
            good39.Add(new Node() { Name = Language.Get("Lang.Permissions.DepotManagement"), Tag1 = "Depot" });

            Node good33 = new Node
            {
                Name = Language.Get("Lang.Permissions.DestinationSetting"),
                Tag1 = "Des",
                Children = new ObservableCollection<Node>()
                    {
                        new Node(){Name = Language.Get("Lang.Permissions.DesAdd"),Tag1="DesAdd"},
                        new Node(){Name = Language.Get("Lang.Permissions.DesDelete"),Tag1="DesDelete"},
                        new Node(){Name = Language.Get("Lang.Permissions.DesUpdate"),Tag1="DesUpdate"},
                    }
            };
            good39.Add(good33);
            Node good26 = new Node
            {
                Name = Language.Get("Lang.Permissions.LineChannelSetting"),
                Tag1 = "Expressmodel",
                Children=new ObservableCollection<Node>(){
                        new Node(){Name = Language.Get("Lang.Permissions.ExpressmodelAdd"),Tag1="ExpressmodelAdd"},
                        new Node(){Name = Language.Get("Lang.Permissions.ExpressmodelDelete"),Tag1="ExpressmodelDelete"},
                        new Node(){Name = Language.Get("Lang.Permissions.ExpressmodelUpdate"),Tag1="ExpressmodelUpdate"},
                    }
            };
            good39.Add(good26);
            // This and the later "W_ServiceProvider" entry share a caption; only
            // "W_ServiceProvider" is tested when building menus.
            good39.Add(new Node() { Name = Language.Get("Lang.Permissions.ServiceProviderManage"), Tag1 = "ServicePManage" });
            Node good18 = new Node
            {
                Name = Language.Get("Lang.Permissions.ServiceProviderManage"),
                Tag1="ServiceProviderManage",
                Children = new ObservableCollection<Node>() { new Node() { Name = Language.Get("Lang.Permissions.R_ServiceProvider"), Tag1 = "R_ServiceProvider" } }
            };
            good39.Add(good18);
            good39.Add(new Node() { Name = Language.Get("Lang.Permissions.ServiceTypeManage"), Tag1 = "ServiceTypeManage" });
            good39.Add(new Node() { Name = Language.Get("Lang.Permissions.TrackManagement"), Tag1 = "TrackManage" });
            good39.Add(new Node() { Name = Language.Get("Lang.Permissions.TrackMap"), Tag1 = "TrackMap" });
            // Code matched by Started to show the service provider management page.
            good39.Add(new Node() { Name = Language.Get("Lang.Permissions.ServiceProviderManage"), Tag1 = "W_ServiceProvider" });
            // Code matched by Started, together with R_ServiceType, for the service type page.
            good39.Add(new Node() { Name = Language.Get("Lang.Permissions.ServiceTypeManage"), Tag1 = "W_ServiceType" });
            // Code matched by Started for the tracking settings page, with a read code as child.
            Node good15 = new Node
            {
                Name = Language.Get("Lang.Permissions.TrackSetting"),
                Tag1 = "W_TrackingConfig",
                Children = new ObservableCollection<Node>() { new Node() { Name = Language.Get("Lang.Permissions.R_TrackingConfig"), Tag1 = "R_TrackingConfig" } },
            };
            good39.Add(good15);

            // Code matched by Started for the tracking map page; its child repeats the
            // W_ServiceType code already listed in this group.
            Node good35 = new Node
            {
                Name = Language.Get("Lang.Permissions.TrackMap"),
                Tag1 = "W_TrackingMap",
                Children = new ObservableCollection<Node>() { new Node() { Name = Language.Get("Lang.Permissions.ServiceTypeManage"), Tag1 = "W_ServiceType" } },
            };
            good39.Add(good35);
            // Code matched by Started for the waybill number page, with add, delete and import
            // actions.
            Node good44 = new Node
            {
                Name = Language.Get("Lang.Permissions.WaybillNumberManagement"),
                Tag1 = "WayBillNumber",
                Children = new ObservableCollection<Node>()
                    {
                        new Node(){Name = Language.Get("Lang.Permissions.WayBillNumberAdd"),Tag1="WayBillNumberAdd"},
                        new Node(){Name = Language.Get("Lang.Permissions.WayBillNumberDel"),Tag1="WayBillNumberDel"},
                        new Node(){Name = Language.Get("Lang.Permissions.WayBillNumberImport"),Tag1="WayBillNumberImport" },
                    }
            };
            good39.Add(good44);
            good42.Children = good39;
            good3.Add(good42);
            //生成财务
            Node good67 = new Node
            {
                Name = Language.Get("Lang.Permissions.FinancialManagement"),
            };
            // Children of the financial group, mixing pages with action children and plain leaf
            // codes.
            ObservableCollection<Node> good65 = new ObservableCollection<Node>();
            // Accounts receivable page with a single edit action.
            Node good64 = new Node
            {
                Name = Language.Get("Lang.Permissions.AccountReceivable"),
                Tag1="AccountReceivable",
                Children =new ObservableCollection<Node>(){
                        new Node(){Name = Language.Get("Lang.Permissions.Edit"),Tag1="AccountEdit" },
                    }
            };
            good65.Add(good64);
            // Code "Bill" is matched by Started for the billing inquiry page; its children are
            // actions on bills.
            Node good48 = new Node
            {
                Name = Language.Get("Lang.Permissions.BillInquiry"),
                Tag1="Bill",
                Children =new ObservableCollection<Node>(){
                        new Node(){Name = Language.Get("Lang.Permissions.DeleteBill"),Tag1="BillDelete" },
                        new Node(){Name = Language.Get("Lang.Permissions.BillDetail"),Tag1="BillDetail" },
                        new Node(){Name = Language.Get("Lang.Permissions.Deduction"),Tag1="BillPay" },
                        new Node(){Name = Language.Get("Lang.Permissions.BillRelease"),Tag1="BillRelease" },
                        new Node(){Name = Language.Get("Lang.Permissions.Collection"),Tag1="Collection" },
                        new Node(){Name = Language.Get("Lang.Permissions.Deadline"),Tag1="Deadline" },
                        new Node(){Name = Language.Get("Lang.Permissions.Download"),Tag1="Download" }
                    }
            };
            good65.Add(good48);
            Node good51 = new Node
            {
                Name = Language.Get("Lang.Permissions.BillSendout"),
                Tag1="BillSendout",
                Children =new ObservableCollection<Node>(){
                        new Node(){Name = Language.Get("Lang.Permissions.GenerateBills"),Tag1="BillSendoutAdd" }
                    }
            };
            good65.Add(good51);
            // Code matched by Started for the warehousing fee page; its caption key lacks the
            // "Permissions" prefix the other captions use.
            Node good60 = new Node
            {
                Name = Language.Get("Lang.WarehousingFeeManagement"),
                Tag1="BillWarehouse",
                Children =new ObservableCollection<Node>(){
                        new Node(){Name = Language.Get("Lang.Permissions.GenerateBills"),Tag1="BillWarehouseAdd" }
                    }
            };
            good65.Add(good60);
            Node good53 = new Node
            {
                Name = Language.Get("Lang.Permissions.Charge"),
                Tag1="Charge",
                Children =new ObservableCollection<Node>(){
                        new Node(){Name = Language.Get("Lang.Permissions.ChargeAdd"),Tag1="ChargeAdd" },
                        new Node(){Name = Language.Get("Lang.Permissions.ChargeDelete"),Tag1="ChargeDelete" },
                        new Node(){Name = Language.Get("Lang.Permissions.ChargeUpdate"),Tag1="ChargeUpdate" },
                    }
            };
            good65.Add(good53);
            good65.Add(new Node() { Name = Language.Get("Lang.Permissions.CheckPrice"), Tag1 = "CheckPrice" });
            Node good28 = new Node
            {
                Name = Language.Get("Lang.Permissions.ClientFunds"),
                Tag1="ClientFunds",
                Children =new ObservableCollection<Node>(){
                        new Node(){Name = Language.Get("Lang.Permissions.TransactionHistoryQuery"),Tag1="TransactionHistoryQuery" },
                        new Node(){Name = Language.Get("Lang.Permissions.Chargeback"),Tag1="Withhold" }
                    }
            };
            good65.Add(good28);
            Node good23 = new Node
            {
                Name = Language.Get("Lang.Permissions.Compensation"),
                Tag1="Compensation",
                Children =new ObservableCollection<Node>(){
                        new Node(){Name = Language.Get("Lang.Permissions.CompensationAdd"),Tag1="CompensationAdd" }
                    }
            };
            good65.Add(good23);
            // These leaf codes (CostInquiry, Indemnity, PreliminaryCost, Replenishment,
            // ServiceBill, ServiceProviderPayment, ServiceProviderRefund) each match one financial
            // page in Started.
            good65.Add(new Node() { Name = Language.Get("Lang.Permissions.CostInquiry"), Tag1 = "CostInquiry" });
            good65.Add(new Node() { Name = Language.Get("Lang.Permissions.Reparations"), Tag1 = "Indemnity" });
            good65.Add(new Node() { Name = Language.Get("Lang.Permissions.EstimatedCost"), Tag1 = "PreliminaryCost" });
            good65.Add(new Node() { Name = Language.Get("Lang.Permissions.Replenishment"), Tag1 = "Replenishment" });
            good65.Add(new Node() { Name = Language.Get("Lang.Permissions.ServiceProviderBill"), Tag1 = "ServiceBill" });
            good65.Add(new Node() { Name = Language.Get("Lang.Permissions.ServiceProviderPayment"), Tag1 = "ServiceProviderPayment" });
            good65.Add(new Node() { Name = Language.Get("Lang.Permissions.ServiceProviderRefund"), Tag1 = "ServiceProviderRefund" });

            good67.Children = good65;
            good3.Add(good67);

            // Its only child is the W_SystemTool code that Started uses for the system settings
            // page.
            Node good156 = new Node
            {
                Name = Language.Get("Lang.Permissions.CustomerDataManagement"),
            };
            good156.Children = new ObservableCollection<Node>() {
                            new Node(){Name = Language.Get("Lang.Permissions.SystemTools"),Tag1="W_SystemTool" },
                        };
            good3.Add(good156);
            // 新增2020/01/19
            good3.Add(new Node() { Name = Language.Get("Lang.Permissions.MarketingActivityManagement"), Tag1 = "MarketingActivityManagement" });
            // Attaching the groups only now is enough because the nodes are referenced, not copied
            // into the parent, so the earlier PermissionNode assignment sees them.
            good4.Children = good3;
            good6.Add(good4);
            menuTemp.Children = good6;

            // The tree is registered with the host only when "PermissionRoot" holds an
            // IList<Node>; if it is missing or another type, PermissionNode is set but not shared.
            if (Application.Current.Properties["PermissionRoot"] as IList<Node> != null)
            {
                IList<Node> PermissionRoot = Application.Current.Properties["PermissionRoot"] as IList<Node>;

                // Appends to the list the host already stores; each call of SetPermissions adds
                // one more root node.
                PermissionRoot.Add(PermissionNode);

                // Writes the same list object back under the same key; since the list was changed
                // in place, the property already holds the added node.
                Application.Current.Properties["PermissionRoot"] = PermissionRoot;
            }
            //生成权限授权菜单end
        }
         
    }
}
