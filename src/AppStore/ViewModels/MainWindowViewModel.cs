/*
 * Runs a desktop catalogue of downloadable apps across four tabs (levels 0 to 3). GetAppList
 * fetches pages from AppOperate. SetAppInfo marks each item as downloadable, runnable or
 * upgradable from the folders under app_install_path. CheckAuthority decides, before a download or
 * launch, whether purchase or VIP rights allow it. Tabs 0 and 2 show flat lists addressed by
 * position, while tabs 1 and 3 group items by material type and pass AppInfo objects. Launched
 * programs are polled by a five-second timer and reported when they exit, and a local SocketServer
 * and a WebSocketClient feed outside requests into the same permission and launch paths.
 */
using AppStore.Helpers;
using AppStore.Models;
using AppStore.protocol;
using AppStore.Views;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;
using SocketOper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace AppStore.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        /// <summary>
        /// Page sizes sent as the count for each tab's list request in GetAppList. For tabs 1 and
        /// 3, InitGroupedItemList compares the number of groups a page started with this size to
        /// decide whether more pages remain, so changing a value also changes when scroll loading
        /// stops.
        /// </summary>
        private int page_size_0 = 10;
        private int page_size_1 = 10;
        private int page_size_2 = 100;
        private int page_size_3 = 10;
        /// <summary>
        /// Index of the visible tab, 0 to 3. It selects which start position, page size, list and
        /// request GetAppList uses, and which grid OnTabShowCommand shows. It starts at 1 to match
        /// the grid that InitUI shows on the first init.
        /// </summary>
        private int curr_vip_level = 1;
        /// <summary>
        /// Gate for GetAppList: while it is false, no further page is requested. It is cleared when
        /// a page comes back empty or a grouped page is short. Tab switches, type changes,
        /// OnBuySeries and ClearUIData set it again, so scrolling can load more.
        /// </summary>
        private bool bScrollUpdate = true;
        private int curr_motion = 1;
        private int curr_effect = 1;
        /// <summary>
        /// Counts from the last get_scene_info message of a local client, forwarded to the web
        /// socket peer in MethodRead.
        /// </summary>
        private int motion_num = 5;
        private int effect_num = 10;
        private bool enable_log = true;
        private bool bMainWndShow;

        public int FontSize
        {
            get
            {
                return config.Config.font_size;
            }
        }

        public string FontName
        {
            get
            {
                return config.Config.font_name;
            }
        }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Programs started by CheckToStartProcessAsync, each with its usage record. An entry
        /// leaves the list only in LoopToCloseProcee once the program has exited, or in
        /// ForceToCloseProcess when it is killed; both run under lockObject.
        /// </summary>
        public List<UserMaterialProcess> userMaterialProcessList;
        List<AppFullInfo> appFullInfos;
        /// <summary>
        /// Collected items seen while building the tab 1 and tab 3 lists. The download and delete
        /// handlers replace entries here by id, so these copies stay in step with the displayed
        /// AppInfo.
        /// </summary>
        List<AppInfo> userCollectList_1;
        List<AppInfo> userCollectList_3;
        List<UserCollectInfo> userCollectInfos;
        /// <summary>
        /// Serialises the five-second process sweep in CheckCloseProcess against
        /// ForceToCloseProcess, so the process list is not swept and killed at the same moment.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// Held while download progress, collection toggles and grouped-list updates change AppInfo
        /// fields and the collection lists.
        /// </summary>
        private object lockObjectCollect = new object();

        private ObservableCollection<AppInfo> _Items_3;
        public ObservableCollection<AppInfo> Items_3
        {
            get => _Items_3;
            set
            {
                if (Equals(_Items_3, value))
                    return;
                _Items_3 = value;
                OnPropertyChanged(nameof(Items_3));
            }
        }

        private ObservableCollection<AppInfo> _Items_2;
        public ObservableCollection<AppInfo> Items_2
        {
            get => _Items_2;
            set
            {
                if (Equals(_Items_2, value))
                    return;
                _Items_2 = value;
                OnPropertyChanged(nameof(Items_2));
            }
        }

        private ObservableCollection<AppInfo> _Items_1;
        public ObservableCollection<AppInfo> Items_1
        {
            get => _Items_1;
            set
            {
                if (Equals(_Items_1, value))
                    return;
                _Items_1 = value;
                OnPropertyChanged(nameof(Items_1));
            }
        }

        /// <summary>
        /// Flat list for tab 0. MergeItems sets each entry's index to its position here, and the
        /// tab 0 commands look items up by that position.
        /// </summary>
        private ObservableCollection<AppInfo> _Items_0;
        public ObservableCollection<AppInfo> Items_0
        {
            get => _Items_0;
            set
            {
                if (Equals(_Items_0, value))
                    return;
                _Items_0 = value;
                OnPropertyChanged(nameof(Items_0));
            }
        }

        /// <summary>
        /// Tab 1 items split into groups by material type, in the order the server returns them.
        /// Each group points at its ComboItems_1 entry. OnAppTypeSelectedChanged replaces the
        /// collection whenever the type selection changes.
        /// </summary>
        private ObservableCollection<GroupedItems> _GroupedItemsList_1;
        public ObservableCollection<GroupedItems> GroupedItemsList_1
        {
            get => _GroupedItemsList_1;
            set
            {
                if (Equals(_GroupedItemsList_1, value))
                    return;
                _GroupedItemsList_1 = value;
                OnPropertyChanged(nameof(GroupedItemsList_1));
            }
        }

        private ObservableCollection<GroupedItems> _GroupedItemsList_3;
        public ObservableCollection<GroupedItems> GroupedItemsList_3
        {
            get => _GroupedItemsList_3;
            set
            {
                if (Equals(_GroupedItemsList_3, value))
                    return;
                _GroupedItemsList_3 = value;
                OnPropertyChanged(nameof(GroupedItemsList_3));
            }
        }

        private AppInfo _SelectedItem_0;
        public AppInfo SelectedItem_0
        {
            get => _SelectedItem_0;
            set
            {
                if (Equals(_SelectedItem_0, value))
                    return;
                _SelectedItem_0 = value;
                OnPropertyChanged(nameof(SelectedItem_0));
            }
        }

        private AppInfo _SelectedItem_1;
        public AppInfo SelectedItem_1
        {
            get => _SelectedItem_1;
            set
            {
                if (Equals(_SelectedItem_1, value))
                    return;
                _SelectedItem_1 = value;
                OnPropertyChanged(nameof(SelectedItem_1));
            }
        }

        private AppInfo _SelectedItem_2;
        public AppInfo SelectedItem_2
        {
            get => _SelectedItem_2;
            set
            {
                if (Equals(_SelectedItem_2, value))
                    return;
                _SelectedItem_2 = value;
                OnPropertyChanged(nameof(SelectedItem_2));
            }
        }

        private AppInfo _SelectedItem_3;
        public AppInfo SelectedItem_3
        {
            get => _SelectedItem_3;
            set
            {
                if (Equals(_SelectedItem_3, value))
                    return;
                _SelectedItem_3 = value;
                OnPropertyChanged(nameof(SelectedItem_3));
            }
        }

        private GroupedItems _Out_SelectedItem_1;
        public GroupedItems Out_SelectedItem_1
        {
            get => _Out_SelectedItem_1;
            set
            {
                if (Equals(_Out_SelectedItem_1, value))
                    return;
                _Out_SelectedItem_1 = value;
                OnPropertyChanged(nameof(Out_SelectedItem_1));
            }
        }

        /// <summary>
        /// Type filter for tab 1 as built by InitComboItem. Index 0 is the synthetic all entry (id
        /// -1), index 1 is the collection (id -2), and one copy of each server type follows.
        /// </summary>
        private ObservableCollection<AppTypeInfo> _ComboItems_1;
        public ObservableCollection<AppTypeInfo> ComboItems_1
        {
            get => _ComboItems_1;
            set
            {
                if (Equals(_ComboItems_1, value))
                    return;
                _ComboItems_1 = value;
                OnPropertyChanged(nameof(ComboItems_1));
            }
        }

        private ObservableCollection<AppTypeInfo> _ComboItems_3;
        public ObservableCollection<AppTypeInfo> ComboItems_3
        {
            get => _ComboItems_3;
            set
            {
                if (Equals(_ComboItems_3, value))
                    return;
                _ComboItems_3 = value;
                OnPropertyChanged(nameof(ComboItems_3));
            }
        }

        private AppTypeInfo _ComSelectedItem_1;
        public AppTypeInfo ComSelectedItem_1
        {
            get => _ComSelectedItem_1;
            set
            {
                if (Equals(_ComSelectedItem_1, value))
                    return;
                _ComSelectedItem_1 = value;
                OnPropertyChanged(nameof(ComSelectedItem_1));
            }
        }

        private AppTypeInfo _ComSelectedItem_3;
        public AppTypeInfo ComSelectedItem_3
        {
            get => _ComSelectedItem_3;
            set
            {
                if (Equals(_ComSelectedItem_3, value))
                    return;
                _ComSelectedItem_3 = value;
                OnPropertyChanged(nameof(ComSelectedItem_3));
            }
        }

        /// <summary>
        /// Image path for the refresh button. It is swapped to the pressed image on mouse down, and
        /// InitUI resets it after the reload.
        /// </summary>
        private string _refresh_img;
        public string refresh_img
        {
            get => _refresh_img;
            set
            {
                if (string.Equals(_refresh_img, value, StringComparison.Ordinal))
                    return;
                _refresh_img = value;
                OnPropertyChanged(nameof(refresh_img));
            }
        }

        private int _BtnParam;
        public int BtnParam
        {
            get => _BtnParam;
            set
            {
                if (_BtnParam == value)
                    return;
                _BtnParam = value;
                OnPropertyChanged(nameof(BtnParam));
            }
        }

        private System.Collections.IEnumerable _SelectedItems;
        public System.Collections.IEnumerable SelectedItems
        {
            get => _SelectedItems;
            set
            {
                if (Equals(_SelectedItems, value))
                    return;
                _SelectedItems = value;
                OnPropertyChanged(nameof(SelectedItems));
            }
        }

        public DelegateCommand LoginCommand { get; }
        public DelegateCommand SettingsCommand { get; }
        public DelegateCommand RefreshCommand { get; }
        public DelegateCommand SelectClickCommand { get; }
        public DelegateCommand UserGuideCommand { get; }
        public DelegateCommand<object> DecreaseQuantityCommand { get; }
        public DelegateCommand<object> IncreaseQuantityCommand { get; }
        public DelegateCommand<object> BuyCommand { get; }

        private System.Windows.Input.ICommand _SelectUserInfoItemChangedCommand;
        public System.Windows.Input.ICommand SelectUserInfoItemChangedCommand
        {
            get => _SelectUserInfoItemChangedCommand;
            set
            {
                if (Equals(_SelectUserInfoItemChangedCommand, value))
                    return;
                _SelectUserInfoItemChangedCommand = value;
                OnPropertyChanged(nameof(SelectUserInfoItemChangedCommand));
            }
        }
        public DelegateCommand<object> SelectAppTypeItemChangedCommand { get; }
        /// <summary>
        /// Each tab has its own command set. Tabs 0 and 2 bind an int list position, while tabs 1
        /// and 3 bind the AppInfo itself. The handlers cast the parameter accordingly, so binding
        /// the other kind throws InvalidCastException.
        /// </summary>
        public DelegateCommand<object> DownloadCommand_0 { get; }
        public DelegateCommand<object> OnDeleteCommand_0 { get; }
        public DelegateCommand<object> OnDescCommand_0 { get; }
        public DelegateCommand<object> DownloadCommand_1 { get; }
        public DelegateCommand<object> OnDeleteCommand_1 { get; }
        public DelegateCommand<object> OnDescCommand_1 { get; }
        public DelegateCommand<object> DownloadCommand_2 { get; }
        public DelegateCommand<object> OnDeleteCommand_2 { get; }
        public DelegateCommand<object> OnDescCommand_2 { get; }
        public DelegateCommand<object> DownloadCommand_3 { get; }
        public DelegateCommand<object> OnDeleteCommand_3 { get; }
        public DelegateCommand<object> OnDescCommand_3 { get; }
        public DelegateCommand<object> TabShowCommand { get; }
        public DelegateCommand DoubleClickCommand_0 { get; }
        public DelegateCommand DoubleClickCommand_1 { get; }
        public DelegateCommand DoubleClickCommand_2 { get; }
        public DelegateCommand DoubleClickCommand_3 { get; }
        public DelegateCommand RefreshClickDownCommand { get; }
        public DelegateCommand RefreshClickUpCommand { get; }
        public DelegateCommand OnBuySeriesCommand { get; }
        public DelegateCommand<object> CollectImage_0 { get; }
        public DelegateCommand<object> CollectImage_1 { get; }
        public DelegateCommand<object> CollectImage_2 { get; }
        public DelegateCommand<object> CollectImage_3 { get; }
        public DelegateCommand<object> UpdateDesc_1 { get; }
        public DelegateCommand<object> UpdateDesc_2 { get; }
        public DelegateCommand<object> UpdateDesc_3 { get; }
        public DelegateCommand<object> UpdateDesc_0 { get; }

        public DelegateCommand<object> PlayVideo_1 { get; }
        public DelegateCommand<object> PlayVideo_2 { get; }
        public DelegateCommand<object> PlayVideo_3 { get; }
        public DelegateCommand<object> PlayVideo_0 { get; }
        public DelegateCommand OnBaseVersionBuyCommand { get; }
        public DelegateCommand<object> OnBaseSerialBuyCommand { get; }
        public DelegateCommand<object> OnBaseSerialBuyCommand_3 { get; }
        public DelegateCommand<object> ScrollToBottomCommand { get; }

        public DelegateCommand OnShowQrcodeCommand { get; }

        public DelegateCommand LoadedCommand { get; }
        public DelegateCommand ClosingCommand { get; }

        /// <summary>
        /// Windows kept in fields so the success handlers can close whichever purchase window is
        /// open, and so OnLogin, OnDesc and PlayShowVideo can close an earlier instance before
        /// showing a new one.
        /// </summary>
        Window ChargeBuyWindow;
        Window vipBuyWindow;
        Window loginWindow;
        Window commodityBuy;
        Window seriesBuy;
        Window JoinChannelWindow;
        PlayShowVideo PlayShowVideoWnd;
        Window showDesc;
        /// <summary>
        /// Bound to the user menu. OnUserInfoSelectedChanged acts on each selection and then resets
        /// it to the first entry.
        /// </summary>
        private UserComboListItem _ComUserInfoSelectedItem;
        public UserComboListItem ComUserInfoSelectedItem
        {
            get => _ComUserInfoSelectedItem;
            set
            {
                if (Equals(_ComUserInfoSelectedItem, value))
                    return;
                _ComUserInfoSelectedItem = value;
                OnPropertyChanged(nameof(ComUserInfoSelectedItem));
            }
        }

        private ObservableCollection<UserComboListItem> _ComUserInfoItems;
        public ObservableCollection<UserComboListItem> ComUserInfoItems
        {
            get => _ComUserInfoItems;
            set
            {
                if (Equals(_ComUserInfoItems, value))
                    return;
                _ComUserInfoItems = value;
                OnPropertyChanged(nameof(ComUserInfoItems));
            }
        }

        private bool _bUserInfoComboShow;
        public bool bUserInfoComboShow
        {
            get => _bUserInfoComboShow;
            set
            {
                if (_bUserInfoComboShow == value)
                    return;
                _bUserInfoComboShow = value;
                OnPropertyChanged(nameof(bUserInfoComboShow));
            }
        }

        private bool _bLoginBtShow;
        public bool bLoginBtShow
        {
            get => _bLoginBtShow;
            set
            {
                if (_bLoginBtShow == value)
                    return;
                _bLoginBtShow = value;
                OnPropertyChanged(nameof(bLoginBtShow));
            }
        }

        private bool _bCustomerVersionGridShow;
        public bool bCustomerVersionGridShow
        {
            get => _bCustomerVersionGridShow;
            set
            {
                if (_bCustomerVersionGridShow == value)
                    return;
                _bCustomerVersionGridShow = value;
                OnPropertyChanged(nameof(bCustomerVersionGridShow));
            }
        }

        private bool _bBaseVersionGridShow;
        public bool bBaseVersionGridShow
        {
            get => _bBaseVersionGridShow;
            set
            {
                if (_bBaseVersionGridShow == value)
                    return;
                _bBaseVersionGridShow = value;
                OnPropertyChanged(nameof(bBaseVersionGridShow));
            }
        }

        private bool _bUpdateVersionGridShow;
        public bool bUpdateVersionGridShow
        {
            get => _bUpdateVersionGridShow;
            set
            {
                if (_bUpdateVersionGridShow == value)
                    return;
                _bUpdateVersionGridShow = value;
                OnPropertyChanged(nameof(bUpdateVersionGridShow));
            }
        }

        private bool _bFreeVersionGridShow;
        public bool bFreeVersionGridShow
        {
            get => _bFreeVersionGridShow;
            set
            {
                if (_bFreeVersionGridShow == value)
                    return;
                _bFreeVersionGridShow = value;
                OnPropertyChanged(nameof(bFreeVersionGridShow));
            }
        }

        private bool _bShowEmpty;
        public bool bShowEmpty
        {
            get => _bShowEmpty;
            set
            {
                if (_bShowEmpty == value)
                    return;
                _bShowEmpty = value;
                OnPropertyChanged(nameof(bShowEmpty));
            }
        }

        private bool _bSystemMsgShow;
        public bool bSystemMsgShow
        {
            get => _bSystemMsgShow;
            set
            {
                if (_bSystemMsgShow == value)
                    return;
                _bSystemMsgShow = value;
                OnPropertyChanged(nameof(bSystemMsgShow));
            }
        }

        private int _bMinimizeShow;
        public int bMinimizeShow
        {
            get => _bMinimizeShow;
            set
            {
                if (_bMinimizeShow == value)
                    return;
                _bMinimizeShow = value;
                OnPropertyChanged(nameof(bMinimizeShow));
            }
        }

        private bool _bShowBuyBtn;
        public bool bShowBuyBtn
        {
            get => _bShowBuyBtn;
            set
            {
                if (_bShowBuyBtn == value)
                    return;
                _bShowBuyBtn = value;
                OnPropertyChanged(nameof(bShowBuyBtn));
            }
        }

        private bool _bShowBaseVersionVipInfo;
        public bool bShowBaseVersionVipInfo
        {
            get => _bShowBaseVersionVipInfo;
            set
            {
                if (_bShowBaseVersionVipInfo == value)
                    return;
                _bShowBaseVersionVipInfo = value;
                OnPropertyChanged(nameof(bShowBaseVersionVipInfo));
            }
        }

        private string _VipInfo;
        public string VipInfo
        {
            get => _VipInfo;
            set
            {
                if (string.Equals(_VipInfo, value, StringComparison.Ordinal))
                    return;
                _VipInfo = value;
                OnPropertyChanged(nameof(VipInfo));
            }
        }

        private string _memberBtnText;
        public string memberBtnText
        {
            get => _memberBtnText;
            set
            {
                if (string.Equals(_memberBtnText, value, StringComparison.Ordinal))
                    return;
                _memberBtnText = value;
                OnPropertyChanged(nameof(memberBtnText));
            }
        }

        private string _msgContext;
        public string msgContext
        {
            get => _msgContext;
            set
            {
                if (string.Equals(_msgContext, value, StringComparison.Ordinal))
                    return;
                _msgContext = value;
                OnPropertyChanged(nameof(msgContext));
            }
        }

        private string _CommodityShowLabel;
        public string CommodityShowLabel
        {
            get => _CommodityShowLabel;
            set
            {
                if (string.Equals(_CommodityShowLabel, value, StringComparison.Ordinal))
                    return;
                _CommodityShowLabel = value;
                OnPropertyChanged(nameof(CommodityShowLabel));
            }
        }

        /// <summary>
        /// Collapsed unless the user info carries a non-empty zunxiang_bd_text; InitUI sets it on
        /// every reload.
        /// </summary>
        private Visibility _bShowBdText;
        public Visibility bShowBdText
        {
            get => _bShowBdText;
            set
            {
                if (_bShowBdText == value)
                    return;
                _bShowBdText = value;
                OnPropertyChanged(nameof(bShowBdText));
            }
        }

        /// <summary>
        /// A fresh transform is made on each InitUI that has system messages. Its X is animated so
        /// that the message text scrolls.
        /// </summary>
        private System.Windows.Media.TranslateTransform _LabelTransform;
        public System.Windows.Media.TranslateTransform LabelTransform
        {
            get => _LabelTransform;
            set
            {
                if (Equals(_LabelTransform, value))
                    return;
                _LabelTransform = value;
                OnPropertyChanged(nameof(LabelTransform));
            }
        }

        /// <summary>
        /// Background colour strings for the four tab buttons. The active tab gets one shared
        /// highlight value and the other three get the normal value; OnTabShowCommand and the first
        /// InitUI set all four together.
        /// </summary>
        private string _Btbg_0;
        public string Btbg_0
        {
            get => _Btbg_0;
            set
            {
                if (string.Equals(_Btbg_0, value, StringComparison.Ordinal))
                    return;
                _Btbg_0 = value;
                OnPropertyChanged(nameof(Btbg_0));
            }
        }

        private string _Btbg_1;
        public string Btbg_1
        {
            get => _Btbg_1;
            set
            {
                if (string.Equals(_Btbg_1, value, StringComparison.Ordinal))
                    return;
                _Btbg_1 = value;
                OnPropertyChanged(nameof(Btbg_1));
            }
        }

        private string _Btbg_2;
        public string Btbg_2
        {
            get => _Btbg_2;
            set
            {
                if (string.Equals(_Btbg_2, value, StringComparison.Ordinal))
                    return;
                _Btbg_2 = value;
                OnPropertyChanged(nameof(Btbg_2));
            }
        }

        private string _Btbg_3;
        public string Btbg_3
        {
            get => _Btbg_3;
            set
            {
                if (string.Equals(_Btbg_3, value, StringComparison.Ordinal))
                    return;
                _Btbg_3 = value;
                OnPropertyChanged(nameof(Btbg_3));
            }
        }


        /// <summary>
        /// Calls OnRefresh once an hour. This reloads user info and makes the next run-permission
        /// query go to the server.
        /// </summary>
        DispatcherTimer updateTimer;
        /// <summary>
        /// Local server that launched programs connect to; MethodRead shows the messages it
        /// answers.
        /// </summary>
        SocketServer socketServer;
        /// <summary>
        /// Id of the client that sent the latest local message. Web socket change_effect,
        /// change_motion and get_scene_info requests are forwarded to this client only. It stays
        /// null until a local client has sent something.
        /// </summary>
        String m_sClientID;
        /// <summary>
        /// Ids of connected local clients, added in clientOnline and removed in clientOffline.
        /// CheckCloseProcess restarts the server when this list is still empty 15 seconds after a
        /// launch.
        /// </summary>
        List<String> m_clientList;
        /// <summary>
        /// DataPath setting joined with the configured subfolder. Every installed app is a
        /// subfolder here, and downloads, deletes and version checks all work from this path.
        /// </summary>
        String app_install_path;
        /// <summary>
        /// Purchases and series purchases, loaded together by GetUserMaterialListAsync. Both are
        /// null until loaded and again after logout. SetAppInfo, InitComboItem and the authority
        /// checks read them.
        /// </summary>
        List<UserMaterialInfo> m_userMaterialInfo;
        List<UserSeriesInfo> userSeriesInfos;

        /// <summary>
        /// When true, the next is_allow_run query is answered by the server. The constructor,
        /// OnRefresh and each launch set it, and it is cleared once the server has answered.
        /// </summary>
        bool bNeedQueryServer = true;
        /// <summary>
        /// Zip paths of downloads in progress. The same path can be downloading only once, at most
        /// three may be active, and each path is removed when its download completes.
        /// </summary>
        List<string> downloadList = new List<string>();
        /// <summary>
        /// Per-tab offsets for the next page request. Tabs 0, 1 and 3 advance them by the number of
        /// type groups, tab 2 by the number of items, and ClearUIData sets all four back to 0.
        /// </summary>
        int start_pos_0 = 0;
        int start_pos_1 = 0;
        int start_pos_2 = 0;
        int start_pos_3 = 0;

        /// <summary>
        /// Remote link opened by InitWebSocket. It is replaced on every reconnect, and OnShowQrcode
        /// needs its id.
        /// </summary>
        private WebSocketClient webSocketclient;
        /// <summary>
        /// False until InitUI finishes, so scroll loading is ignored while the lists are being
        /// rebuilt.
        /// </summary>
        private bool bInit = false;
        /// <summary>
        /// A System.Timers.Timer that sends keep-alive messages every five seconds. It raises
        /// Elapsed on a thread-pool thread, not on the UI thread.
        /// </summary>
        private System.Timers.Timer m_wb_alive_timer;
        /// <summary>
        /// Created for each launch. It ticks every five seconds into CheckCloseProcess and is
        /// stopped once no tracked process remains.
        /// </summary>
        private DispatcherTimer ProcessTimer;
        /// <summary>
        /// Seconds since the latest launch, counted in steps of five. It is used to check once, at
        /// 15 seconds, whether a local client has connected.
        /// </summary>
        private int timeCount = 0;
        private ShowQRCode showQRCode;

        /// <summary>
        /// Wires the commands and message handlers, prepares the install folder, starts the hourly
        /// refresh timer and opens the local socket server. Loading user data waits for the
        /// window's Loaded command.
        /// </summary>
        public MainWindowViewModel()
        {
            Title = AppStore.Properties.Resources.ApplicationName;
            // On exit, App_Exit kills tracked programs and waits briefly for their usage records
            // to upload.
            Application.Current.Exit += App_Exit;
            RefreshCommand = new DelegateCommand(OnRefresh);
            SelectClickCommand = new DelegateCommand(OnSelectClick);
            LoginCommand = new DelegateCommand(OnLogin);
            SettingsCommand = new DelegateCommand(OnSettings);

            DownloadCommand_0 = new DelegateCommand<object>(OnDownload_0);
            OnDeleteCommand_0 = new DelegateCommand<object>(OnDelete_0);
            OnDescCommand_0 = new DelegateCommand<object>(OnDesc_0);

            DownloadCommand_1 = new DelegateCommand<object>(OnDownload_1);
            OnDeleteCommand_1 = new DelegateCommand<object>(OnDelete_1);
            OnDescCommand_1 = new DelegateCommand<object>(OnDesc_1);

            DownloadCommand_2 = new DelegateCommand<object>(OnDownload_2);
            OnDeleteCommand_2 = new DelegateCommand<object>(OnDelete_2);
            OnDescCommand_2 = new DelegateCommand<object>(OnDesc_2);

            DownloadCommand_3 = new DelegateCommand<object>(OnDownload_3);
            OnDeleteCommand_3 = new DelegateCommand<object>(OnDelete_3);
            OnDescCommand_3 = new DelegateCommand<object>(OnDesc_3);

            DoubleClickCommand_0 = new DelegateCommand(OnListBoxDoubleClick_0);
            DoubleClickCommand_1 = new DelegateCommand(OnListBoxDoubleClick_1);
            DoubleClickCommand_2 = new DelegateCommand(OnListBoxDoubleClick_2);
            DoubleClickCommand_3 = new DelegateCommand(OnListBoxDoubleClick_3);

            CollectImage_0 = new DelegateCommand<object>(OnCollectImage_0);
            CollectImage_1 = new DelegateCommand<object>(OnCollectImage_1);
            CollectImage_2 = new DelegateCommand<object>(OnCollectImage_2);
            CollectImage_3 = new DelegateCommand<object>(OnCollectImage_3);

            UpdateDesc_1 = new DelegateCommand<object>(OnUpdateDesc_1);
            UpdateDesc_2 = new DelegateCommand<object>(OnUpdateDesc_2);
            UpdateDesc_3 = new DelegateCommand<object>(OnUpdateDesc_3);
            UpdateDesc_0 = new DelegateCommand<object>(OnUpdateDesc_0);

            PlayVideo_0 = new DelegateCommand<object>(OnPlayVideo_0);
            PlayVideo_1 = new DelegateCommand<object>(OnPlayVideo_1);
            PlayVideo_2 = new DelegateCommand<object>(OnPlayVideo_2);
            PlayVideo_3 = new DelegateCommand<object>(OnPlayVideo_3);
            UserGuideCommand = new DelegateCommand(OnUserGuideCommand);
            RefreshClickDownCommand = new DelegateCommand(OnRefreshDownClick);
            RefreshClickUpCommand = new DelegateCommand(OnRefreshClick);
            OnBuySeriesCommand = new DelegateCommand(OnBuySeries);

            OnBaseVersionBuyCommand = new DelegateCommand(OnBaseVersionBuyClick);
            OnBaseSerialBuyCommand = new DelegateCommand<object>(OnBaseSerialBuyClick);
            OnBaseSerialBuyCommand_3 = new DelegateCommand<object>(OnBaseSerialBuyClick_3);

            ScrollToBottomCommand = new DelegateCommand<object>(OnScrollToBottom);

            LoadedCommand = new DelegateCommand(OnLoaded);
            ClosingCommand = new DelegateCommand(OnClosing);
            DecreaseQuantityCommand = new DelegateCommand<object>(OnDecrease);
            IncreaseQuantityCommand = new DelegateCommand<object>(OnIncrease);
            TabShowCommand = new DelegateCommand<object>(OnTabShowCommand);
            BuyCommand = new DelegateCommand<object>(OnBuyAsync);
            SelectUserInfoItemChangedCommand = new Microsoft.Xaml.Behaviors.Core.ActionCommand(OnUserInfoSelectedChanged);
            SelectAppTypeItemChangedCommand = new DelegateCommand<object>(OnAppTypeSelectedChanged);
            OnShowQrcodeCommand = new DelegateCommand(OnShowQrcode);

            // Each message triggers a matching refresh. Login and purchases rerun GetUserInfo and
            // InitUI, a data path change rebuilds the lists from the new folder, and a closed
            // login window clears its field.
            MessageManager.LoginOkMsgReceived += OnLoginSuccess;
            MessageManager.NeedLoginMsgReceived += OnNeedLogin;
            MessageManager.PaySuccessMsgReceived += OnPaySuccess;
            MessageManager.VipBuySuccessMsgReceived += OnVipBuySuccess;
            MessageManager.LoginWndClosedMsgReceived += OnLoginWndClosed;


            MessageManager.MaterialBuySuccessMsgReceived += OnMaterialBuySuccess;
            MessageManager.JoinChannelSuccessMsgReceived += OnJoinChannelSuccess;

            MessageManager.DataPathChangedMsgReceived += OnDataPathChangedSuccess;
            bLoginBtShow = false;
            bUserInfoComboShow = false;
            // The folder is created here so that the later Directory.GetDirectories calls in
            // SetAppInfo and the delete handlers find it.
            string dataPath = config.Config.ReadConfig("", "DataPath");
            app_install_path = dataPath + "\\" + config.Config.app_install_path;
            if (!Directory.Exists(app_install_path))
            {
                Directory.CreateDirectory(app_install_path);
            }
            bMinimizeShow = 1;
            updateTimer = new DispatcherTimer();
            updateTimer.Interval = TimeSpan.FromHours(1);
            updateTimer.Tick += UpdateTick;
            updateTimer.Start();
            userMaterialProcessList = new List<UserMaterialProcess>();
            m_clientList = new List<string>();

            // Listening starts in the constructor, before any user is known, so local clients can
            // connect as soon as the view model exists.
            StartSocketListener();

        }

        /// <summary>
        /// Starts InitializeAsync on Loaded without awaiting it, so the handler returns at once.
        /// </summary>
        private async void OnLoaded()
        {
            InitializeAsync();
        }

        /// <summary>
        /// Closes the QR window when the main window closes, so it does not stay open on its own.
        /// </summary>
        public void OnClosing()
        {
            if (showQRCode != null)
            {
                showQRCode.Close();
            }
        }

        /// <summary>
        /// Runs the update check first, so a pending update dialog blocks loading. Only after it
        /// closes do GetUserInfo and the first InitUI run, in that order, because InitUI reads the
        /// user info that GetUserInfo refreshes.
        /// </summary>
        private async void InitializeAsync()
        {
            VersionInfo version = await IsNeedUpdateAsync();
            if (version != null)
            {
                string updateMsg;
                // isForce 1 selects the must-upgrade message and any other value selects the
                // optional one. The same flag is passed on to UpdateWind.
                if (version.isForce == 1)
                    updateMsg = "有新的版本，必须升级！";
                else
                    updateMsg = "有新的版本，点击升级。";

                UpdateWind updateWnd = new UpdateWind(version.isForce, updateMsg, version.description, version.urlPath);
                updateWnd.Owner = App.GetActiveWindow();
                updateWnd.ShowDialog(); // 使用 ShowDialog 以模态方式显示
            }
            // User info must be loaded before InitUI, which reads user_id, the VIP dates and the
            // bd text from it.
            await GetUserInfo();
            InitUI(true);
        }

        /// <summary>
        /// Handlers are attached before StartServer, so no early connection or message is missed.
        /// </summary>
        private void StartSocketListener()
        {
            Helpers.Logger.Log("StartSocketListener", enable_log);
            socketServer = new SocketServer();
            socketServer.eventAcceptException += serverAcceptException;
            socketServer.eventClientOnline += clientOnline;
            socketServer.eventReceivedMessage += receivedMessage;
            socketServer.eventClientConnectionClosed += clientOffline;
            //监听端口
            socketServer.StartServer(10688, 100);

        }

        /// <summary>
        /// Tells every known client to close, stops the server, and creates a new one through
        /// StartSocketListener. It iterates over a copy because clientOffline can change
        /// m_clientList meanwhile.
        /// </summary>
        private void RestartSocket()
        {

            foreach (string clientId in m_clientList.ToArray())
            {
                CloseClient(clientId);
            }
            socketServer.StopServer();


            StartSocketListener();
        }

        /// <summary>
        /// Status 0 is treated as logged out: the login button shows and the login dialog opens.
        /// Status 1 shows the user menu and rebuilds its items. Any other value leaves the UI as it
        /// is.
        /// </summary>
        private async Task GetUserInfo()
        {
            int uStatus = await AppOperate.GetUserInfoAsync();
            if (uStatus == 0)
            {
                bLoginBtShow = true;
                bUserInfoComboShow = false;
                OnLogin();
            }
            else if (uStatus == 1)
            {
                bLoginBtShow = false;
                bUserInfoComboShow = true;
                InitUserItemInfo();
            }
        }

        /// <summary>
        /// Refreshes user info and makes the next run-permission query go to the server. It does
        /// not reload the lists.
        /// </summary>
        private async void OnRefresh()
        {
            await GetUserInfo();
            bNeedQueryServer = true;
        }

        /// <summary>
        /// Resets paging so the next InitUI reloads each tab from the start. The grouped lists and
        /// Items_0 and Items_2 are emptied in place, so the bindings keep their collection objects.
        /// </summary>
        private void ClearUIData()
        {
            bScrollUpdate = true;
            if(GroupedItemsList_1 != null)
                GroupedItemsList_1.Clear();

            if (GroupedItemsList_3 != null)
                GroupedItemsList_3.Clear();

            if (Items_0 != null)
                Items_0.Clear();

            if (Items_2 != null)
                Items_2.Clear();

            start_pos_0 = 0;
            start_pos_1 = 0;
            start_pos_2 = 0;
            start_pos_3 = 0;
        }

        /// <summary>
        /// Loads material types only when a user is logged in and the current tab is 1 or 3. It
        /// then fills that tab's combo list and selects the first entry.
        /// </summary>
        private async void GetAppTypeList()
        {
            int userId = config.Config.userInfo.user_id;
            if (userId == 0)
            {
                return;
            }else if(curr_vip_level != 1 && curr_vip_level != 3)
            {
                return;
            }

            
            List<AppTypeInfo> appTypeInfo = AppOperate.GetAppTypeList(userId, curr_vip_level);
            if (appTypeInfo == null)
            {
                Helpers.Logger.Log("GetAppTypeList: appTypeInfo = null", enable_log);
                return;
            }

            if (curr_vip_level == 1)
            {
                ComboItems_1 = InitComboItem(appTypeInfo);
                // The first entry is the synthetic all entry (id -1) added by InitComboItem.
                ComSelectedItem_1 = ComboItems_1[0];
            }
            else if (curr_vip_level == 3)
            {
                ComboItems_3 = InitComboItem(appTypeInfo);
                ComSelectedItem_3 = ComboItems_3[0];
            }
        }

        /// <summary>
        /// Adds one page of items to the grouped list of tab 1 or tab 3, chosen by categoryType,
        /// and advances that tab's start position. Other values do nothing.
        /// </summary>
        private void InitGroupedItemList(int categoryType, ObservableCollection<AppInfo> newItems)
        {
            int appTypeid = -1;

            if (categoryType == 1)
            {
                if (ComSelectedItem_1 != null)
                {
                    appTypeid = ComSelectedItem_1.id;
                }
                // In the collection view (id -2), all items go into one group. The group is
                // created on the first page and appended to afterwards, and the offset advances by
                // the item count.
                if (appTypeid == -2)
                {
                    if(GroupedItemsList_1.Count == 0)
                    {
                        GroupedItems groupedItems = new GroupedItems();
                        AppTypeInfo appTypeInfo = new AppTypeInfo();
                        appTypeInfo.name = "我的收藏";
                        appTypeInfo.id = -2;
                        groupedItems.appTypeInfo = appTypeInfo;
                        groupedItems.appInfos = newItems;
                        groupedItems.bShowBuySeries = false;
                        GroupedItemsList_1.Add(groupedItems);
                    }
                    else
                    {
                        for (int i = 0; i < newItems.Count; i++)
                        {
                            GroupedItemsList_1[0].appInfos.Add(newItems[i]);
                        }
                    }
                    start_pos_1 += newItems.Count;
                    return;
                }
                // Otherwise, an item starts a new group whenever its materialTypeId differs from
                // the previous item's, and the offset advances by one per group. Example: types 4,
                // 4, 7, 7, 7 make two groups and add 2 to start_pos_1.
                int startPos = start_pos_1;
                GroupedItems newItem = null;
                int curr_type = 0;
                for (int i = 0; i < newItems.Count; i++)
                {
                    if (newItems[i].materialTypeId != curr_type)
                    {
                        curr_type = newItems[i].materialTypeId;
                        start_pos_1 += 1;
                        newItem = new GroupedItems();
                        newItem.appInfos = new ObservableCollection<AppInfo>();
                        // Links the group to its type entry, which supplies the header and the
                        // series buy data. If no entry has that id, appTypeInfo stays null.
                        for (int j = 0; j < ComboItems_1.Count; j++)
                        {
                            if (ComboItems_1[j].id == newItems[i].materialTypeId)
                            {
                                newItem.appTypeInfo = ComboItems_1[j];
                                break;
                            }
                        }
                        newItem.bShowBuySeries = true;
                        if (GroupedItemsList_1 == null)
                        {
                            GroupedItemsList_1 = new ObservableCollection<GroupedItems>();
                        }
                        GroupedItemsList_1.Add(newItem);
                    }
                    GroupedItemsList_1[GroupedItemsList_1.Count - 1].appInfos.Add(newItems[i]);
                }
                // Number of groups this page started. Fewer than the page size means the server
                // has no more, so scroll loading stops. Example: with page_size_1 at 10, a page
                // that starts 2 groups stops it.
                int write_num = start_pos_1 - startPos;
                if (write_num < page_size_1)
                {
                    start_pos_1 += write_num;
                    bScrollUpdate = false;
                }
                return;
            }else if (categoryType == 3)
            {
                if (ComSelectedItem_3 != null)
                {
                    appTypeid = ComSelectedItem_3.id;
                }
                if (appTypeid == -2)
                {
                    if (GroupedItemsList_3.Count == 0)
                    {
                        GroupedItems groupedItems = new GroupedItems();
                        AppTypeInfo appTypeInfo = new AppTypeInfo();
                        appTypeInfo.name = "我的收藏";
                        appTypeInfo.id = -2;
                        groupedItems.appTypeInfo = appTypeInfo;
                        groupedItems.appInfos = newItems;
                        groupedItems.bShowBuySeries = false;
                        GroupedItemsList_3.Add(groupedItems);
                    }
                    else
                    {
                        for (int i = 0; i < newItems.Count; i++)
                        {
                            GroupedItemsList_3[0].appInfos.Add(newItems[i]);
                        }
                    }
                    start_pos_3 += newItems.Count;
                    return;
                }
                int startPos = start_pos_3;
                GroupedItems newItem = null;
                int curr_type = 0;
                for (int i = 0; i < newItems.Count; i++)
                {
                    if (newItems[i].materialTypeId != curr_type)
                    {
                        curr_type = newItems[i].materialTypeId;
                        start_pos_3 += 1;
                        newItem = new GroupedItems();
                        newItem.appInfos = new ObservableCollection<AppInfo>();
                        for (int j = 0; j < ComboItems_3.Count; j++)
                        {
                            if (ComboItems_3[j].id == newItems[i].materialTypeId)
                            {
                                newItem.appTypeInfo = ComboItems_3[j];
                                break;
                            }
                        }
                        newItem.bShowBuySeries = true;
                        if (GroupedItemsList_3 == null)
                        {
                            GroupedItemsList_3 = new ObservableCollection<GroupedItems>();
                        }
                        GroupedItemsList_3.Add(newItem);
                    }
                    GroupedItemsList_3[GroupedItemsList_3.Count - 1].appInfos.Add(newItems[i]);

                }
                int write_num = start_pos_3 - startPos;
                if (write_num < page_size_3)
                {
                    start_pos_3 += write_num;
                    bScrollUpdate = false;
                }
            }
        }

        /// <summary>
        /// Puts appInfo into the grouped list of tab 1 or 3 in place of the first item with the
        /// same id, then returns. A collection-triggered update in the collection view removes the
        /// item instead.
        /// </summary>
        private void UpdateGroupedItemList(AppInfo appInfo, int categoryType, bool bCollectUpdate = false)
        {
            if (categoryType == 1)
            {
                for (int i = 0; i < GroupedItemsList_1.Count; i++)
                {
                    for (int j = 0; j < GroupedItemsList_1[i].appInfos.Count; j++)
                    {
                        if (appInfo.id == GroupedItemsList_1[i].appInfos[j].id)
                        {
                            // Assigning through the ObservableCollection indexer raises a Replace
                            // notification, so the bound row redraws with the new values.
                            GroupedItemsList_1[i].appInfos[j] = appInfo;
                            if (bCollectUpdate)
                            {
                                if(ComSelectedItem_1 != null)
                                {
                                    if(ComSelectedItem_1.id == -2)
                                    {
                                        // In the collection view, a toggled item leaves the shown
                                        // list at once instead of waiting for a reload.
                                        GroupedItemsList_1[i].appInfos.RemoveAt(j);
                                    }
                                }
                            }
                                return;
                        }
                    }
                }
                return;
            }else if(categoryType == 3)
            {
                for (int i = 0; i < GroupedItemsList_3.Count; i++)
                {
                    for (int j = 0; j < GroupedItemsList_3[i].appInfos.Count; j++)
                    {
                        if (appInfo.id == GroupedItemsList_3[i].appInfos[j].id)
                        {
                            GroupedItemsList_3[i].appInfos[j] = appInfo;
                            if (bCollectUpdate)
                            {
                                if (ComSelectedItem_3 != null)
                                {
                                    if (ComSelectedItem_3.id == -2)
                                    {
                                        GroupedItemsList_3[i].appInfos.RemoveAt(j);
                                    }
                                }
                            }
                            return;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Linear search over the grouped list of tab 1 or 3 for the first item with the given id.
        /// Returns null for other categories or when nothing matches.
        /// </summary>
        private AppInfo GetAppInfoById(int categoryType, int appid) {
            if(categoryType == 1)
            {
                for (int i = 0; i < GroupedItemsList_1.Count; i++)
                {
                    for (int j = 0; j < GroupedItemsList_1[i].appInfos.Count; j++)
                    {
                        if (appid == GroupedItemsList_1[i].appInfos[j].id)
                        {
                            return GroupedItemsList_1[i].appInfos[j];
                        }
                    }
                }
            }else if (categoryType == 3)
            {
                for (int i = 0; i < GroupedItemsList_3.Count; i++)
                {
                    for (int j = 0; j < GroupedItemsList_3[i].appInfos.Count; j++)
                    {
                        if (appid == GroupedItemsList_3[i].appInfos[j].id)
                        {
                           
                            return GroupedItemsList_3[i].appInfos[j];
                        }
                    }
                }
            }
            return null;
        }


        private async Task UpdateUserMaterialAsync()
        {

            GetUserMaterialListAsync();
            await GetUserInfo();


        }

        /// <summary>
        /// Builds the type filter. The all (id -1) and collection (id -2) entries come first, then
        /// a copy of each server type with its price label, buy button state and the user's series
        /// purchase, if any.
        /// </summary>
        private ObservableCollection<AppTypeInfo> InitComboItem(List<AppTypeInfo> appTypeInfos)
        {
            ObservableCollection<AppTypeInfo> newItems = new ObservableCollection<AppTypeInfo>();

            AppTypeInfo appTypeInfo = new AppTypeInfo();
            appTypeInfo.id = -1;
            appTypeInfo.name = "所有";
            AppTypeInfo collectionTypeInfo = new AppTypeInfo();
            collectionTypeInfo.id = -2;
            collectionTypeInfo.name = "我的收藏";
            newItems.Add(appTypeInfo);
            newItems.Add(collectionTypeInfo);
            for (int i = 0; i < appTypeInfos.Count; i++)
            {
                AppTypeInfo newItem = new AppTypeInfo();
                newItem.name = appTypeInfos[i].name;
                newItem.id = appTypeInfos[i].id;
                newItem.chargeUnit = appTypeInfos[i].chargeUnit;

                newItem.chargeType = appTypeInfos[i].chargeType;
                newItem.price = appTypeInfos[i].price;
                newItem.type = appTypeInfos[i].type;
                // Prices are in hundredths, and integer division drops the remainder: 2990 becomes
                // 29.
                int price = appTypeInfos[i].price / 100;
                // The series buy button is hidden when the type has no price or has chargeType 0.
                if (newItem.price == 0 || newItem.chargeType == 0)
                {
                    newItem.bShowBuySeries = false;
                }
                else
                {
                    newItem.bShowBuySeries = true;
                }
                // chargeUnit values 0 to 5 pick the period suffix; any other value leaves
                // show_price unset.
                if (newItem.chargeUnit == 0)
                {
                    newItem.show_price = price.ToString() + "/月";
                }
                else if (newItem.chargeUnit == 1)
                {
                    newItem.show_price = price.ToString() + "/季";
                }
                else if (newItem.chargeUnit == 2)
                {
                    newItem.show_price = price.ToString() + "/年";
                }
                else if (newItem.chargeUnit == 3)
                {
                    newItem.show_price = price.ToString() + "/小时";
                }
                else if (newItem.chargeUnit == 4)
                {
                    newItem.show_price = price.ToString() + "/天";
                }else if (newItem.chargeUnit == 5)
                {
                    newItem.show_price = price.ToString() + "/半年";
                }
                newItem.buySeriesText = "点击购买（仅购买该系列）";
                newItem.bShowSeriesVipInfo = false;
                // If the user bought this series, the button becomes a renewal and the bought
                // period is shown. With several matching purchases, the last one in the list wins.
                if (userSeriesInfos != null)
                {

                    for (int j = 0; j < userSeriesInfos.Count; j++)
                    {
                        UserSeriesInfo userSeriesInfo = userSeriesInfos[j];
                        if (userSeriesInfo.materialTypeId == newItem.id)
                        {
                            newItem.bShowSeriesVipInfo = true;
                            newItem.buySeriesText = "点击续费该系列";
                            newItem.seriesVipInfo = "已购买：" + userSeriesInfo.startDate.Replace("-", "/") + "-" + userSeriesInfo.endDate.Replace("-", "/");
                        }
                    }
                }
                newItems.Add(newItem);
            }
            return newItems;
        }

        /// <summary>
        /// Converts server items into display items. It reads the local install state from the
        /// folders under app_install_path and sets the price and purchase labels, icon, video and
        /// collection marks. A null list is logged and gives null.
        /// </summary>
        ObservableCollection<AppInfo> SetAppInfo(List<AppInfo> appInfos, int type = -1)
        {

            ObservableCollection<AppInfo> newItems = new ObservableCollection<AppInfo>();
            if (appInfos == null)
            {
                Helpers.Logger.Log("SetAppInfo appinfo = null", true);
                return null;
            }

            for (int i = 0; i < appInfos.Count; i++)
            {
                AppInfo newItem = new AppInfo();
                // Here index is the position within this page; MergeItems later overwrites it with
                // the position in the full list.
                newItem.index = i;
                newItem.IsProgressBarVisible = false;
                newItem.ProgressValue = 0;
                newItem.isForceUpdate = appInfos[i].isForceUpdate;
                
                newItem.updateDesc = appInfos[i].updateDesc;
                newItem.materialTypeId = appInfos[i].materialTypeId;
                newItem.chargeUnit = appInfos[i].chargeUnit;
                newItem.tags = appInfos[i].tags;
                if (newItem.tags != null && newItem.tags.Length > 0)
                {
                    newItem.bShowTagFlag = true;
                    newItem.tagContentText = newItem.tags;
                }
                else
                {
                    newItem.bShowTagFlag = false;
                }
                string executableFileName = Path.GetFileNameWithoutExtension(appInfos[i].exepath);
                string[] subdirectories = Directory.GetDirectories(app_install_path);

                // ret 0 means not installed, so the button offers a download. ret 1 means this
                // version is installed. ret 2 means only another version is installed: the run
                // button stays and the delete button turns into an upgrade button.
                AppVersionInfo appVersionInfo = CheckAppVersion(subdirectories, executableFileName);
                if (appVersionInfo.ret == 0)
                {
                    newItem.BtnValue = "下载";
                    newItem.exeFile = null;
                    newItem.nShowDeleteBtn = Visibility.Collapsed;
                }
                else
                {
                    newItem.BtnValue = "运行";
                    newItem.exeFile = appVersionInfo.exePath;
                    newItem.nShowDeleteBtn = Visibility.Visible;
                    if (appVersionInfo.ret == 2)
                    {
                        // isForceUpdate 1 shows the forced-upgrade mark, and
                        // CheckToStartProcessAsync refuses to launch such an item. Any other value
                        // shows the optional mark.
                        if(newItem.isForceUpdate == 1)
                        {
                            newItem.bShowNewVersion01 = false;
                            newItem.bShowNewVersion02 = true;
                        }else
                        {
                            newItem.bShowNewVersion01 = true;
                            newItem.bShowNewVersion02 = false;
                        }
                        newItem.BtnDeleteValue = "升级";
                    }
                    else
                    {
                        newItem.BtnDeleteValue = "删除";
                    }
                }
                newItem.bShowBuyFlag = false;
                newItem.bShowVipDate = false;
                // A zero price or a zero discount price labels the item free. Only paid items are
                // checked against the user's purchases.
                if (appInfos[i].price == 0 || appInfos[i].discountPrice == 0)
                {
                    newItem.bShowBuyFlag = true;
                    newItem.buyContentText = "限时免费";
                }
                else
                {
                    if (m_userMaterialInfo != null)
                    {
                        for (int j = 0; j < m_userMaterialInfo.Count; j++)
                        {
                            UserMaterialInfo userMaterialInfo = m_userMaterialInfo[j];
                            if (userMaterialInfo.materialId == appInfos[i].id)
                            {
                                newItem.buyContentText = "已购买";
                                newItem.bShowBuyFlag = true;
                                newItem.bShowVipDate = true;
                                // The first ten characters are the date part, with dashes turned
                                // into slashes, so a yyyy-MM-dd hh:mm:ss value shows as
                                // yyyy/MM/dd. A string shorter than ten characters throws
                                // ArgumentOutOfRangeException.
                                string start_date = userMaterialInfo.startDate.Substring(0, 10).Replace("-", "/");
                                string end_date = userMaterialInfo.endDate.Substring(0, 10).Replace("-", "/");
                                newItem.userVipDate = start_date + "-" + end_date;
                            }
                        }
                    }
                }


                newItem.showVideoUrl = appInfos[i].showVideoUrl;
                // Only a null URL hides the play icon; an empty string still shows it.
                if (appInfos[i].showVideoUrl == null)
                {
                    newItem.bShowPlayIcon = false;
                }
                else
                {
                    newItem.bShowPlayIcon = true;
                }
                string charge_unit = "";
                if (appInfos[i].chargeUnit == 0)
                {
                    charge_unit = "月";
                }
                else if (appInfos[i].chargeUnit == 1)
                {
                    charge_unit = "季";
                }
                else if (appInfos[i].chargeUnit == 2)
                {
                    charge_unit = "年";
                }
                else if (appInfos[i].chargeUnit == 3)
                {
                    charge_unit = "小时";
                }else if (appInfos[i].chargeUnit == 4)
                {
                    charge_unit = "天";
                }
                else if (appInfos[i].chargeUnit == 5)
                {
                    charge_unit = "半年";
                }
                // The shown price is whole units per period, using the discount price when it is
                // non-zero. Example: price 3990, discountPrice 1990 and chargeUnit 0 give 19 per
                // month.
                newItem.scence_price = (appInfos[i].price / 100).ToString() + "元/" + charge_unit;
                if (appInfos[i].discountPrice != 0)
                {
                    newItem.scence_price = (appInfos[i].discountPrice / 100).ToString() + "元/" + charge_unit;
                }



                newItem.id = appInfos[i].id;
                newItem.name = appInfos[i].name;

                // The first entry of the comma-separated list is the icon, joined to the CDN base
                // URL.
                appInfos[i].show_files = appInfos[i].showFileList.Split(',');
                newItem.AppIcon = config.Config.cdn_base_url + appInfos[i].show_files[0];
                newItem.description = appInfos[i].description;
                newItem.exepath = appInfos[i].exepath;
                newItem.price = appInfos[i].price;
                newItem.discountPrice = appInfos[i].discountPrice;
                newItem.Quantity = "1";
                newItem.collectIcon = "../images/uncollected.png";
                newItem.userCollectInfo = null;
                // Items in the user's collection get the collected icon and a copy of the
                // collection record. With type 1 or 3, each such item is also added once to that
                // tab's collection list.
                if (userCollectInfos != null)
                {
                    for (int j = 0; j < userCollectInfos.Count; j++)
                    {

                        if (newItem.id == userCollectInfos[j].materialId)
                        {
                            newItem.collectIcon = "../images/collected.png";
                            newItem.userCollectInfo = new UserCollectInfo();
                            newItem.userCollectInfo.id = userCollectInfos[j].id;
                            newItem.userCollectInfo.materialId = userCollectInfos[j].materialId;
                            newItem.userCollectInfo.status = userCollectInfos[j].status;
                            if (type == 1)
                            {
                                // A linear search by id keeps the collection list free of
                                // duplicates when the same item comes back on a later page.
                                int index = -1;
                                for (int k = 0; k < userCollectList_1.Count; k++)
                                {
                                    if (userCollectList_1[k].id == newItem.id)
                                    {
                                        index = k;
                                        break;
                                    }
                                }
                                if (index != -1)
                                {
                                    break;
                                }
                                else
                                {
                                    userCollectList_1.Add(newItem);
                                    break;
                                }
                            }
                            else if (type == 3)
                            {
                                int index = -1;
                                for (int k = 0; k < userCollectList_3.Count; k++)
                                {
                                    if (userCollectList_3[k].id == newItem.id)
                                    {
                                        index = k;
                                        break;
                                    }
                                }
                                if (index != -1)
                                {
                                    break;
                                }
                                else
                                {
                                    userCollectList_3.Add(newItem);
                                    break;
                                }
                            }
                        }
                    }
                }
                newItems.Add(newItem);
            }
            return newItems;

        }

        /// <summary>
        /// Returns the name up to the last underscore, so Foo_2.1 gives Foo. A name without an
        /// underscore makes Substring throw because LastIndexOf returns -1, and a null name throws
        /// too; both are logged and give null.
        /// </summary>
        private string GetAppKeyFromFileName(string fileName)
        {
            try
            {
                return fileName.Substring(0, fileName.LastIndexOf("_"));
            }
            catch (Exception ex)
            {
                Helpers.Logger.Log("GetAppKeyFromFileName Exception:" + ex.Message + ",fileName = " + fileName + " ", enable_log);
                return null;
            }

        }

        /// <summary>
        /// Result of CheckAppVersion: ret is 0, 1 or 2, and exePath is the start.exe found for
        /// results 1 and 2.
        /// </summary>
        private class AppVersionInfo
        {
            public int ret;
            public String exePath;
        }

        /// <summary>
        /// 判断本地是否有这个软件的版本，与最新版本是否一致
        /// </summary>
        /// <param name="subdirectories">所有软件文件</param>
        /// <param name="foldName">软件文件夹名称（软件名称）</param>
        /// <returns>返回判断结果</returns>
        private AppVersionInfo CheckAppVersion(string[] subdirectories, string foldName)
        {
            // Collects every install folder whose app key matches foldName's key. A folder whose
            // path contains foldName returns at once: 1 if it holds start.exe, otherwise 0. A
            // folder of another version that holds start.exe sets 2, unless an exact folder comes
            // later. Example: foldName Foo_3 with folders Foo_2 and Foo_3 gives 1; with only Foo_2
            // it gives 2.
            AppVersionInfo appVersionInfo = new AppVersionInfo();
            appVersionInfo.ret = 0;
            string AppKeyName1 = this.GetAppKeyFromFileName(foldName);
            if (AppKeyName1 == null)
            {
                Helpers.Logger.Log("AppKeyName Error! AppKeyName1=" + AppKeyName1, enable_log);
                return appVersionInfo;
            }
            List<String> pathList = new List<String>();
            //将该软件的所有的版本路径添加到集合
            foreach (string path in subdirectories)
            {
                String fileName = Path.GetFileName(path);
                string AppKeyName2 = this.GetAppKeyFromFileName(fileName);
                if (AppKeyName2 == null)
                {
                    Helpers.Logger.Log("AppKeyName1 Error! AppKeyName1=" + AppKeyName2, enable_log);
                    continue;
                }
                // Keys are compared without regard to case, so FOO_2 and foo_3 count as the same
                // app.
                if (AppKeyName2.ToLower() == AppKeyName1.ToLower())
                {
                    pathList.Add(path);
                }
            }
            if (pathList.Count == 0)
            {
                return appVersionInfo;
            }
            else
            {
                for (int i = 0; i < pathList.Count; i++)
                {
                    String newPath = pathList[i];
                    // Searches the whole folder tree, so start.exe can sit in any subfolder of the
                    // extracted archive.
                    string[] fullPath = Directory.GetFiles(newPath, "start.exe", SearchOption.AllDirectories);
                    // The path containing the full versioned name marks the version the server
                    // currently lists.
                    if (newPath.IndexOf(foldName) >= 0)
                    {
                        if (fullPath.Length == 0)
                        {
                            appVersionInfo.ret = 0;
                            return appVersionInfo;
                        }
                        else
                        {
                            appVersionInfo.ret = 1;
                            appVersionInfo.exePath = fullPath[0];
                            return appVersionInfo;
                        }
                    }
                    else
                    {
                        // A folder of another version only counts if it can still be run.
                        if (fullPath.Length != 0)
                        {
                            appVersionInfo.ret = 2;
                            appVersionInfo.exePath = fullPath[0];
                        }
                    }

                }
                return appVersionInfo;
            }
        }

        /// <summary>
        /// Loads purchases, then series purchases, one after the other; SetAppInfo and the
        /// authority checks read both fields.
        /// </summary>
        public async Task GetUserMaterialListAsync()
        {
            m_userMaterialInfo = await AppOperate.GetUserMaterialListAsync();
            userSeriesInfos = await AppOperate.GetUserSeriesListAsync();
        }

        private void OnSelectClick()
        {

            GetUserInfo();
        }

        /// <summary>
        /// Rebuilds the user menu. Entries are handled by their index field, not by their position
        /// in the list.
        /// </summary>
        private void InitUserItemInfo()
        {
            ComUserInfoItems = new ObservableCollection<UserComboListItem>();
           
            UserComboListItem user = new UserComboListItem();
            user.name = config.Config.userInfo.nickname;
            user.index = 0;
            UserComboListItem charge = new UserComboListItem();
            UserComboListItem trade = new UserComboListItem();
            if (config.Config.userInfo.uAccountFee > 0)
            {
                // The balance is in hundredths and is rounded to two places: 1234 shows as 12.34.
                float u_account_fee = (float)Math.Round(config.Config.userInfo.uAccountFee / 100f, 2);
                charge.name = "代金券:" + u_account_fee.ToString() + "元";
            }
            else
            {
                charge.name = "代金券充值";
            }
            charge.index = 1;
            trade.name = "交易记录";
            trade.index = 2;

            UserComboListItem joinChannel = new UserComboListItem();
            // User type 1 gets the join entry, which OnUserInfoSelectedChanged acts on; otherwise
            // the entry only shows the user's auth code.
            if(config.Config.userInfo.type == 1)
            {
                joinChannel.name = "加入渠道";
            }
            else
            {
                joinChannel.name = "渠道码:" + config.Config.userInfo.auth_code;
            }
            
            joinChannel.index = 3;

            UserComboListItem setting = new UserComboListItem();
            setting.name = "设置";
            setting.index = 4;

            UserComboListItem message = new UserComboListItem();
            message.name = "我的消息";
            message.index = 5;

            UserComboListItem userGuide = new UserComboListItem();
            userGuide.name = "使用说明";
            userGuide.index = 6;

            UserComboListItem userServiceAgreement = new UserComboListItem();
            userServiceAgreement.name = "用户协议";
            userServiceAgreement.index = 7;

            UserComboListItem logOut = new UserComboListItem();
            logOut.name = "退出登录";
            logOut.index = 8;

            UserComboListItem version = new UserComboListItem();
            // File version of the running executable, the same value IsNeedUpdateAsync compares.
            string versionStr = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName).FileVersion;
            version.name = "版本号:" + versionStr;
            version.index = 9;


            ComUserInfoItems.Add(user);
            ComUserInfoItems.Add(charge);
            ComUserInfoItems.Add(trade);
            ComUserInfoItems.Add(joinChannel);
            ComUserInfoItems.Add(setting);
            ComUserInfoItems.Add(message);
            ComUserInfoItems.Add(userServiceAgreement);
            ComUserInfoItems.Add(logOut);
            ComUserInfoItems.Add(version);

            // Selecting the name entry keeps the closed menu showing the user.
            ComUserInfoSelectedItem = user;

        }

        /// <summary>
        /// Returns the items of appFullInfos[versionType] whose materialTypeId equals appType, in
        /// their original order.
        /// </summary>
        private List<AppInfo> FilterAppInfoList(int versionType, int appType)
        {
            List<AppInfo> appInfoList = new List<AppInfo>();
            List<AppInfo> appInfoList1 = appFullInfos[versionType].materialList;
            for (int i = 0; i < appInfoList1.Count; i++)
            {
                if (appInfoList1[i].materialTypeId == appType)
                {
                    appInfoList.Add(appInfoList1[i]);
                }
            }
            return appInfoList;
        }

        /// <summary>
        /// param is the tab as a string, "1" or "3", and int.Parse throws for non-numeric text. A
        /// new grouped collection and a zero offset make the reload start from the first page.
        /// </summary>
        public void OnAppTypeSelectedChanged(object param)
        {
            bScrollUpdate = true;
            string type = (string)param;
            int.Parse(type);
            if (type == "1")
            {
                if (ComSelectedItem_1 == null)
                {
                    return;
                }
                GroupedItemsList_1 = new ObservableCollection<GroupedItems>();
                start_pos_1 = 0;
                GetAppList();
            }
            else if (type == "3")
            {
                if (ComSelectedItem_3 == null)
                {
                    return;
                }
                GroupedItemsList_3 = new ObservableCollection<GroupedItems>();
                start_pos_3 = 0;
                GetAppList();
            }
        }

        /// <summary>
        /// Requests the next page for the current tab. While pages keep arriving it calls itself
        /// again, so one call loads page after page until an empty page, or a short grouped page,
        /// clears bScrollUpdate.
        /// </summary>
        private async void GetAppList()
        {
            if (bScrollUpdate == false)
            {
                return;
            }

            int appTypeId = -1;
            int startPos = 0;
            int num = 1;

            //添加免费体验上拉刷新
            if (curr_vip_level == 0)
            {
                startPos = start_pos_0;
                num = page_size_0;
            }
            else if (curr_vip_level == 1 && ComSelectedItem_1 != null)
            {
                appTypeId = ComSelectedItem_1.id;
                startPos = start_pos_1;
                num = page_size_1;
            }
            else if (curr_vip_level == 2)
            {
                startPos = start_pos_2;
                num = page_size_2;
            }
            else if(curr_vip_level == 3)
            {
                startPos = start_pos_3;
                num = page_size_3;
                appTypeId = ComSelectedItem_3.id;
            }
            List<AppInfo> appInfoList = null;
            // With no type selected on tab 1, as after OnBuySeries, the user's bought items are
            // listed.
            if (ComSelectedItem_1 == null && curr_vip_level == 1)
            {
                startPos = start_pos_1;
                num = page_size_1;
                appInfoList = AppOperate.GetUserBuyAppList(curr_vip_level, startPos, num);
            }
            else if (appTypeId != -2)
            {
                appInfoList = AppOperate.GetAppList(appTypeId, curr_vip_level, startPos, num);
            }
            else
            {
                // The collection request always asks for 30 items, not the tab's page size.
                appInfoList = AppOperate.GetUserCollectAppList(curr_vip_level, startPos, 30);
            }
            
            bool bNeedCallAgain = false;

            // An empty or failed page ends scroll loading for the tab until something sets
            // bScrollUpdate again.
            if ((appInfoList == null) || appInfoList.Count == 0)
            {
                bScrollUpdate = false;
                bNeedCallAgain = true;
                return;
            }
            // Called with the default type, so no collection list is extended here.
            ObservableCollection<AppInfo> appInfos = SetAppInfo(appInfoList);

            if (curr_vip_level == 0)
            {
                Items_0 = MergeItems(Items_0, appInfos);
            }
            else if (curr_vip_level == 1)
            {
                InitGroupedItemList(1,appInfos);
            }
            else if (curr_vip_level == 2)
            {
                Items_2 = MergeItems(Items_2, appInfos);
                start_pos_2 += appInfos.Count;
            }
            else if (curr_vip_level == 3)
            {
                InitGroupedItemList(3,appInfos);
            }
            // Loads the next page right away, using the offsets the steps above have just
            // advanced.
            if(bNeedCallAgain == false)
            {
                GetAppList();
            }
        }

        /// <summary>
        /// Appends newItems to items, creating the list when null, and returns it. On tab 0, each
        /// change of materialTypeId advances start_pos_0 by one. Example: types 2, 2, 5 add 2.
        /// </summary>
        private ObservableCollection<AppInfo> MergeItems(ObservableCollection<AppInfo> items,  ObservableCollection<AppInfo> newItems) {
            int currType = 0;
            if(items == null)
            {
                items = new ObservableCollection<AppInfo>();
            }
            for (int i = 0; i < newItems.Count; i++)
            {
                // index is the item's position in the list it lands in, which the commands use.
                newItems[i].index = items.Count;
                items.Add(newItems[i]);
                // Counts type groups, not items, for tab 0's offset, the same way
                // InitGroupedItemList does for tabs 1 and 3.
                if(currType != newItems[i].materialTypeId)
                {
                    if (curr_vip_level == 0)
                    {
                        start_pos_0 += 1;
                    }
                    currType = newItems[i].materialTypeId;

                }

            }
            return items;
        }

        /// <summary>
        /// Reloads collections and purchases, then the current tab's list, the VIP text, the
        /// scrolling system message, the first personal message and the bd label. bFirstInit also
        /// selects tab 1's grid and button colours. bInit is set at the end.
        /// </summary>
        private async void InitUI(bool bFirstInit = false)
        {
            Helpers.Logger.Log($"InitUI bFirstInit :{bFirstInit} ", enable_log);
            if (bFirstInit)
            {
                bCustomerVersionGridShow = false;
                bBaseVersionGridShow = true;
                bUpdateVersionGridShow = false;
                bFreeVersionGridShow = false;

                Btbg_0 = "#FF3D3D4C";
                Btbg_1 = "#FF25ABDE";
                Btbg_2 = "#FF3D3D4C";
                Btbg_3 = "#FF3D3D4C";
            }
            // The collection lists are reset before GetUserCollectAsync, so SetAppInfo refills
            // them from the fresh collection.
            userCollectList_1 = new List<AppInfo>();
            userCollectList_3 = new List<AppInfo>();
            userCollectInfos = null;
            await GetUserCollectAsync();
            await GetUserMaterialListAsync();
            // Tabs 1 and 3 load their type list here; the other tabs load items directly.
            if(curr_vip_level == 1 || curr_vip_level == 3)
            {
                GetAppTypeList();
            }
            else
            {
                GetAppList();
            }

            //用户会员信息
            if (config.Config.userInfo.vip_end_date != null && config.Config.userInfo.vip_end_date != "")
            {
                // Both dates use the format yyyy-MM-dd HH:mm:ss, and the current date comes from
                // the user info, not from the local clock. Days are truncated: an end date 7 days
                // and 23 hours away gives 7, which shows the remaining-days text used for 7 days
                // or fewer.
                DateTime endDate = DateTime.ParseExact(config.Config.userInfo.vip_end_date, "yyyy-MM-dd HH:mm:ss", null);
                DateTime curDate = DateTime.ParseExact(config.Config.userInfo.curr_date, "yyyy-MM-dd HH:mm:ss", null);
                TimeSpan time_Span = endDate - curDate;
                int day = time_Span.Days;
                int result = DateTime.Compare(endDate, curDate);
                if (result >= 0)
                {
                    bShowBaseVersionVipInfo = true;
                    string start_date = config.Config.userInfo.vip_start_date.Replace("-", "/");
                    string end_date = config.Config.userInfo.vip_end_date.Replace("-", "/");
                    // vip_type above 0 is a member, who gets renewal text and no buy button.
                    // vip_type 0 is a trial period, which shows its dates and keeps the buy
                    // button.
                    if (config.Config.userInfo.vip_type > 0)
                    {
                        if (day <= 7)
                        {
                            VipInfo = "VIP还剩 " + day.ToString() + " 天到期";
                        }
                        else
                        {
                            VipInfo = "VIP:" + start_date + "-" + end_date;
                        }
                        memberBtnText = "会员续费";
                        bShowBuyBtn = false;
                    }
                    else
                    {
                        VipInfo = "体验时间:" + start_date + "-" + end_date;
                        memberBtnText = "成为会员";
                        bShowBuyBtn = true;
                    }
                }
                else
                {
                    // Expired: the buy button shows and the VIP info is hidden.
                    bShowBuyBtn = true;
                    bShowBaseVersionVipInfo = false;
                    memberBtnText = "成为会员";
                }

            }
            else
            {
                bShowBuyBtn = true;
                bShowBaseVersionVipInfo = false;
                memberBtnText = "成为会员";
            }
            //系统消息
            List<MessageInfo> messageInfos = await AppOperate.GetSystemMessageAsync();
            // All system messages are joined with spaces into one line. Padding at the end leaves
            // a gap after the text before the scroll starts over.
            string message = "";
            if (messageInfos != null && messageInfos.Count > 0)
            {
                bSystemMsgShow = true;
                for (int i = 0; i < messageInfos.Count; i++)
                {
                    message += messageInfos[i].message + "    ";
                }
                msgContext = message + "                                      ";
                // 创建 Typeface 对象
                var typeface = new System.Windows.Media.Typeface("Microsoft YaHei UI");
                double fontSize = 14;
                // 创建 FormattedText 对象
                var formattedText = new System.Windows.Media.FormattedText(
                    msgContext,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    typeface,
                    fontSize, // 字号
                    System.Windows.Media.Brushes.Black // 字体颜色
                );
                // Width of the text in the font and size given here. The label slides from that
                // far right to 1.2 widths left over 50 seconds, then repeats. Example: a 500 px
                // text moves from 500 to -600.
                double textWidth = formattedText.Width;
                System.Windows.Media.Animation.DoubleAnimation scrollTextAnimation = new System.Windows.Media.Animation.DoubleAnimation();
                scrollTextAnimation.From = textWidth;  // 设置起始位置

                scrollTextAnimation.To = -textWidth*1.2;
                scrollTextAnimation.Duration = new Duration(TimeSpan.FromSeconds(50));
                scrollTextAnimation.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever; // 无限循环

                System.Windows.Media.TranslateTransform labelTransform = new System.Windows.Media.TranslateTransform();
                LabelTransform = labelTransform;
                labelTransform.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, scrollTextAnimation);
            }else
            {
                bSystemMsgShow = false;
            }
            //获取个人/广播消息
            List<MessageInfo> personalMessageInfos = await AppOperate.GetPersonalMessageAsync(0);
            // Only the first personal message is shown, in a non-modal window that is given its
            // id.
            if (personalMessageInfos != null && personalMessageInfos.Count > 0)
            {
                NewMessageShow newMessageShow = new NewMessageShow(personalMessageInfos[0].message, personalMessageInfos[0].id);
                newMessageShow.Show();
            }
            refresh_img = "../Images/refresh.png";

            // An empty or null bd text hides the label.
            if (config.Config.userInfo.zunxiang_bd_text != null && config.Config.userInfo.zunxiang_bd_text != "")
            {
                bShowBdText = Visibility.Visible;
                CommodityShowLabel = config.Config.userInfo.zunxiang_bd_text;
            }
            else
            {
                bShowBdText = Visibility.Collapsed;
            }

            
            // Set after all awaits, so scroll loading stays off until the whole refresh is done.
            bInit = true;
        }

        /// <summary>
        /// Without a token nothing happens. Otherwise an existing client is disconnected, a new one
        /// connects with the salted token and announces itself with a link message, and a
        /// five-second keep-alive starts.
        /// </summary>
        private async void InitWebSocket()
        {
            // websocket
            string token = config.Config.userInfo.token;

            if(token != null && token != "")
            {
                // The URL carries the token in the form TokenEncryptor produces; OnShowQrcode puts
                // the same salted token into the QR code.
                string saltedToken = TokenEncryptor.InsertSalts(token);

                string base_url = config.Config.websocket_base_url + saltedToken;
                if (webSocketclient != null)
                {
                    await webSocketclient.DisconnectAsync();
                    webSocketclient = null;
                }
                if (webSocketclient == null)
                {
                    // When no client existed, the field is set before the first await, so a caller
                    // such as OnShowQrcode sees the client as soon as this method returns, even
                    // before the connection completes.
                    webSocketclient = new WebSocketClient(base_url);
                    webSocketclient.MessageReceived += OnMessageReceived;

                    try
                    {
                        await webSocketclient.ConnectAsync();

                        // The id returned by the client goes into every message sent to the peer.
                        string id = webSocketclient.GetId();

                        JObject InfoWriter = new JObject();
                        InfoWriter.Add("operate", "link");
                        InfoWriter.Add("from", "pc");
                        InfoWriter.Add("id", id);

                        string responseString = InfoWriter.ToString();

                        await webSocketclient.SendMessageAsync(responseString);
                    }
                    catch (Exception ex)
                    {
                        // A failed connect or link message is only logged. The new client remains
                        // in the field, and no keep-alive timer is started.
                        Helpers.Logger.Log("InitWebSocket: " + ex.Message, enable_log);
                        return;
                    }

                    // Any previous keep-alive timer is disabled and disposed, so only one keeps
                    // sending.
                    if (m_wb_alive_timer != null)
                    {
                        m_wb_alive_timer.Enabled = false;
                        m_wb_alive_timer.Dispose();
                    }

                    // AutoReset keeps firing every 5000 ms until the timer is disabled.
                    m_wb_alive_timer = new System.Timers.Timer(5000);  // 5s 发送一次保活包
                    m_wb_alive_timer.Elapsed += OnTimedEventAsync;
                    m_wb_alive_timer.AutoReset = true;
                    m_wb_alive_timer.Enabled = true;

                }
            }
        }

        /// <summary>
        /// Sends keep_alive with the client's id. Any exception reconnects through InitWebSocket.
        /// The handler runs on a thread-pool thread.
        /// </summary>
        private async void OnTimedEventAsync(Object source, ElapsedEventArgs e)
        {
            // 发送保活包
            try
            {
                if (webSocketclient != null)
                {
                    string id = webSocketclient.GetId();
                    JObject InfoWriter = new JObject();
                    InfoWriter.Add("operate", "keep_alive");
                    InfoWriter.Add("from", "pc");
                    InfoWriter.Add("id", id);

                    string responseString = InfoWriter.ToString();
                    await webSocketclient.SendMessageAsync(responseString);
                }

            }
            catch (Exception)
            {
                InitWebSocket();

            }
        }

        /// <summary>
        /// Handles remote requests by operate. open_app launches an installed app after a rights
        /// check. change_effect, change_motion and get_scene_info are forwarded to the last local
        /// client. close_qr_wnd closes the QR window. Missing keys or bad numbers throw and lead to
        /// a reconnect.
        /// </summary>
        private void OnMessageReceived( Newtonsoft.Json.Linq.JObject message)
        {
            try
            {
                if (message != null)
                {
                    string operate = message["operate"].ToString();


                    if (operate == "open_app")
                    {
                        string exeFile = message["exeFile"].ToString();
                        int app_id = int.Parse(message["app_id"].ToString());
                        int category = int.Parse(message["category"].ToString());
                        string app_type_name = message["app_type_name"].ToString();
                        // A negative result sends a please-buy reply back over the link instead of
                        // launching.
                        if (CheckAuthorityMobile(category, app_id,app_type_name) < 0)
                        {
                            if (webSocketclient != null)
                            {
                                string id = webSocketclient.GetId();
                                JObject InfoWriter = new JObject();
                                InfoWriter.Add("operate", "open_app");
                                InfoWriter.Add("from", "pc");
                                InfoWriter.Add("id", id);
                                InfoWriter.Add("msg", "请先购买！");
                                string responseString = InfoWriter.ToString();
                                webSocketclient.SendMessageAsync(responseString);
                            }
                        }
                        else if (IsInsideInstallPath(exeFile))
                        {
                            // exeFile is relative to the install folder. The launch goes through
                            // CheckToStartProcessAsync with no upgrade flags, so its process
                            // limits still apply.
                            CheckToStartProcessAsync(Path.Combine(app_install_path, exeFile), app_id, false, false);
                        }
                        else
                        {
                            Helpers.Logger.Log("open_app: exeFile not under install path: " + exeFile, enable_log);
                        }

                    }
                    else if (operate == "change_effect")
                    {
                        // Forwarded as-is to the client in m_sClientID.
                        int effect = int.Parse(message["effect"].ToString());
                        JObject InfoWriter = new JObject();
                        InfoWriter.Add("opt", "change_effect");
                        InfoWriter.Add("effect", effect);
                        socketServer.SendMsg(m_sClientID, "change_effect", InfoWriter.ToString());

                    }
                    else if (operate == "change_motion")
                    {
                        int motion = int.Parse(message["motion"].ToString());
                        JObject InfoWriter = new JObject();
                        InfoWriter.Add("opt", "change_motion");
                        InfoWriter.Add("motion", motion);
                        socketServer.SendMsg(m_sClientID, "change_motion", InfoWriter.ToString());
                    }
                    else if (operate == "get_scene_info")
                    {
                        // Asks the local client for its scene counts; the reply arrives through
                        // MethodRead and is sent on to the peer.
                        JObject InfoWriter = new JObject();
                        InfoWriter.Add("opt", "get_scene_info");
                        InfoWriter.Add("from", "pc");
                        socketServer.SendMsg(m_sClientID, "get_scene_info", InfoWriter.ToString());
                    }
                    else if (operate == "close_qr_wnd")
                    {
                        // The same window OnShowQrcode opened, so a phone can close it once it has
                        // scanned the code.
                        if (showQRCode != null)
                        {
                            showQRCode.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
                InitWebSocket();

            }
        }

        /// <summary>
        /// True only for an existing file whose full path lies inside the install folder. Both
        /// paths are normalised so that .. segments are resolved, and the base gets a trailing
        /// separator.
        /// </summary>
        private bool IsInsideInstallPath(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(app_install_path))
            {
                return false;
            }
            try
            {
                // The trailing separator keeps a sibling folder with the same prefix from passing.
                // Example: with base C:\data\apps, C:\data\apps\Foo_3\start.exe passes, while
                // C:\data\apps2\x.exe and apps\..\x.exe do not.
                string baseDir = Path.GetFullPath(app_install_path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(Path.Combine(app_install_path, filePath));
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) && File.Exists(fullPath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the next page when the scroll view comes within 5 pixels of the end.
        /// </summary>
        private void OnScrollToBottom(object obj)
        {
            var scrollViewer = (System.Windows.Controls.ScrollViewer) obj;
            if (scrollViewer != null)
            {
                var verticalOffset = scrollViewer.VerticalOffset;
                var viewportHeight = scrollViewer.ViewportHeight;
                var extentHeight = scrollViewer.ExtentHeight;
                double threshold = 5;
                // Example: an offset of 495 plus a viewport of 300 against an extent of 800 gives
                // 795, which reaches 795 and loads.
                if (verticalOffset + viewportHeight >= extentHeight - threshold)
                {
                    // Ignored until InitUI has finished, and on tabs 1 and 3 also until their type
                    // list exists.
                    if (bInit == false)
                    {
                        return;
                    }else if(ComboItems_1  == null && curr_vip_level == 1)
                    {
                        return;
                    }else if(ComboItems_3 == null && curr_vip_level == 3)
                    {
                        return;
                    }
                    GetAppList();
                }
            }
        }
        /// <summary>
        /// param "0", "1" or "2" selects that tab, and anything else selects tab 3. It shows the
        /// tab's grid and highlights its button, then loads only if the tab has nothing yet.
        /// </summary>
        private void OnTabShowCommand(object obj)
        {
            bScrollUpdate = true;
            string param = (string)obj;
            if (param == "0")
            {
                curr_vip_level = 0;
                bCustomerVersionGridShow = false;
                bBaseVersionGridShow = false;
                bUpdateVersionGridShow = false;
                bFreeVersionGridShow = true;

                Btbg_0 = "#FF25ABDE";
                Btbg_1 = "#FF3D3D4C";
                Btbg_2 = "#FF3D3D4C";
                Btbg_3 = "#FF3D3D4C";
                // A tab that already has items keeps them, so switching back does not reload or
                // reset its paging.
                if (Items_0 != null && Items_0.Count > 0)
                {
                    return;
                }
                GetAppList();

            }else if (param == "1") {
                curr_vip_level = 1;
                bCustomerVersionGridShow = false;
                bBaseVersionGridShow = true;
                bUpdateVersionGridShow = false;
                bFreeVersionGridShow = false;

                Btbg_1 = "#FF25ABDE";
                Btbg_0 = "#FF3D3D4C";
                Btbg_2 = "#FF3D3D4C";
                Btbg_3 = "#FF3D3D4C";
                if (GroupedItemsList_1 != null && GroupedItemsList_1.Count > 0)
                {
                    return;
                }
                GetAppTypeList();

            }else if(param == "2")
            {
                curr_vip_level = 2;
                bCustomerVersionGridShow = true;
                bBaseVersionGridShow = false;
                bUpdateVersionGridShow = false;
                bFreeVersionGridShow = false;
                Btbg_2 = "#FF25ABDE";
                Btbg_0 = "#FF3D3D4C";
                Btbg_1 = "#FF3D3D4C";
                Btbg_3 = "#FF3D3D4C";
                if (Items_2 != null && Items_2.Count > 0)
                {
                    return;
                }
                GetAppList();
            }else
            {
                curr_vip_level = 3;
                bCustomerVersionGridShow = false;
                bBaseVersionGridShow = false;
                bUpdateVersionGridShow = true;
                bFreeVersionGridShow = false;
                Btbg_3 = "#FF25ABDE";
                Btbg_0 = "#FF3D3D4C";
                Btbg_1 = "#FF3D3D4C";
                Btbg_2 = "#FF3D3D4C";
                if (GroupedItemsList_3 != null && GroupedItemsList_3.Count > 0)
                {
                    return;
                }
                GetAppTypeList();

            }

        }

        /// <summary>
        /// A logged-in user gets the VIP purchase window, shown non-modally; anyone else gets the
        /// login dialog.
        /// </summary>
        private void OnBaseVersionBuyClick()
        {
            if (config.Config.userInfo.user_id > 0)
            {
                vipBuyWindow = new AppStore.Views.VipBuy();
                vipBuyWindow.Show();
            }
            else
            {
                OnLogin();
            }

        }

        /// <summary>
        /// When the VIP info is shown and the series has type 0, a confirmation comes first, and
        /// the series window opens only on Yes. Everyone else gets the window directly and modally.
        /// </summary>
        private void OnBaseSerialBuyClick(object obj)
        {
            AppTypeInfo appTypeInfo = (AppTypeInfo)obj;
            // bShowBaseVersionVipInfo is only true while the VIP period from InitUI has not
            // expired.
            if (bShowBaseVersionVipInfo && appTypeInfo.type == 0)
            {
                MessageBoxResult result = Views.MessageBox.Show("您已是悦享版会员，如单独购买，系列期限将累加在会员时间之后", "支付提醒", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // 用户点击了确认按钮
                    seriesBuy = new AppStore.Views.SeriesBuy(appTypeInfo);
                    seriesBuy.Owner = App.GetActiveWindow();
                    seriesBuy.ShowDialog();
                }
            }
            else
            {
                seriesBuy = new AppStore.Views.SeriesBuy(appTypeInfo);
                seriesBuy.Owner = App.GetActiveWindow();
                seriesBuy.ShowDialog();
            }


        }

        /// <summary>
        /// A tab 3 series purchase opens the window without the member confirmation.
        /// </summary>
        private void OnBaseSerialBuyClick_3(object obj)
        {
            AppTypeInfo appTypeInfo = (AppTypeInfo)obj;
            seriesBuy = new AppStore.Views.SeriesBuy(appTypeInfo);
            seriesBuy.Owner = App.GetActiveWindow();
            seriesBuy.ShowDialog();
        }

        private async Task GetUserCollectAsync()
        {
            userCollectInfos = await AppOperate.GetUserCollectAsync();
        }

        private ObservableCollection<GroupedItems> GetGroupedItemsList_1()
        {
            return GroupedItemsList_1;
        }

        /// <summary>
        /// Members (vip_type above 0) return at once, and logged-out users get the login dialog.
        /// Otherwise tab 1 is reset to list the user's bought items from offset 0.
        /// </summary>
        private void OnBuySeries()
        {
            if (config.Config.userInfo.vip_type > 0)
            {
                return;
            }
            if (config.Config.userInfo.user_id <= 0)
            {
                OnLogin();
                return;
            }
            
            bScrollUpdate = true;

            start_pos_1 = 0;
            // With no type selected, GetAppList uses the bought-items request instead of the type
            // request.
            ComSelectedItem_1 = null;
            if (GroupedItemsList_1 == null)
            {
                GroupedItemsList_1 = new ObservableCollection<GroupedItems>();
            }
            GroupedItemsList_1.Clear();
            GetAppList();


        }

        /// <summary>
        /// Menu actions by entry index: 1 charge, 2 orders, 3 join channel (user type 1 only), 4
        /// settings, 5 messages, 7 agreement page in the shell browser, 8 logout. Other indexes
        /// only reset the selection.
        /// </summary>
        public void OnUserInfoSelectedChanged()
        {
            if (ComUserInfoSelectedItem != null)
            {
                int index = ComUserInfoSelectedItem.index;
                if (index == 1)
                {
                    // 充值
                    ChargeBuyWindow = new AppStore.Views.ChargeBuy();
                    ChargeBuyWindow.Owner = App.GetActiveWindow();
                    ChargeBuyWindow.ShowDialog();
                }
                else if (index == 2)
                {
                    // 我的订单
                    Window window = new MyOrderList();
                    window.Owner = App.GetActiveWindow();
                    window.ShowDialog();

                }else if (index == 3)
                {
                    //加入渠道
                    if(config.Config.userInfo.type == 1)
                    {
                        JoinChannelWindow = new JoinChannel();
                        JoinChannelWindow.Owner = App.GetActiveWindow();
                        JoinChannelWindow.ShowDialog();
                    }
                }else if (index == 4)
                {
                    // 设置
                    Window window = new Setting();
                    window.Owner = App.GetActiveWindow();
                    window.ShowDialog();
                }else if (index == 5)
                {
                    Window myMessageList = new MyMessageList();
                    myMessageList.Owner = App.GetActiveWindow();
                    myMessageList.ShowDialog();
                }
                else if (index == 7)
                {
                    //用户协议
                    String url = "http://market.appvendor.example/user_agreement.html";
                    ProcessStartInfo psi = new ProcessStartInfo(url);
                    psi.UseShellExecute = true; //设置是否系统shell启动
                    Process.Start(psi);
                }
                else if (index == 8)
                {
                    //退出
                    OnLogOut();
                }
                // Resetting to the first entry makes picking the same entry again a new selection,
                // so its action runs again.
                ComUserInfoSelectedItem = ComUserInfoItems[0];
            }
        }

        /// <summary>
        /// Closes any open login dialog, then shows a new one modally; the call returns once that
        /// dialog closes.
        /// </summary>
        private void OnLogin()
        {

            if (loginWindow != null)
            {
                // 已经存在一个窗口实例，先关闭它以确保只有一个窗口实例在运行
                loginWindow.Close();
            }
            loginWindow = new WinLogin();
            loginWindow.Owner = App.GetActiveWindow();
            loginWindow.ShowDialog();

        }

        /// <summary>
        /// Closes local clients only while a tracked program exists. It then logs out and clears
        /// the purchase data, so later checks see none, and opens login again.
        /// </summary>
        private void OnLogOut()
        {
            // Tracked programs are not killed here; only their local connections are closed.
            if (userMaterialProcessList.Count > 0)
            {
                foreach (string clientId in m_clientList.ToArray())
                {
                    CloseClient(clientId);
                }
            }
            
            Login.logOut();
            bLoginBtShow = true;
            bUserInfoComboShow = false;
            m_userMaterialInfo = null;
            userSeriesInfos = null;
            OnLogin();
        }

        /// <summary>
        /// Opens login only when no login window is known. OnLoginWndClosed clears the field, so a
        /// later request can open one again.
        /// </summary>
        private void OnNeedLogin(object sender, Message e)
        {
            if (loginWindow == null)
            {
                bLoginBtShow = true;
                bUserInfoComboShow = false;
                loginWindow = new WinLogin();
                loginWindow.Owner = App.GetActiveWindow();
                loginWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Runs the same full reload as the refresh button.
        /// </summary>
        private void OnLoginSuccess(object sender, Message e)
        {
            bLoginBtShow = false;
            bUserInfoComboShow = true;
            OnRefreshClick();
        }

        /// <summary>
        /// Acts only while the charge window is known. User info reloads before InitUI, so the
        /// balance and VIP text are current.
        /// </summary>
        private async void OnPaySuccess(object sender, Message e)
        {

            if (ChargeBuyWindow != null)
            {
                ChargeBuyWindow.Close();
                //用户充值成功，刷新余额
                await GetUserInfo();
                InitUI();

            }
           
        }
        private async void OnVipBuySuccess(object sender, Message e)
        {
            if (vipBuyWindow != null)
            {
                vipBuyWindow.Close();
                await GetUserInfo();
                InitUI();
            }
        }


        /// <summary>
        /// Either purchase window may be open. Each known one is closed, and each is followed by a
        /// full reload.
        /// </summary>
        private async void OnMaterialBuySuccess(object sender, Message e)
        {
            if (seriesBuy != null)
            {
                seriesBuy.Close();
                await GetUserInfo();
                InitUI();
            }
            if (commodityBuy != null)
            {
                commodityBuy.Close();
                await GetUserInfo();
                InitUI();
            }
        }

        public void OnJoinChannelSuccess(object sender, Message e)
        {
            GetUserInfo();
        }

        /// <summary>
        /// Builds the install path from the new DataPath and creates the folder, then clears paging
        /// and reloads so install states are read from the new location.
        /// </summary>
        public void OnDataPathChangedSuccess(object sender, Message e)
        {

            app_install_path = config.Config.ReadConfig("", "DataPath") + "\\" + config.Config.app_install_path;
            if (!Directory.Exists(app_install_path))
            {
                Directory.CreateDirectory(app_install_path);
                Console.WriteLine("路径已创建");
            }
            ClearUIData();
            InitUI();
        }

        private void OnSettings()
        {
        }

        private void OnListBoxDoubleClick_0()
        {
            OnListBoxDoubleClick(Items_0, SelectedItem_0);
        }

        private void OnListBoxDoubleClick_1()
        {
            OnListBoxDoubleClick(Items_1, SelectedItem_1);
        }


        private void OnListBoxDoubleClick_2()
        {
            OnListBoxDoubleClick(Items_2, SelectedItem_2);
        }

        private void OnListBoxDoubleClick_3()
        {
            OnListBoxDoubleClick(Items_3, SelectedItem_3);
        }

        private void OnListBoxDoubleClick(ObservableCollection<AppInfo> items, AppInfo SelectedItem)
        {

        }

        /// <summary>
        /// Pressed image; InitUI restores the normal one after the reload.
        /// </summary>
        private void OnRefreshDownClick()
        {
            refresh_img = "../Images/refresh_press.png";
        }

        /// <summary>
        /// Runs OnRefresh without awaiting it, so its GetUserInfo runs alongside ClearUIData and
        /// InitUI.
        /// </summary>
        private void OnRefreshClick()
        {
            // Loading on scroll waits until InitUI has filled the lists again.
            bInit = false;
            OnRefresh();
            ClearUIData();
            InitUI();
        }

        /// <summary>
        /// Tab 0 delete, by position. It deletes the installed folders, then refreshes user info.
        /// When the item had an upgrade mark, the delete button acted as the upgrade button.
        /// </summary>
        private void OnDelete_0(object obj)
        {
            if (config.Config.userInfo.user_id > 0)
            {
                ObservableCollection<AppInfo> Items = Items_0;
                OnDelete(ref Items, obj);
                Items_0 = Items;
                int position = (int)obj;
                // Upgrade path: after deleting the old version, the marks are cleared and the
                // current version is downloaded straight away.
                if (Items_0[position].bShowNewVersion01 || Items_0[position].bShowNewVersion02) {
                    Items_0[position].bShowNewVersion01 = false;
                    Items_0[position].bShowNewVersion02 = false;
                    OnDownload_0(obj);
                }
                OnRefresh();
            }
            else
            {
                OnLogin();
            }
        }
        /// <summary>
        /// Tab 1 delete, working on the AppInfo. It keeps the collection-list copy in step, and for
        /// an upgrade it clears the marks, updates the grouped row and starts the download.
        /// </summary>
        private void OnDelete_1(object obj)
        {
            if (config.Config.userInfo.user_id > 0)
            {
                AppInfo appInfo = obj as AppInfo;
                OnDeleteNew(ref appInfo, 1);
                int index = -1;
                // Replaces the collection copy by id, so the deleted state is not lost when the
                // collection view is rebuilt.
                for (int i = 0; i < userCollectList_1.Count; i++)
                {
                    if (userCollectList_1[i].id == appInfo.id)
                    {
                        userCollectList_1[i] = appInfo;
                        index = i;
                        break;
                    }
                }


                // Upgrade marks turn this delete into delete-then-download, as on tab 0.
                if (appInfo.bShowNewVersion01 || appInfo.bShowNewVersion02)
                {
                    appInfo.bShowNewVersion01 = false;
                    appInfo.bShowNewVersion02 = false;
                    if (index != -1)
                    {
                        userCollectList_1[index] = appInfo;
                    }
                    UpdateGroupedItemList(appInfo, 1, false);
                    OnDownload_1(appInfo);
                }
            }
            else
            {
                OnLogin();
            }
        }
        private void OnDelete_2(object obj)
        {
            if (config.Config.userInfo.user_id > 0)
            {
                ObservableCollection<AppInfo> Items = Items_2;
                OnDelete(ref Items, obj);
                Items_2 = Items;
                int position = (int)obj;
                if (Items_2[position].bShowNewVersion01 || Items_2[position].bShowNewVersion02) {
                    Items_2[position].bShowNewVersion01 = false;
                    Items_2[position].bShowNewVersion02 = false;
                    OnDownload_2(obj);
                }
                OnRefresh();
            }
            else
            {
                OnLogin();
            }
        }

        /// <summary>
        /// Same as OnDelete_1, for tab 3 and its collection list.
        /// </summary>
        private void OnDelete_3(object obj)
        {
            if (config.Config.userInfo.user_id > 0)
            {
                AppInfo appInfo = obj as AppInfo;
                OnDeleteNew(ref appInfo, 3);
                int index = -1;
                for (int i = 0; i < userCollectList_3.Count; i++)
                {
                    if (userCollectList_3[i].id == appInfo.id)
                    {
                        userCollectList_3[i] = appInfo;
                        index = i;
                        break;
                    }
                }
                if (appInfo.bShowNewVersion01 || appInfo.bShowNewVersion02)
                {
                    appInfo.bShowNewVersion01 = false;
                    appInfo.bShowNewVersion02 = false;
                    if (index != -1)
                    {
                        userCollectList_3[index] = appInfo;
                    }
                    UpdateGroupedItemList(appInfo, 3, false);
                    OnDownload_3(appInfo);
                }
            }
            else
            {
                OnLogin();
            }
        }

        /// <summary>
        /// Shows the name and description of the tab 0 item at the given position.
        /// </summary>
        private void OnDesc_0(object obj)
        {
            int position = (int)obj;
            string title = Items_0[position].name;
            string description = Items_0[position].description;


            OnDesc(title, description);
        }

        private void OnDesc_1(object obj)
        {
            AppInfo appInfo = (AppInfo)obj;
            string title = appInfo.name;
            string description = appInfo.description;
            OnDesc(title, description);
        }
        private void OnDesc_2(object obj)
        {
            int position = (int)obj;
            string title = Items_2[position].name;
            string description = Items_2[position].description;
            OnDesc(title, description);
        }

        private void OnDesc_3(object obj)
        {
            AppInfo appInfo = (AppInfo)obj;
            string title = appInfo.name;
            string description = appInfo.description;
            OnDesc(title, description);
        }
        /// <summary>
        /// Keeps one description window: any earlier one is closed before the new one is shown.
        /// </summary>
        private void OnDesc(string title, string desc)
        {
            if (showDesc != null)
            {
                showDesc.Close();
                showDesc = null;
            }
            showDesc = new ShowDesc(title, desc);
            showDesc.Show();
        }


        /// <summary>
        /// Deletes every install folder whose app key matches the key of the item's exepath,
        /// ignoring case, and resets the item to the download state after each success. A failure
        /// shows the exception message and moves on. Example: exepath Foo_3.zip removes both Foo_2
        /// and Foo_3.
        /// </summary>
        private void OnDelete(ref ObservableCollection<AppInfo> Item, object obj)
        {
            var position = (int)obj;
            string executableFileName = Path.GetFileNameWithoutExtension(Item[position].exepath);
            string AppKeyName1 = this.GetAppKeyFromFileName(executableFileName);
            string[] subdirectories = Directory.GetDirectories(app_install_path);
            foreach (string path in subdirectories)
            {
                if (AppKeyName1 != null && AppKeyName1.Equals(this.GetAppKeyFromFileName(Path.GetFileName(path)), StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        Directory.Delete(path, true);
                        // 文件夹及其内容已成功删除
                        Item[position].nShowDeleteBtn = Visibility.Collapsed;
                        Item[position].BtnValue = "下载";
                        Item[position].exeFile = null;
                    }
                    catch (Exception ex)
                    {
                        // 处理删除时可能出现的异常
                        Views.MessageBox.Show(ex.Message);
                    }
                }
            }

        }

        /// <summary>
        /// Like OnDelete, but for a single AppInfo, and it stops after the first folder it deletes.
        /// The grouped row is updated right after that delete.
        /// </summary>
        private void OnDeleteNew(ref AppInfo Item, int categoryType)
        {
            string executableFileName = Path.GetFileNameWithoutExtension(Item.exepath);
            string AppKeyName1 = this.GetAppKeyFromFileName(executableFileName);
            string[] subdirectories = Directory.GetDirectories(app_install_path);
            foreach (string path in subdirectories)
            {
                if (AppKeyName1 != null && AppKeyName1.Equals(this.GetAppKeyFromFileName(Path.GetFileName(path)), StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        Directory.Delete(path, true);
                        // 文件夹及其内容已成功删除
                        Item.nShowDeleteBtn = Visibility.Collapsed;
                        Item.BtnValue = "下载";
                        Item.exeFile = null;
                        UpdateGroupedItemList(Item, categoryType, false);
                    }
                    catch (Exception ex)
                    {
                        // 处理删除时可能出现的异常
                        Views.MessageBox.Show(ex.Message);
                        continue;
                    }
                    // Leaves the loop after the first successful delete; a failed delete goes on
                    // to the next match.
                    break;
                }
            }

        }

        private void OnDownload_0(object obj)
        {

            OnDownload(Items_0, obj, 0, null);


        }
        private void OnDownload_1(object obj)
        {
            if (obj != null)
            {
                AppInfo appInfo = obj as AppInfo;
                OnDownloadNew(appInfo, 1, ComSelectedItem_1);
            }


        }
        private void OnDownload_2(object obj)
        {

            OnDownload(Items_2, obj, 2, null);

        }

        private void OnDownload_3(object obj)
        {
            if (obj != null)
            {
                AppInfo appInfo = obj as AppInfo;
                OnDownloadNew(appInfo, 3, ComSelectedItem_3);
            }
        }

        /// <summary>
        /// Download or run for tab 0 or 2, by position. After CheckAuthority allows it, an item
        /// without exeFile is downloaded, or extracted from a leftover zip, and an installed item
        /// is launched.
        /// </summary>
        private void OnDownload(ObservableCollection<AppInfo> Item, object obj, int categoryType, AppTypeInfo ComSelectedItem)
        {
            var position = (int)obj;

            // A refusal returns here; CheckAuthority has already opened the login or purchase
            // window.
            if (CheckAuthority(categoryType, Item[position]) == 0)
            {
                return;
            }

            if (Item[position].exeFile == null)
            {

                string url = config.Config.cdn_base_url + Item[position].exepath;
                string fileName = Path.GetFileName(url);
                string filePath = app_install_path + "\\" + fileName;
                // The same zip is already downloading, so nothing happens.
                if (downloadList.Contains(filePath))
                {
                    return;
                }

                else
                {
                    // At most three downloads at a time.
                    if (downloadList.Count >= 3)
                    {
                        Views.MessageBox.Show("超过最大的下载数量，请下载完其它再试！");
                        return;
                    }
                }
                // A zip left at the target path is extracted next to itself, into a folder with
                // the same name minus .zip, and then deleted. A failed extraction deletes the zip
                // and returns.
                if (File.Exists(filePath))
                {
                    try
                    {
                        ZipFile.ExtractToDirectory(filePath, filePath.Replace(".zip", ""));
                        File.Delete(filePath);

                    }
                    catch (Exception)
                    {
                        File.Delete(filePath);
                        return;
                    }
                    Item[position].IsProgressBarVisible = false;
                    Item[position].BtnValue = "运行";
                    Item[position].nShowDeleteBtn = Visibility.Visible;
                    string[] fullPath = Directory.GetFiles(filePath.Replace(".zip", ""), "start.exe", SearchOption.AllDirectories);
                    if (fullPath.Length > 0)
                    {
                        Item[position].exeFile = fullPath[0];
                    }


                }
                else
                {
                    // The download goes to a folder named after the zip with an underscore
                    // appended; the finished file is moved to the zip path before extraction.
                    string extractPath = fileName + "_";
                    string directoryPath = app_install_path + "\\" + extractPath;
                    var zipFilePath = app_install_path + "\\" + fileName;

                    ResumableDownloader downloader = new ResumableDownloader();
                    // Each progress event updates the row by id through UpdateItemInfo: the
                    // percentage becomes the button text and the delete button is hidden.
                    downloader.DownloadProgressChanged += (sender, e) =>
                    {
                        Console.WriteLine($"下载进度：{e.ProgressPercentage}%");

                        UpdateItemInfo(e.categoryType, e.appType, e.appId,true, e.ProgressPercentage, Visibility.Hidden, "");
                    };

                    downloader.DownloadCompleted += (sender, e) =>
                    {
                        string extractDir = e.zipFilePath.Replace(".zip", "");
                        // Removed before extraction, so the same app can be downloaded again if
                        // extraction fails.
                        if (downloadList.Contains(e.zipFilePath))
                        {
                            downloadList.Remove(e.zipFilePath);
                        }
                        try
                        {
                            // Move, extract, then delete the zip. Any failure removes the zip and
                            // shows a retry message.
                            File.Move(e.filePath, e.zipFilePath);
                            ZipFile.ExtractToDirectory(zipFilePath, extractDir);
                            File.Delete(e.zipFilePath);
                        }
                        catch (Exception)
                        {
                            if (File.Exists(e.zipFilePath))
                            {
                                File.Delete(e.zipFilePath);
                            }
                            Views.MessageBox.Show(e.zipFilePath + " 下载出错，请重试！");
                            return;
                        }

                        // A visible delete button tells UpdateItemInfo the download is complete:
                        // it sets the run state and finds start.exe in the extracted folder.
                        UpdateItemInfo(e.categoryType, e.appType, e.appId,false, 0, Visibility.Visible, extractDir);
                    };
                    // The selected type id, or -1 when none, is passed to the downloader and comes
                    // back in its events as appType.
                    int app_type_id = ComSelectedItem == null ? -1 : ComSelectedItem.id;
                    downloadList.Add(zipFilePath);
                    downloader.DownloadFile(url, directoryPath, zipFilePath, app_type_id,Item[position].id,categoryType);
                }
            }
            else
            {
                bNeedQueryServer = true;
                CheckToStartProcessAsync(Item[position].exeFile, Item[position].id, Item[position].bShowNewVersion01, Item[position].bShowNewVersion02);
            }
        }

        /// <summary>
        /// Tab 1 and 3 counterpart of OnDownload, working on the AppInfo itself. Changes reach the
        /// grouped list through UpdateGroupedItemList and UpdateItemInfoNew.
        /// </summary>
        private void OnDownloadNew(AppInfo Item, int categoryType, AppTypeInfo ComSelectedItem )
        {
            if (CheckAuthority(categoryType, Item) == 0)
            {
                return;
            }

            if (Item.exeFile == null)
            {

                string url = config.Config.cdn_base_url + Item.exepath;
                string fileName = Path.GetFileName(url);
                string filePath = app_install_path + "\\" + fileName;
                if (downloadList.Contains(filePath))
                {
                    return;
                }

                else
                {
                    if (downloadList.Count >= 3)
                    {
                        Views.MessageBox.Show("超过最大的下载数量，请下载完其它再试！");
                        return;
                    }
                }
                if (File.Exists(filePath))
                {
                    try
                    {
                        ZipFile.ExtractToDirectory(filePath, filePath.Replace(".zip", ""));
                        File.Delete(filePath);

                    }
                    catch (Exception)
                    {
                        File.Delete(filePath);
                        return;
                    }
                    Item.IsProgressBarVisible = false;
                    Item.BtnValue = "运行";
                    Item.nShowDeleteBtn = Visibility.Visible;
                    string[] fullPath = Directory.GetFiles(filePath.Replace(".zip", ""), "start.exe", SearchOption.AllDirectories);
                    if (fullPath.Length > 0)
                    {
                        Item.exeFile = fullPath[0];
                    }
                    // Pushes the now-runnable item into the grouped list so its row shows the run
                    // button.
                    UpdateGroupedItemList(Item, categoryType, false);


                }
                else
                {
                    string extractPath = fileName + "_";
                    string directoryPath = app_install_path + "\\" + extractPath;
                    var zipFilePath = app_install_path + "\\" + fileName;

                    ResumableDownloader downloader = new ResumableDownloader();
                    downloader.DownloadProgressChanged += (sender, e) =>
                    {
                        Console.WriteLine($"下载进度：{e.ProgressPercentage}%");

                        UpdateItemInfoNew(e.categoryType, e.appType, e.appId, true, e.ProgressPercentage, Visibility.Hidden, "");
                    };

                    downloader.DownloadCompleted += (sender, e) =>
                    {
                        string extractDir = e.zipFilePath.Replace(".zip", "");
                        if (downloadList.Contains(e.zipFilePath))
                        {
                            downloadList.Remove(e.zipFilePath);
                        }
                        try
                        {
                            File.Move(e.filePath, e.zipFilePath);
                            ZipFile.ExtractToDirectory(zipFilePath, extractDir);
                            File.Delete(e.zipFilePath);
                        }
                        catch (Exception)
                        {
                            if (File.Exists(e.zipFilePath))
                            {
                                File.Delete(e.zipFilePath);
                            }
                            Views.MessageBox.Show(e.zipFilePath + " 下载出错，请重试！");
                            return;
                        }

                        // Completion looks the item up again by id in the grouped list, because
                        // the list may have been rebuilt since the download started.
                        UpdateItemInfoNew(e.categoryType, e.appType, e.appId, false, 0, Visibility.Visible, extractDir);
                    };
                    int app_type_id = ComSelectedItem == null ? -1 : ComSelectedItem.id;
                    downloadList.Add(zipFilePath);
                    downloader.DownloadFile(url, directoryPath, zipFilePath, app_type_id, Item.id, categoryType);
                }
            }
            else
            {
                bNeedQueryServer = true;
                CheckToStartProcessAsync(Item.exeFile, Item.id, Item.bShowNewVersion01, Item.bShowNewVersion02);
            }
        }

        /*
         * 是否有购买系列权限
         */
        private int CheckSerieAuth(AppInfo appInfo)
        {

            // Returns 1 when the user bought the series of the item's material type, otherwise 0.
            // Missing series data counts as no series.
            if (userSeriesInfos != null)
            {
                for (int i = 0; i < userSeriesInfos.Count; i++)
                {
                    if (appInfo.materialTypeId == userSeriesInfos[i].materialTypeId)
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Rights check for remote open requests, giving 1 to allow and -1 to refuse. Level 1 needs
        /// an unexpired VIP, or a bought series whose name matches app_type_name in ComboItems_1.
        /// Level 3 needs a purchase of app_id. Other levels are allowed, and a logged-out user is
        /// refused. No windows open here.
        /// </summary>
        private int CheckAuthorityMobile(int level, int app_id, string app_type_name)
        {
            if (config.Config.userInfo.user_id > 0)
            {
                if (level == 1)
                {
                    //限时会员版
                    if (config.Config.userInfo.vip_end_date != null && config.Config.userInfo.vip_end_date != "")
                    {
                        DateTime endDate = DateTime.ParseExact(config.Config.userInfo.vip_end_date, "yyyy-MM-dd HH:mm:ss", null);
                        DateTime curDate = DateTime.ParseExact(config.Config.userInfo.curr_date, "yyyy-MM-dd HH:mm:ss", null);
                        int result = DateTime.Compare(endDate, curDate);
                        if (result >= 0)
                        {
                            return 1;
                        }
                    }
                    //判断购买系列的有效性 

                    if (userSeriesInfos != null)
                    {
                        // The type id stays 0 when no entry has that name, and then only a series
                        // with materialTypeId 0 matches.
                        int app_type_id = 0;
                        for (int j = 0; j < ComboItems_1.Count; j++)
                        {
                            if (ComboItems_1[j].name.Equals(app_type_name))
                            {
                                app_type_id = ComboItems_1[j].id;
                                break;
                            }
                        }
                        for (int i = 0; i < userSeriesInfos.Count; i++)
                        {
                            if (app_type_id == userSeriesInfos[i].materialTypeId)
                            {
                                return 1;
                            }
                        }
                    }

                    return -1;
                }
                else if (level == 3)
                {
                    for (int i = 0; i < m_userMaterialInfo.Count; i++)
                    {
                        if (m_userMaterialInfo[i].materialId == app_id)
                        {
                            return 1;
                        }
                    }
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            return -1;
        }

        /* 0:无授权 or 无购买
         * 1：可打开软件*/

        private int CheckAuthority(int categoryType, AppInfo appInfo)
        {
            // Returns 1 to allow a download or launch and 0 to refuse. A bought series allows any
            // category. Category 1 needs an unexpired VIP, and category 3 a bought or free item.
            // Categories 2 and 0 are allowed. A logged-out user gets the login dialog.
            if (config.Config.userInfo.user_id > 0)
            {
                //判断购买系列的有效性 
                if (CheckSerieAuth(appInfo) == 1)
                {
                    return 1;
                }
                if (categoryType == 1)
                {

                    //限时会员版
                    if (config.Config.userInfo.vip_end_date != null && config.Config.userInfo.vip_end_date != "")
                    {
                        DateTime endDate = DateTime.ParseExact(config.Config.userInfo.vip_end_date, "yyyy-MM-dd HH:mm:ss", null);
                        DateTime curDate = DateTime.ParseExact(config.Config.userInfo.curr_date, "yyyy-MM-dd HH:mm:ss", null);
                        int result = DateTime.Compare(endDate, curDate);
                        if (result >= 0)
                        {
                            return 1;
                        }
                        // The VIP window opens non-modally and the method still returns 0, so the
                        // user retries the download after buying.
                        vipBuyWindow = new AppStore.Views.VipBuy();
                        vipBuyWindow.Show();

                    }
                    else
                    {
                        vipBuyWindow = new AppStore.Views.VipBuy();
                        vipBuyWindow.Show();

                    }



                }
                else if (categoryType == 2)
                {
                    return 1;
                }
                else if (categoryType == 3)
                {
                    //判断是否是自主购买的
                    if (appInfo.bShowBuyFlag)
                    {
                        // bShowBuyFlag, set by SetAppInfo, covers both free items and items in the
                        // user's purchases.
                        return 1;
                    }
                    commodityBuy = new AppStore.Views.CommodityBuy(appInfo);
                    commodityBuy.Owner = App.GetActiveWindow();
                    commodityBuy.ShowDialog();

                }
                else
                {
                    return 1;
                }
            }
            else
            {
                OnLogin();
            }
            return 0;
        }



        /// <summary>
        /// Launches a program unless a forced upgrade is pending, two programs are already tracked,
        /// or the same path is already running. The new program replaces any tracked one, which is
        /// killed, and a five-second timer starts polling for its exit.
        /// </summary>
        private async void CheckToStartProcessAsync(string exeFile, int material_id, bool bNeedUpdate,bool nForceUpdate)
        {
            if (nForceUpdate)
            {
                Views.MessageBox.Show("有新版本，必须升级，请先删除，再下载运行！");
                return;
            }
            // The limit counts tracked entries, which are only removed by the sweep or by
            // ForceToCloseProcess.
            if (userMaterialProcessList.Count >= 2)
            {
                return;
            }
            //已运行该软件情况，不再运行
            for (int i = 0; i < userMaterialProcessList.Count; i++)
            {
                if (exeFile.Equals(userMaterialProcessList[i].exePath))
                {
                    return;
                }
            }
            string arguement = "";

            // Starts the file with an empty argument string.
            Process process = Process.Start(exeFile, arguement);
            UserMaterialProcess userMaterialProcess = new UserMaterialProcess();
            userMaterialProcess.process = process;
            userMaterialProcess.exePath = exeFile;

            //上传统计信息

            UserMaterialCount userMaterialCount = new UserMaterialCount();
            userMaterialCount.id = 0;
            userMaterialCount.userId = config.Config.userInfo.user_id;
            userMaterialCount.materialId = material_id;

            userMaterialCount.startTime = "";
            userMaterialCount.endTime = "";

            // First submit of the usage record, with id 0 and empty times. The returned record is
            // kept and submitted again when the program exits or is killed.
            userMaterialCount = await AppOperate.SubmitUserMaterialCountAsync(userMaterialCount);
            userMaterialProcess.userMaterialCount = userMaterialCount;

            // Earlier programs are killed after the new one has started, so at most one tracked
            // program remains.
            if (userMaterialProcessList.Count > 0)
            {
                ForceToCloseProcess();
            }


            userMaterialProcessList.Add(userMaterialProcess);

            // Blocks the UI thread for 10 ms.
            System.Threading.Thread.Sleep(10);

            // The old timer is stopped and replaced, and timeCount is reset, so the 15-second
            // client check starts over for the new launch.
            if (ProcessTimer != null)
            {
                ProcessTimer.Stop();
            }

            timeCount = 0;
            ProcessTimer = new DispatcherTimer();
            ProcessTimer.Interval = TimeSpan.FromSeconds(5);
            ProcessTimer.Tick += CheckCloseProcess;
            ProcessTimer.Start();
        }
        /*
         进程查询定时事件
         */
        private void CheckCloseProcess(object sender, EventArgs e)
        {
            // Each tick sweeps exited programs and adds five seconds. At exactly 15 with no local
            // client connected, the server restarts and the count resets. Above 20 the count is
            // held at 20, so the check does not fire again. Example ticks: 5, 10, 15 (check), 20,
            // 25 held at 20.
            lock (lockObject)
            {
                LoopToCloseProcee();
                // Added after the sweep, so the first tick reads 5.
                timeCount += 5;
                //15 秒检测是否收到客户端的数据
                if (timeCount == 15)
                {
                    if (m_clientList.Count == 0)
                    {
                        Helpers.Logger.Log("m_clientList.Count = 0,RestartSocket ",enable_log);
                        RestartSocket();
                        timeCount = 0;
                    }
                }else if (timeCount > 20)
                {
                    timeCount = 20;
                }
                
                
                // The timer stops itself once there is nothing left to watch.
                if (userMaterialProcessList.Count == 0)
                {
                    if(ProcessTimer != null)
                    {
                        Helpers.Logger.Log("CheckCloseProcess  ProcessTimer.Stop(); ", enable_log);
                        ProcessTimer.Stop();
                        ProcessTimer = null;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Removes each exited program, submits its usage record again and tells every local client
        /// to close.
        /// </summary>
        private void LoopToCloseProcee()
        {
            for (int i = 0; i < userMaterialProcessList.Count; i++)
            {
                UserMaterialProcess process = userMaterialProcessList[i];
                if (process.process.HasExited)
                {
                    if (process.userMaterialCount != null)
                    {
                        // Not awaited; the submit carries on in the background.
                        AppOperate.SubmitUserMaterialCountAsync(process.userMaterialCount);

                    }
                    // The post-decrement keeps the loop on the element that moved into the freed
                    // slot.
                    userMaterialProcessList.RemoveAt(i--);


                    foreach (string clientId in m_clientList.ToArray())
                    {
                        CloseClient(clientId);
                    }
                }
            }
        }

        /// <summary>
        /// Under lockObject, closes every local client, kills each tracked program that is still
        /// running, removes them all and stops the poll timer. It returns the submit tasks:
        /// App_Exit waits on them, while CheckToStartProcessAsync does not use them.
        /// </summary>
        private List<Task> ForceToCloseProcess()
        {
            List<Task> submits = new List<Task>();
            lock (lockObject)
            {
                foreach (string clientId in m_clientList.ToArray())
                {
                    CloseClient(clientId);
                }
                for (int i = 0; i < userMaterialProcessList.Count; i++)
                {
                    UserMaterialProcess process = userMaterialProcessList[i];
                    Process obj = process.process;
                    // Removal comes before the kill, and i-- keeps the index pointing at the next
                    // entry.
                    userMaterialProcessList.RemoveAt(i--);
                    if (!obj.HasExited)
                    {
                        obj.Kill();
                    }
                    submits.Add(AppOperate.SubmitUserMaterialCountAsync(process.userMaterialCount));

                }
                if (userMaterialProcessList.Count == 0)
                {
                    if (ProcessTimer != null)
                    {
                        ProcessTimer.Stop();
                        ProcessTimer = null;
                    }
                }
            }
            return submits;
        }

        /// <summary>
        /// Applies download progress or completion to the flat list of the category by id: 0 uses
        /// Items_0, 1 Items_1, 2 Items_2, anything else Items_3. A visible delete button means
        /// completion: the run state is set and start.exe is looked up under installPath.
        /// </summary>
        private void UpdateItemInfo(int categoryType, int AppType, int appId, bool IsProgressBarVisible, int ProgressPercentage, Visibility isDeleteBtnShow, String installPath)
        {
            lock (lockObjectCollect)
            {
                ObservableCollection<AppInfo> Item = null;
                AppInfo appInfo = null;
                if (categoryType == 0)
                {
                    Item = Items_0;
                }
                else if (categoryType == 1)
                {
                    Item = Items_1;
                }
                else if (categoryType == 2)
                {
                    Item = Items_2;
                }
                else
                {
                    Item = Items_3;
                }
                for (int i = 0; i < Item.Count; i++)
                {
                    if (Item[i].id == appId)
                    {

                        // During a download the button shows the percentage, for example 42%.
                        Item[i].BtnValue = ProgressPercentage.ToString() + "%";
                        Item[i].ProgressValue = ProgressPercentage;
                        Item[i].IsProgressBarVisible = IsProgressBarVisible;

                        // Completion replaces the percentage text with the run and delete labels.
                        if (isDeleteBtnShow == Visibility.Visible)
                        {
                            Item[i].BtnValue = "运行";
                            Item[i].BtnDeleteValue = "删除";
                            Item[i].nShowDeleteBtn = isDeleteBtnShow;
                            string[] fullPath = Directory.GetFiles(installPath, "start.exe", SearchOption.AllDirectories);
                            if (fullPath.Length > 0)
                            {
                                Item[i].exeFile = fullPath[0];
                            }
                        }
                        appInfo = Item[i];
                        if(categoryType == 1)
                        {
                            // The grouped update runs on the UI thread through the dispatcher,
                            // because it changes bound collections.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                UpdateGroupedItemList(appInfo, 1, false);
                            });
                        }

                    }
                }

                if (categoryType == 0)
                {
                    Items_0 = Item;
                    
                }
                else if (categoryType == 1)
                {
                    Items_1 = Item;
                    // The tab's collection-list copy is replaced with the updated item, and a null
                    // entry ends the method early. The branch for tab 3 below works the same way.
                    for (int j = 0; j < userCollectList_1.Count; j++)
                    {
                        if (j >= userCollectList_1.Count)
                        {
                            break;
                        }
                        if (userCollectList_1[j] == null)
                        {
                            return;
                        }
                        if (userCollectList_1[j].id == appId)
                        {
                            userCollectList_1[j] = appInfo;

                            return;
                        }
                    }

                }
                else if (categoryType == 2)
                {
                    Items_2 = Item;
                }
                else if (categoryType == 3)
                {
                    Items_3 = Item;
                    for (int j = 0; j < userCollectList_3.Count; j++)
                    {
                        if (j >= userCollectList_3.Count)
                        {
                            break;
                        }
                        if (userCollectList_3[j] == null)
                        {
                            return;
                        }
                        if (userCollectList_3[j].id == appId)
                        {
                            userCollectList_3[j] = appInfo;

                            return;
                        }
                    }

                }
            }


        }

        /// <summary>
        /// Same as UpdateItemInfo for the grouped tabs. The item is found with GetAppInfoById, and
        /// unknown ids are ignored.
        /// </summary>
        private void UpdateItemInfoNew(int categoryType, int AppType, int appId, bool IsProgressBarVisible, int ProgressPercentage, Visibility isDeleteBtnShow, String installPath)
        {
            lock (lockObjectCollect)
            {
                AppInfo appInfo = GetAppInfoById(categoryType, appId);
                if (appInfo == null)
                {
                    return;
                }
                appInfo.BtnValue = ProgressPercentage.ToString() + "%";
                appInfo.ProgressValue = ProgressPercentage;
                appInfo.IsProgressBarVisible = IsProgressBarVisible;

                if (isDeleteBtnShow == Visibility.Visible)
                {
                    appInfo.BtnValue = "运行";
                    appInfo.BtnDeleteValue = "删除";
                    appInfo.nShowDeleteBtn = isDeleteBtnShow;
                    string[] fullPath = Directory.GetFiles(installPath, "start.exe", SearchOption.AllDirectories);
                    if (fullPath.Length > 0)
                    {
                        appInfo.exeFile = fullPath[0];
                    }
                }

                // Runs on the UI thread because it replaces an entry in a bound
                // ObservableCollection.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    UpdateGroupedItemList(appInfo, categoryType, false);
                });


                if (categoryType == 1)
                {
                    for (int j = 0; j < userCollectList_1.Count; j++)
                    {
                        if (j >= userCollectList_1.Count)
                        {
                            break;
                        }
                        if (userCollectList_1[j] == null)
                        {
                            return;
                        }
                        if (userCollectList_1[j].id == appInfo.id)
                        {
                            userCollectList_1[j] = appInfo;

                            return;
                        }
                    }

                }
                else if (categoryType == 3)
                {
                    for (int j = 0; j < userCollectList_3.Count; j++)
                    {
                        if (j >= userCollectList_3.Count)
                        {
                            break;
                        }
                        if (userCollectList_3[j] == null)
                        {
                            return;
                        }
                        if (userCollectList_3[j].id == appInfo.id)
                        {
                            userCollectList_3[j] = appInfo;

                            return;
                        }
                    }

                }
            }


        }

        /// <summary>
        /// Quantity is a string that is parsed each time. It never drops below 1, and the grouped
        /// list of tab 3 is then refreshed. Example: "1" stays "1".
        /// </summary>
        private void OnDecrease(object obj)
        {
            AppInfo newInfo = (AppInfo)obj;
            int curr = int.Parse(newInfo.Quantity);
            if (curr > 1)
            {
                curr -= 1;

            }
            newInfo.Quantity = curr.ToString();
            UpdateGroupedItemList(newInfo, 3);
        }

        /// <summary>
        /// Upper bound of 12: "11" becomes "12", and "12" stays "12".
        /// </summary>
        private void OnIncrease(object obj)
        {
            AppInfo newInfo = (AppInfo)obj;
            int curr = int.Parse(newInfo.Quantity);
            if (curr < 12)
            {
                curr ++;

            }
            newInfo.Quantity = curr.ToString();
            UpdateGroupedItemList(newInfo, 3);
        }

        /// <summary>
        /// User status is fetched again, so a logged-out session goes to login. A logged-in user
        /// gets the commodity purchase window unless the price is 0.
        /// </summary>
        private async void OnBuyAsync(object obj)
        {
            AppInfo appInfo = (AppInfo)obj;

            int uStatus = await AppOperate.GetUserInfoAsync();
            if (uStatus == 0)
            {
                bLoginBtShow = true;
                bUserInfoComboShow = false;
                OnLogin();
            }
            else if (uStatus == 1)
            {
                if (appInfo.price != 0)
                {
                    commodityBuy = new AppStore.Views.CommodityBuy(appInfo);
                    commodityBuy.Owner = App.GetActiveWindow();
                    commodityBuy.ShowDialog();
                }
                else
                {
                    Views.MessageBox.Show("免费商品，无需购买！");
                }

            }
        }

        /// <summary>
        /// Clearing the field lets OnNeedLogin open a new dialog later.
        /// </summary>
        public void OnLoginWndClosed(object sender, Message e)
        {
            loginWindow = null;
        }
        private void App_Exit(object sender, ExitEventArgs e)
        {
            //关闭子进程
            List<Task> submits = ForceToCloseProcess();
            // 等待统计上传（最多 5 秒），其间界面线程照常处理上传的回调
            DispatcherFrame frame = new DispatcherFrame();
            Task.WhenAny(Task.WhenAll(submits), Task.Delay(TimeSpan.FromSeconds(5))).ContinueWith(_ => frame.Continue = false);
            // PushFrame runs a nested dispatcher loop until the frame's Continue is false, so
            // UI-thread continuations keep running while waiting. The ContinueWith ends the loop
            // when all submits finish or five seconds pass, whichever comes first.
            Dispatcher.PushFrame(frame);

            // The local server and the keep-alive timer stop only after that wait.
            if (socketServer != null)
            {
                socketServer.StopServer();
            }
            if (m_wb_alive_timer != null)
            {
                m_wb_alive_timer.Enabled = false;
                m_wb_alive_timer.Dispose();
            }
        }

        private void serverAcceptException(Exception ex)
        {
            Helpers.Logger.Log("serverAcceptException:" + ex.Message + " ",enable_log);
        }

        /// <summary>
        /// A duplicate id is logged and ignored, so each client appears once in the list.
        /// </summary>
        private void clientOnline(String clientID)
        {
            Helpers.Logger.Log("clientOnline clientID :" + clientID + " ", enable_log);
            if (m_clientList.Contains(clientID))
            {
                Helpers.Logger.Log("exist", enable_log);
                return;
            }
            m_clientList.Add(clientID);
        }

        /// <summary>
        /// Any exception while handling a message, such as bad JSON or a missing key, is dropped
        /// silently.
        /// </summary>
        private void receivedMessage(String clientID, String code, String message)
        {
            try
            {
                MethodRead(clientID, code, message);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles one local message by its opt. ping is answered with ping, is_allow_run and
        /// get_app_version are answered by name, and get_scene_info stores the counts and forwards
        /// them over the web socket.
        /// </summary>
        private void MethodRead(String clientId, String sType, String recMsg)
        {
            // Each backslash is doubled before parsing, so a backslash in the text, as in a
            // Windows path, is read as a literal character rather than a JSON escape.
            recMsg = recMsg.Replace("\\", "\\\\");
            JObject jsonReader = JObject.Parse(recMsg);
            if (jsonReader == null)
            {
                return;
            }
            Console.WriteLine(recMsg);
            Helpers.Logger.Log(recMsg,enable_log);
            // The sender becomes the target of later forwarded web socket requests.
            m_sClientID = clientId;
            string method = jsonReader["opt"].ToString();
            string name = null;
            if (method == "ping")
            {
                OnPong(clientId);
            }
            else if (method == "is_allow_run")
            {
                name = jsonReader["name"].ToString();
                SendIsAllowRunAsync(clientId, name);
            }
            else if (method == "get_app_version")
            {
                name = jsonReader["name"].ToString();
                SendGetAppVersionAsync(clientId, name);
            }
            else if (method == "get_scene_info")
            {
                // The key effects_num feeds effect_num; both counts are sent on under the same
                // names.
                motion_num = int.Parse(jsonReader["motion_num"].ToString());
                effect_num = int.Parse(jsonReader["effects_num"].ToString());
                if (webSocketclient != null)
                {
                    string id = webSocketclient.GetId();
                    JObject InfoWriter = new JObject();
                    InfoWriter.Add("operate", "get_scene_info");
                    InfoWriter.Add("from", "pc");
                    InfoWriter.Add("id", id);
                    InfoWriter.Add("effects_num", effect_num);
                    InfoWriter.Add("motion_num", motion_num);

                    string responseString = InfoWriter.ToString();
                    webSocketclient.SendMessageAsync(responseString);
                }
            }
        }

        /// <summary>
        /// Sends close_client, then closes the connection. The client leaves m_clientList only when
        /// clientOffline fires.
        /// </summary>
        private void CloseClient(string ClientId)
        {
            JObject InfoWriter = new JObject();
            InfoWriter.Add("opt", "close_client");
            socketServer.SendMsg(ClientId, "close_client", InfoWriter.ToString());
            socketServer.Close_Client(ClientId);

        }
        /// <summary>
        /// Removes the id if it is known; unknown ids are ignored.
        /// </summary>
        private void clientOffline(String clientID)
        {
            Helpers.Logger.Log("clientOffline clientID :" + clientID + " ", enable_log);
            if (m_clientList.Contains(clientID))
            {
                m_clientList.Remove(clientID);
            }
        }

        /// <summary>
        /// Replies with is_allow. The server answers whenever bNeedQueryServer is set, and whenever
        /// the VIP period is missing or expired. Only when the flag is clear and the VIP period has
        /// not expired is 1 given locally.
        /// </summary>
        private async void SendIsAllowRunAsync(string clientId, string name)
        {
            JObject InfoWriter = new JObject();
            InfoWriter.Add("opt", "is_allow_run");
            int is_allow_run = 1;
            // Cleared after asking, so the following queries can use the local VIP check until a
            // refresh or launch sets the flag again.
            if (bNeedQueryServer)
            {
                is_allow_run = await AppOperate.IsAllowRunAsync(name);
                bNeedQueryServer = false;

            }
            else if (config.Config.userInfo.vip_end_date != null && config.Config.userInfo.vip_end_date != "")
            {
                DateTime endDate = DateTime.ParseExact(config.Config.userInfo.vip_end_date, "yyyy-MM-dd HH:mm:ss", null);
                DateTime curDate = DateTime.ParseExact(config.Config.userInfo.curr_date, "yyyy-MM-dd HH:mm:ss", null);
                int result = DateTime.Compare(endDate, curDate);
                if (result >= 0)
                {
                    is_allow_run = 1;
                }
                else
                {
                    is_allow_run = await AppOperate.IsAllowRunAsync(name);
                    bNeedQueryServer = false;

                }

            }
            else
            {
                is_allow_run = await AppOperate.IsAllowRunAsync(name);
                bNeedQueryServer = false;
            }

            InfoWriter.Add("is_allow", is_allow_run);
            socketServer.SendMsg(clientId, "is_allow_run", InfoWriter.ToString());

        }

        /// <summary>
        /// Replies with the latest version, the force flag and the update text for the named app.
        /// An unknown name gets an empty version and force 0.
        /// </summary>
        private async void SendGetAppVersionAsync(string clientId, string name)
        {

            JObject InfoWriter = new JObject();
            InfoWriter.Add("opt", "get_app_version");
            AppInfo appInfo = await AppOperate.GetAppInfoAsync(name);
            if (appInfo != null)
            {
                InfoWriter.Add("version", appInfo.version);
                InfoWriter.Add("is_force", appInfo.isForceUpdate);
                InfoWriter.Add("update_desc", appInfo.updateDesc);
            }
            else
            {
                InfoWriter.Add("version", "");
                InfoWriter.Add("is_force", 0);
                InfoWriter.Add("update_desc", "");
            }

            socketServer.SendMsg(clientId, "get_app_version", InfoWriter.ToString());
            return;
        }

        /// <summary>
        /// Answers a ping message with a ping message.
        /// </summary>
        private void OnPong(string clientId)
        {
            JObject InfoWriter = new JObject();
            InfoWriter.Add("opt", "ping");
            socketServer.SendMsg(clientId, "ping", InfoWriter.ToString());
        }

        /* 最新版本检查 */
        public static async Task<VersionInfo> IsNeedUpdateAsync()
        {
            //获取当前版本
            string currentVersion = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName).FileVersion;
            // Returns the server's version info only when it is newer than the running file
            // version; null from the server means no update.
            VersionInfo newVersion = await VersionOperate.GetLatestVersionAsync();
            if (newVersion == null)
            {
                return null;
            }
            // System.Version compares part by part as numbers, so 1.2.10 counts as newer than
            // 1.2.9.
            Version curVer = new Version(currentVersion);
            Version newVer = new Version(newVersion.version);
            if (curVer.CompareTo(newVer) < 0)
            {
                return newVersion;
            }

            return null;
        }

        /// <summary>
        /// Hourly refresh of user info through OnRefresh.
        /// </summary>
        private void UpdateTick(object sender, EventArgs e)
        {
            OnRefresh();
        }

        private void OnCollectImage_0(object obj)
        {
        }
        /// <summary>
        /// Toggles collection of a tab 1 item. Adding stores the record when the server returns a
        /// non-zero id; removing sends status -1 and clears the record. Afterwards the grouped row
        /// is updated, or removed in the collection view, and the collection is reloaded.
        /// </summary>
        private async void OnCollectImage_1(object obj)
        {
            AppInfo appInfo = (AppInfo)obj;
            if(appInfo == null)
            {
                return;
            }
            if (config.Config.userInfo.user_id > 0)
            {
                if (appInfo.userCollectInfo == null)
                {
                    // An id of 0 leaves the item uncollected and its icon unchanged.
                    int user_collect_id = await AppOperate.AddUserCollectAsync(config.Config.userInfo.user_id, appInfo.id);
                    lock (lockObjectCollect)
                    {
                        if (user_collect_id != 0)
                        {
                            appInfo.userCollectInfo = new UserCollectInfo();
                            appInfo.userCollectInfo.id = user_collect_id;
                            appInfo.userCollectInfo.status = 0;
                            appInfo.userCollectInfo.materialId = appInfo.id;
                            appInfo.userCollectInfo.userId = config.Config.userInfo.user_id;
                            appInfo.collectIcon = "../images/collected.png";
                        }
                    }
                }
                else
                {
                    await AppOperate.UpdateUserCollectAsync(appInfo.userCollectInfo.id, -1);
                    lock (lockObjectCollect)
                    {
                        appInfo.collectIcon = "../images/uncollected.png";
                        appInfo.userCollectInfo = null;
                    }
                }
                // Passing true removes the row when the collection view is selected.
                UpdateGroupedItemList(appInfo, 1, true);
                // Reloads the collection so later SetAppInfo calls see the change.
                await GetUserCollectAsync();
            }
            else
            {
                OnLogin();
            }
        }

        private void OnCollectImage_2(object obj)
        {
        }

        /// <summary>
        /// Same toggle for tab 3; here the collection reload is not awaited.
        /// </summary>
        private async void OnCollectImage_3(object obj)
        {
            AppInfo appInfo = (AppInfo)obj;
            if (config.Config.userInfo.user_id > 0)
            {
                if (appInfo.userCollectInfo == null)
                {
                    int user_collect_id = await AppOperate.AddUserCollectAsync(config.Config.userInfo.user_id, appInfo.id);
                    if (user_collect_id != 0)
                    {
                        appInfo.userCollectInfo = new UserCollectInfo();
                        appInfo.userCollectInfo.id = user_collect_id;
                        appInfo.userCollectInfo.status = 0;
                        appInfo.userCollectInfo.materialId = appInfo.id;
                        appInfo.userCollectInfo.userId = config.Config.userInfo.user_id;
                        appInfo.collectIcon = "../images/collected.png";
                    }


                }
                else
                {
                    await AppOperate.UpdateUserCollectAsync(appInfo.userCollectInfo.id, -1);
                    lock (lockObjectCollect)
                    {
                        appInfo.collectIcon = "../images/uncollected.png";
                        appInfo.userCollectInfo = null;
                    }
                }
                UpdateGroupedItemList(appInfo, 3, true);

                GetUserCollectAsync();
            }
            else
            {
                OnLogin();
            }
        }

        /// <summary>
        /// Shows the update text only when it is non-empty.
        /// </summary>
        private void OnUpdateDesc_1(object obj)
        {
            AppInfo appInfo = (AppInfo)obj;
            string updateDesc = appInfo.updateDesc;
            if (updateDesc != null && updateDesc != "")
            {
                Views.MessageBox.Show(appInfo.updateDesc);
            }
        }


        private void OnUpdateDesc_2(object obj)
        {
            int position = (int)obj;
            string updateDesc = Items_2[position].updateDesc;
            if (updateDesc != null && updateDesc != "")
            {
                Views.MessageBox.Show(Items_2[position].updateDesc);
            }
        }

        private void OnUpdateDesc_3(object obj)
        {
            AppInfo appInfo = (AppInfo)obj;
            string updateDesc = appInfo.updateDesc;
            if (updateDesc != null && updateDesc != "")
            {
                Views.MessageBox.Show(appInfo.updateDesc);
            }
        }

        private void OnUpdateDesc_0(object obj)
        {
            int position = (int)obj;
            string updateDesc = Items_0[position].updateDesc;
            if (updateDesc != null && updateDesc != "")
            {
                Views.MessageBox.Show(Items_0[position].updateDesc);
            }
        }

        /// <summary>
        /// Null URLs are ignored. Any earlier video window is closed, so only one plays at a time.
        /// </summary>
        private void PlayShowVideo(string videoUrl)
        {
            if(videoUrl == null)
            {
                return;
            }
            // 检查是否已经存在一个窗口实例
            if (PlayShowVideoWnd != null)
            {
                // 已经存在一个窗口实例，先关闭它以确保只有一个窗口实例在运行
                PlayShowVideoWnd.Close();

            }
            PlayShowVideoWnd = new PlayShowVideo();
            PlayShowVideoWnd.SetVideoUrl(videoUrl);
            PlayShowVideoWnd.Show();
        }

        private void OnPlayVideo_0(object obj)
        {
            int index = (int)obj;

            string videoUrl = Items_0[index].showVideoUrl;
            PlayShowVideo(videoUrl);
        }

        private void OnPlayVideo_1(object obj)
        {
            string videoUrl = ((AppInfo)obj).showVideoUrl;
            PlayShowVideo(videoUrl);
        }


        private void OnPlayVideo_2(object obj)
        {
            int index = (int)obj;
            string videoUrl = Items_2[index].showVideoUrl;
            PlayShowVideo(videoUrl);
        }

        private void OnPlayVideo_3(object obj)
        {
            string videoUrl = ((AppInfo)obj).showVideoUrl;
            PlayShowVideo(videoUrl);
        }

        /// <summary>
        /// Opens the help page through the shell, so the default browser handles it.
        /// </summary>
        private void OnUserGuideCommand()
        {
            string url = "http://help.appvendor.example/%e4%bd%bf%e7%94%a8%e8%af%b4%e6%98%8e/";
            ProcessStartInfo psi = new ProcessStartInfo(url);
            psi.UseShellExecute = true; //设置是否系统shell启动
            Process.Start(psi); //调用系统默认浏览器打开url
        }

        /// <summary>
        /// Shows a QR code made from the web socket id and the salted token, connecting first when
        /// needed. It stops with a login prompt when no client could be created.
        /// </summary>
        private void OnShowQrcode()
        {
            if(webSocketclient == null)
            { 
                InitWebSocket();
            }
            // InitWebSocket assigns the client before its first await when none existed, so null
            // here means there is no token.
            if(webSocketclient == null) {
                Views.MessageBox.Show("请先登录");
                return;
            }
            string saltedToken = TokenEncryptor.InsertSalts(config.Config.userInfo.token);
            // The QR image goes into a subfolder of the temp directory, which is created when
            // missing.
            string qrCodePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "appvendor");
            if (!System.IO.Directory.Exists(qrCodePath))
            {
                System.IO.Directory.CreateDirectory(qrCodePath);
            }

            string file_path = IPAndQRCode.GenerateQRCode(qrCodePath, webSocketclient.GetId(), saltedToken);
            
            // Only one QR window at a time; the remote close_qr_wnd request and main-window
            // closing also close it.
            if (showQRCode != null)
            {
                showQRCode.Close();
                showQRCode = null;
            }

            showQRCode = new ShowQRCode(file_path);
            showQRCode.Show();
        }

    }
}
