/*
 * Sets up the application's main window and runs its start-up and shutdown sequences. The
 * constructor stores the start-up flags in SysPm, prepares the data folder and the settings,
 * logging and dummy-data paths, loads the settings file or resets it, builds both pages and shows
 * the connect page. Window_Loaded then starts an asynchronous auto-connect pass, which opens the
 * chosen interface and picks the main menu or connect page. A Win32 hook watches device arrival
 * and removal and posts a private message, so the COM list is refreshed later from the message
 * loop. Closing takes several passes: the handler cancels the first close while it disconnects or
 * resets the device, and a one-shot DispatcherTimer calls Close again, which re-enters the handler
 * until it saves the settings and closes the log.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using DS60MUComm;

namespace DS60MUApp
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One-shot timer: TimerTick stops it and calls Close. Window_Closing starts it with 1500
        /// ms after a disconnect or reset, and with 1000 ms while it waits for keep-alive to end.
        /// </summary>
        readonly System.Windows.Threading.DispatcherTimer timer;
        /// <summary>
        /// Set once, by the first pass through Window_Closing, so later passes skip the disconnect
        /// step. CheckComPort ignores port changes while it is true.
        /// </summary>
        public static bool bClosing = false;
        /// <summary>
        /// Set by the Yes answer in the reboot prompt and kept across closing passes. It chooses
        /// Comm_Reset over Comm_Disconnect. It is cleared only when the reboot prompt is shown
        /// again.
        /// </summary>
        bool bRST = false;
        public Page_ConnectMenu page_ConnectMenu { get; set; }
        public Page_MainMenu page_MainMenu { get; set; }
        /// <summary>
        /// Index and style bit passed to Get/SetWindowLong in Window_SourceInitialized, which
        /// clears the maximize-box bit.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_MAXIMIZEBOX = 0x00010000;

        //DeviceChange
        public const int WM_DEVICECHANGE = 0x0219;
        /// <summary>
        /// Event codes that arrive in wParam with WM_DEVICECHANGE. Only the first member has a
        /// value; the rest count up by one, so DBT_DEVICEREMOVECOMPLETE is 0x8004.
        /// </summary>
        private enum DBT
        {
            DBT_DEVICEARRIVAL = 0x8000,
            DBT_DEVICEQUERYREMOVE,
            DBT_DEVICEQUERYREMOVEFAILED,
            DBT_DEVICEREMOVEPENDING,
            DBT_DEVICEREMOVECOMPLETE
        }
        /// <summary>
        /// Values of the device-type field in the broadcast header. WndProc compares that field
        /// with the literal 3, which is DBT_DEVTYP_PORT in this enum.
        /// </summary>
        private enum DBT_DEVTP
        {
            DBT_DEVTYP_OEM = 0x00000000,
            DBT_DEVTYP_DEVNODE = 0x00000001,
            DBT_DEVTYP_VOLUME = 0x00000002,
            DBT_DEVTYP_PORT = 0x00000003,
            DBT_DEVTYP_NET = 0x00000004,
            DBT_DEVTYP_DEVICEINTERFACE = 0x00000005,
            DBT_DEVTYP_HANDLE = 0x00000006
        }
        const int WM_USER = 0x0400;
        const int WM_APP = 0x8000;
        /// <summary>
        /// Private window message, WM_APP + 1 = 0x8001. WndProc posts it to this window so the port
        /// scan runs after the device-change message has been handled.
        /// </summary>
        const int WM_CHECK_COM_PORT = (WM_APP + 1);

        /// <summary>
        /// Read half of the read-modify-write on the window style; SetWindowLong below writes it
        /// back.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// PostMessage queues the message and returns without running it, which is what lets
        /// WndProc defer CheckComPort.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);



        /// <summary>
        /// The four leading flags go straight into SysPm. When bCleanOpen is true the settings file
        /// is not read, so the stored values are not loaded.
        /// </summary>
        public MainWindow(bool bExtMode, bool bDmyStreem, bool bDBGLog, bool bNoLogKeepAlive, bool bCleanOpen)
        {
            InitializeComponent();
            // Clearing the gestures on these static commands stops keys from moving PageFrame
            // through its navigation history; this applies to every element in the application.
            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear();
            NavigationCommands.GoToPage.InputGestures.Clear();
            NavigationCommands.Refresh.InputGestures.Clear();
            // Mouse side buttons are blocked the same way in MainWindow_PreviewMouseUp.
            this.PreviewMouseUp += new MouseButtonEventHandler(this.MainWindow_PreviewMouseUp);
            // EnsureHandle creates the HWND before the window is shown, so the hook can be
            // attached here in the constructor rather than after loading.
            var source = System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle());
            source.AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));

            // Created but not started; only Window_Closing starts it.
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += new EventHandler(TimerTick);

            // Stored before anything reads them, because the title, the AppData folder name and
            // the dummy-data loading below depend on them.
            SysPm.bExtentionMode = bExtMode;           //拡張機能
            SysPm.bDmyEnable = bDmyStreem;             //ダミー
            SysPm.bDBGLog = bDBGLog;                   //デバッグ用ログ
            SysPm.bNoLogKeepAlive = bNoLogKeepAlive;   //KeepAlive のログ抑止

            if (SysPm.bExtentionMode)
            {
                Title += Properties.Resources.DS60MUServiceSoftwareAddtion;
            }
            //最小サイズ、最大サイズの設定
            MinWidth = 800;
            // With the maximize box removed and Window_StateChanged, this keeps the window between
            // 800x557 and 1034x725.
            MinHeight = 557;
            MaxWidth = 1034;
            MaxHeight = 725;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Stored early, because later code reaches the window through SysPm.mainWin, as
            // InitializeAsync does when it resets the title.
            SysPm.mainWin = this;

            //***初期化~
            SysPm.ap = new AppInfo();
            // Once these exist, the null check at the top of Window_Closing no longer
            // short-circuits shutdown.
            SysPm.orig = new AppInfo();
            SysPm.rap = new AppInfo();
            SysPm.bkap = new AppInfo();

            try
            {
                //デフォルトフォルダ
                {
                    // Appends a subfolder to SysPm.DefaultDirectory and creates it if missing. Any
                    // exception is shown in a message box, and construction continues.
                    SysPm.DefaultDirectory = SysPm.DefaultDirectory + "\\DS-60MU";
                    if (!System.IO.Directory.Exists(SysPm.DefaultDirectory))
                    {
                        System.IO.Directory.CreateDirectory(SysPm.DefaultDirectory);
                    }

                    // Save and file-selection dialogs start in that folder.
                    SysPm.LastSaveDirectory = SysPm.DefaultDirectory;
                    SysPm.LastSelectDirectory = SysPm.DefaultDirectory;
                }
            }
            catch (Exception ex)
            {
                cMessageBox.Show(ex.ToString());
            }

            try
            {
                // The subfolder name depends on extension mode, so the two modes keep separate
                // settings, dummy data and logs.
                var AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (AppData != null)
                {
                    if (SysPm.bExtentionMode)
                    { AppData += "\\Nordwind\\" + Properties.Resources.DS60MUServiceSoftware; }
                    else
                    { AppData += "\\Nordwind\\" + Properties.Resources.DS60MUSettingSoftware; }
                    if (!System.IO.Directory.Exists(AppData))
                    {
                        System.IO.Directory.CreateDirectory(AppData);
                    }

                    // Read only when dummy mode is on, further down.
                    SysPm.DummyXML = AppData + "\\DS-60MU_dummy.xml";

                    SysPm.APP_INFO_XML = AppData + "\\DS-60MU_soft.ini";
                    // Backup name for a settings file that failed to read.
                    string APP_INFO_XML_before = AppData + "\\~DS-60MU_soft.ini";
                    // If reading fails and the file exists, any old backup is deleted first,
                    // because File.Move throws when the target exists. The bad file is then moved
                    // aside and the settings are re-initialised. If the file is missing, nothing
                    // is moved.
                    if (bCleanOpen == false)
                    {
                        if (SysPm.ReadAppInfoXMLData(ref SysPm.ap) == false)
                        {
                            if (System.IO.File.Exists(SysPm.APP_INFO_XML))
                            {
                                //既存ファイルの削除
                                System.IO.File.Delete(APP_INFO_XML_before);
                                //既存ファイルを移動
                                System.IO.File.Move(SysPm.APP_INFO_XML, APP_INFO_XML_before);

                                //ini　ファイルを初期化
                                SysPm.InitializePm(ref SysPm.ap);
                            }
                        }
                    }
                    // バージョンの取得
                    System.Version v = this.GetType().Assembly.GetName().Version;
                    // Fallback used when the assembly has no version.
                    string Version = "0.0.0.000";
                    if (v != null)
                    {
                        Version = v.ToString(4);
                        string[] tmpVer = Version.Split('.');
                        int tmp = int.Parse(tmpVer[0]);
                        Version = tmp.ToString();
                        tmp = int.Parse(tmpVer[1]);
                        Version += ".";
                        Version += tmp.ToString("D1");
                        tmp = int.Parse(tmpVer[2]);
                        Version += ".";
                        Version += tmp.ToString("D1");
                        tmp = int.Parse(tmpVer[3]);
                        Version += ".";
                        Version += tmp.ToString("D3");
                        Version += SysPm.strVerTags;
                    }
                    // Padding is added before strMainTitle is captured below, so it becomes part
                    // of the base title.
                    this.Title += " \u3000\u3000\u3000\u3000\u3000";
                    // The log must be started before the first WriteLine. Clean runs after the
                    // settings are read, so the stored LogMaxNum applies.
                    SysPm.log.init(AppData + "\\log", "");
                    SysPm.log.WriteLine("E,start " + this.GetType().Assembly.GetName().Name + " Version " + Version + " ProtcolVersion 01");
                    SysPm.log.Clean(SysPm.ap.LogMaxNum);
                }
            }
            catch (Exception ex)
            {
                cMessageBox.Show(ex.ToString());
            }

            //***共通初期化~ DevicInitとは別に初期化しているところ
            SysPm.InitializePm(ref SysPm.ap, 0, 1);
            // The USB port name is cleared at each start. The RS-232C and RS-422 port names are
            // remembered in sLastComNo232c and sLastComNo422, which Window_Closing writes back.
            SysPm.ap.sComNoUSB = "";
            SysPm.sLastComNo232c = SysPm.ap.sComNo232c;
            SysPm.sLastComNo422 = SysPm.ap.sComNo422;
            SysPm.CkConnectPm(ref SysPm.ap);
            // Captured before the not-connected suffix, so later code can append a different
            // status to the same base, as InitializeAsync does.
            SysPm.strMainTitle = Title;
            this.Title += Properties.Resources.NotConnectedWithBrakets;
            SysPm.ap.bUpdateFileOK = false;
            SysPm.ap.bUpdateExecOK = false;
            // orig and rap start as deep copies of ap taken after the resets above, so all three
            // begin equal.
            SysPm.PmDeepCopy(SysPm.ap, ref SysPm.orig);
            SysPm.PmDeepCopy(SysPm.ap, ref SysPm.rap);
            if (SysPm.bDmyEnable)
            {
                try
                {
                    // In dummy mode rap is then overwritten from the dummy file. A failure is
                    // shown, and start-up goes on with the copied values.
                    SysPm.ReadAppInfoXMLData(ref SysPm.rap, SysPm.DummyXML);
                }
                catch (Exception ex)
                {
                    cMessageBox.Show(ex.ToString());
                }
            }

            // Outside dummy mode these three flags on rap are always false after start-up.
            if (SysPm.bDmyEnable == false)
            {
                SysPm.rap.bUpdateFileOK = false;
                SysPm.rap.bUpdateExecOK = false;
                SysPm.rap.bcMsgBoxTextBtn = false;
            }
            //***~共通初期化
            SysPm.bMainMenu = true;
            // bMainMenu is true only while Page_MainMenu is constructed and is reset straight
            // after, because the connect page is shown first.
            page_MainMenu = new Page_MainMenu();   //メインメニュー
            SysPm.bMainMenu = false;

            page_ConnectMenu = new Page_ConnectMenu();
            // The pages exist before the Pm2UI calls below push the settings into their controls.
            PageFrame.Navigate(page_ConnectMenu);
            SysPm.Pm2UI_Connect();  //画面を&SysPm.app情報に更新

            SysPm.Pm2UI_InitAndMain();  // for SysPm.ap 
        }
        /// <summary>
        /// Marking the side-button release as handled in the preview phase stops it from reaching
        /// PageFrame, so it cannot navigate back or forward.
        /// </summary>
        private void MainWindow_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((e.ChangedButton == System.Windows.Input.MouseButton.XButton1) || (e.ChangedButton == System.Windows.Input.MouseButton.XButton2))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Shows the connect page at once. InitializeAsync is not awaited: it runs until its first
        /// await, and the rest continues later on the dispatcher.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NavigateOnStart(false);
            InitializeAsync();
        }

        // DeviceChange
        // WindowへのHwndSourceHookのコールバック、OSからのメッセージ通知を受ける
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The message posted by this hook itself; the port check runs here, outside the
            // device-change notification.
            if (msg == WM_CHECK_COM_PORT)
            {
                CheckComPort();
                handled = true;
                return IntPtr.Zero;
            }
            // All other messages are left unhandled for WPF.
            if (msg != WM_DEVICECHANGE)
            { return IntPtr.Zero; }

            // Codes not listed in the switch, such as the query-remove codes, are ignored.
            switch ((DBT)wParam.ToInt32())
            {
                case DBT.DBT_DEVICEARRIVAL:
                    // Every broadcast record starts with size, type and reserved fields, so the
                    // type can be read from lParam through this layout whatever the device kind.
                    DEV_BROADCAST_VOLUME devVol =
                        (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_VOLUME));
                    // Only port-type records (3) post the rescan message.
                    if (devVol.dbcv_devicetype == 3 && devVol.dbcv_devicetype == 3) // Check COM port.
                    {
                        PostMessage(hwnd, WM_CHECK_COM_PORT, IntPtr.Zero, IntPtr.Zero);
                    }
                    break;
                // Same check on removal as on arrival, so both adding and removing a port refresh
                // the list.
                case DBT.DBT_DEVICEREMOVECOMPLETE:
                    DEV_BROADCAST_VOLUME devVol1 =
                        (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_VOLUME));
                    if (devVol1.dbcv_devicetype == 3 && devVol1.dbcv_devicetype == 3) // Check COM port.
                    {
                        PostMessage(hwnd, WM_CHECK_COM_PORT, IntPtr.Zero, IntPtr.Zero);
                    }
                    break;
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Skipped during a device reboot, so the expected port changes are ignored, and skipped
        /// while the window is closing. Otherwise it re-enumerates the ports and refreshes the
        /// combo boxes.
        /// </summary>
        private void CheckComPort()
        {
            SysPm.log.WriteLine("E,COM COM port changed.");
            if (SysPm.GetDeviceRebooting() == true)
            {
                SysPm.log.WriteLine("D,COM COM port check Cancel.");
                return;
            }
            if (bClosing == true)
            {
                SysPm.log.WriteLine("D,COM COM port check Cancel while closing.");
                return;
            }
            SysPm.GetCOMInfo();
            SysPm.UpdateCOMComboBox();
        }


        /// <summary>
        /// Auto-connect pass, run once from Window_Loaded. It ends by setting SysPm.bAllInitEnd.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeAsync()
        {
            //接続自動起動
            {
                // With auto-connect on but no interface chosen, USB is used.
                if (SysPm.ap.bAutoConnectFlg == true)
                {
                    if ((SysPm.ap.AutoConnect == EmConnect.Unknown) || (SysPm.ap.AutoConnect == EmConnect.None))
                    {
                        SysPm.ap.AutoConnect = EmConnect.USB;
                    }
                }

                // The first 16 ms delay returns to the dispatcher before the notice appears. Show2
                // does not block, since the notice is closed further down, and the 1000 ms delay
                // keeps it up at least one second before the open attempt.
                if (SysPm.ap.AutoConnect != EmConnect.None)
                {
                    await System.Threading.Tasks.Task.Delay(16);
                    cMessageBox.Show2("\r\n" + "　　　　接続しています。", Properties.Resources.Notification, cMessageBoxButton.None, 1.0);
                    SysPm.log.WriteLine("E, Auto connect start");
                    await System.Threading.Tasks.Task.Delay(1000);

                }

                SysPm.GetCOMInfo();
                // Unknown is treated as None, so NowIF always holds an actual interface or None.
                SysPm.NowIF = (SysPm.ap.AutoConnect == EmConnect.Unknown) ? EmConnect.None : SysPm.ap.AutoConnect;
                // The cases differ only in what they log and in the station number: RS-422 uses
                // Station422, the others use 0.
                switch (SysPm.ap.AutoConnect)
                {
                    case EmConnect.USB:
                        {
                            SysPm.log.WriteLine("E,Auto connect USB=" + SysPm.ap.sComNoUSB);
                            if (await Communication.Comm_Open_Contoroller() == true)
                            {
                                SysPm.NowStationNo = 0;
                                SysPm.log.WriteLine("D,USB=" + SysPm.ap.sComNoUSB + " Open Success");
                            }
                            else
                            {
                                SysPm.log.WriteLine("D,USB=" + SysPm.ap.sComNoUSB + " Open Failure");
                            }
                            break;
                        }
                    case EmConnect.RS232C:
                        {
                            SysPm.log.WriteLine("E,Auto connect RS232C=" + SysPm.ap.sComNo232c);
                            if (await Communication.Comm_Open_Contoroller() == true)
                            {
                                SysPm.NowStationNo = 0;
                            }
                            break;
                        }
                    case EmConnect.RS422:
                        {
                            SysPm.log.WriteLine("E,Auto connect RS422=" + SysPm.ap.sComNo422);
                            if (await Communication.Comm_Open_Contoroller() == true)
                            {
                                SysPm.NowStationNo = SysPm.ap.Station422;
                            }
                            break;
                        }
                    case EmConnect.IPv4:
                        {
                            SysPm.log.WriteLine("E,Auto connect IPv4=" + SysPm.ap.IPv4Address);
                            if (await Communication.Comm_Open_Contoroller() == true)
                            {
                                SysPm.NowStationNo = 0;
                            }
                            break;
                        }
                    case EmConnect.IPv6:
                        {
                            SysPm.log.WriteLine("E,Auto connect IPv6=" + SysPm.ap.IPv6Address);
                            if (await Communication.Comm_Open_Contoroller() == true)
                            {
                                SysPm.NowStationNo = 0;
                            }
                            break;
                        }
                    case EmConnect.None:
                        {
                            break;
                        }
                }
                SysPm.log.WriteLine("E,Auto connect Open end");
                // Closes the connecting notice only when one was shown.
                if ((SysPm.ap.AutoConnect != EmConnect.None))
                {
                    cMessageBox.Close();
                    SysPm.log.WriteLine("E,Auto connect Message Close");
                }
                bool bGotoMainMenu = false;
                // Success is judged by SysPm.bOpened, not by the open call's result. The station
                // number is then replaced with rap.wStationNo.
                if (SysPm.bOpened == true)
                {
                    SysPm.NowStationNo = SysPm.rap.wStationNo;
                    SysPm.bConnected = true; // 接続が開始したということ。
                    SysPm.UI4Connect(false);
                }
                else
                {
                    SysPm.UI4Disconnect();
                }
                // After a connection the user chooses: Yes goes to the main menu, No stays on the
                // connect page and refreshes the port list.
                if (SysPm.bConnected == true)
                {
                    SysPm.Pm2UI_Main();    //メインパネルへの更新 &SysPm.app情報から
                    SysPm.ap.LastConnect = SysPm.ap.AutoConnect;
                    if (cMessageBox.Show(Properties.Resources.ConnectionStarted, Properties.Resources.Confirm, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        bGotoMainMenu = true;
                    }
                    else
                    {
                        SysPm.UpdateCOMComboBox();   // Yes, No
                    }
                }
                else
                {
                    // After a failed or skipped connection NowIF and the station number are reset.
                    // The error and title change appear only if a connection was actually
                    // attempted.
                    SysPm.NowIF = EmConnect.None;
                    SysPm.NowStationNo = 0;
                    if ((SysPm.ap.AutoConnect != EmConnect.None))
                    {
                        cMessageBox.Show(SysPm.GetMsgNotConnected(), Properties.Resources.Error);
                        SysPm.mainWin.Title = SysPm.strMainTitle + Properties.Resources.NotConnectedWithBrakets;
                    }
                }
                // The second navigation; the first came from Window_Loaded with false.
                NavigateOnStart(bGotoMainMenu);
                SysPm.bAllInitEnd = true;
            }   //接続自動起動 ~ここまで
        }

        /// <summary>
        /// Syncs the auto-connect checkbox, then picks the page. The main menu is shown only when
        /// an interface is set and the caller asked for it; otherwise the connect page opens.
        /// </summary>
        private void NavigateOnStart(bool bGotoMainMenu)
        {
            //接続自動起動
            {
                if (SysPm.ap.bAutoConnectFlg == false)
                {
                    page_ConnectMenu.CTL_ConnectDS60MU.CHK_AutoConnect.IsChecked = false;
                }
                else
                {
                    page_ConnectMenu.CTL_ConnectDS60MU.CHK_AutoConnect.IsChecked = true;
                }

                if ((SysPm.NowIF == EmConnect.None) || (bGotoMainMenu == false))
                {
                    SysPm.bMainMenu = false;
                    // The tab is picked by the enum's integer value as a string. Any other
                    // LastConnect falls back to "1".
                    if ((SysPm.ap.LastConnect == EmConnect.USB) || (SysPm.ap.LastConnect == EmConnect.RS232C) || (SysPm.ap.LastConnect == EmConnect.RS422)
                        || (SysPm.ap.LastConnect == EmConnect.IPv4) || (SysPm.ap.LastConnect == EmConnect.IPv6))
                    {
                        page_ConnectMenu.CTL_ConnectDS60MU.TabInterface.SelectedValue = ((int)SysPm.ap.LastConnect).ToString();
                    }
                    else
                    {
                        page_ConnectMenu.CTL_ConnectDS60MU.TabInterface.SelectedValue = "1";
                    }
                    PageFrame.Navigate(page_ConnectMenu);
                }
                else
                {
                    SysPm.bMainMenu = true;
                    PageFrame.Navigate(page_MainMenu);
                }
            }   //接続自動起動　~ここまで
        }

        /// <summary>
        /// Runs once the HWND exists and clears the maximize-box bit in the native window style.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // WPFで最大化ボタンを無効にするには、WindowのStyleではなく、WindowのProperyで以下のように指定する。
            var helper = new System.Windows.Interop.WindowInteropHelper((Window)sender);
            var targetHandle = helper.Handle;
            var style = GetWindowLong(targetHandle, GWL_STYLE);
            SetWindowLong(targetHandle, GWL_STYLE, style & ~WS_MAXIMIZEBOX);
        }

        /// <summary>
        /// Any maximize that still gets through is undone at once.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // スクリーンショットの用に最大化しても通常状態に戻す
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Stopped first so it fires only once. Close re-enters Window_Closing for its next pass.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            timer.Stop();
            //終了しました表示中
            SysPm.log.WriteLine("D,In MainWindow CloseTimer Tick");
            this.Close();
        }

        /// <summary>
        /// An async void handler: WPF reads e.Cancel when the handler reaches its first await, so
        /// every cancel is set before any await.
        /// </summary>
        async private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // ap and orig are null only if the constructor has not reached the AppInfo
            // allocations.
            if (SysPm.ap == null || SysPm.orig == null)
            {
                // 初期化が終わっていない場合は無条件に終了する
                return;
            }
            SysPm.log.WriteLine("D,Closing: " +
                string.Format("ReqReboot={0}, ", SysPm.GetReqDeviceRebootStatus()) +
                string.Format("DevRebooting={0}, ", SysPm.GetDeviceRebooting()) +
                string.Format("CommOpened={0}, Connected={1}, ", Communication.IS_Comm_Opened(), SysPm.bConnected) +
                string.Format("QuestEndKA={0}, bClosing={1}", Communication.QuestEndKeepAlive(), bClosing));

            // Closing is refused while a progress window is shown or enabled.
            if (Communication.ProgWin != null)
            {
                if (Communication.ProgWin.IsVisible == true || DS60MUComm.ProgsBar.GetProgWinIsEnabled() == true)
                {
                    SysPm.log.WriteLine("E,Closeing Cancel for ProgressBar");
                    e.Cancel = true;
                    return;
                }

            }
            // Writes the values of whichever page is active back into the settings before saving.
            if (SysPm.bMainMenu == true)
            {
                SysPm.UI2pm_Main();
            }
            else
            {
                SysPm.UI2pm_Connect();
            }

            // A pending device reboot needs confirmation. When connected: Yes resets the device,
            // No closes without a reset, Cancel aborts. When not connected, only Close or Cancel
            // is offered.
            if (SysPm.GetReqDeviceRebootStatus() == true)
            {
                bRST = false;
                if (SysPm.bConnected == true)
                {
                    var result = cMessageBox.Show(Properties.Resources.UnsavedCommunicationSettingsChanges,
                        Properties.Resources.Confirm, cMessageBoxButton.RebootCloseYesNoCancel);
                    if (result == MessageBoxResult.Yes)
                    {
                        bRST = true;
                    }
                    else if (result == MessageBoxResult.No)
                    {
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }

                }
                else
                {
                    var result = cMessageBox.Show(Properties.Resources.UnsavedCommunicationSettingsChangesNoConnect,
                        Properties.Resources.Confirm, cMessageBoxButton.CloseCancel);
                    if (result == MessageBoxResult.OK)
                    {
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

            }

            // Past the prompt, the request is cleared so the next pass does not ask again.
            SysPm.SetReqDeviceRebootStatus(false);
            // First pass only: keep-alive is stopped. If a link is open and connected, the close
            // is cancelled, the device is disconnected or reset, and the timer retries after 1500
            // ms.
            if (bClosing == false)
            {
                bClosing = true;
                SysPm.log.WriteLine("D,StopKeepAlive");
                Communication.StopKeepAlive();
                if ((Communication.IS_Comm_Opened() == true) && (SysPm.bConnected == true))
                {
                    e.Cancel = true;

                    cMessageBox.Show2("\r\n" + "　　　　終了しています。", Properties.Resources.Notification, cMessageBoxButton.None, 1.0);   //実際の終了は交信が終了した時に
                    if (bRST == false)
                    {
                        await SysPm.Comm_Disconnect();
                    }
                    else
                    {
                        await SysPm.Comm_Reset();
                        // Marks the device as rebooting so CheckComPort ignores the port changes
                        // that follow.
                        SysPm.SetDeviceRebooting(true);
                    }
                    SysPm.log.WriteLine("D,End Timer Start");
                    timer.Interval = TimeSpan.FromMilliseconds(1500);
                    timer.Start();
                    return;
                }
            }
            // While keep-alive has not ended, the close is retried every 1000 ms as long as the
            // notice is still open. Once the notice has been closed, waiting stops and shutdown
            // continues.
            if (Communication.QuestEndKeepAlive() == false)
            {
                SysPm.log.WriteLine("D,Wait StopKeepAlive");
                if (cMessageBox.IsClosed() == false)
                {
                    e.Cancel = true;
                    timer.Interval = TimeSpan.FromMilliseconds(1000);
                    timer.Start();
                    return;
                }
                else
                {
                    SysPm.log.WriteLine("D,Cancel waiting StopKeepAlive");
                }
            }

            // Final pass: closes any open link, restores the remembered port names, saves the
            // settings and closes the notice. The log is closed last, after its final line.
            if (Communication.IS_Comm_Opened() == true)
            {
                Communication.Comm_Close_Contoroller();
            }

            // Only the interface used for auto-connect gets its remembered port name back, and
            // only when that name is not empty.
            if (SysPm.ap.AutoConnect == EmConnect.RS232C)
            {
                if (SysPm.sLastComNo232c != "")
                {
                    SysPm.ap.sComNo232c = SysPm.sLastComNo232c;  //ディスコネクトボタンを押しCommをCOM9にしてしまうのを戻す
                }
            }
            else if (SysPm.ap.AutoConnect == EmConnect.RS422)
            {
                if (SysPm.sLastComNo422 != "")
                {
                    SysPm.ap.sComNo422 = SysPm.sLastComNo422;
                }
            }
            SysPm.WriteAppInfoXMLData(SysPm.ap);
            cMessageBox.Close();

            SysPm.log.Clean(SysPm.ap.LogMaxNum);
            SysPm.log.WriteLine("E,end   " + this.GetType().Assembly.GetName().Name);
            SysPm.log.close();
        }

        /// <summary>
        /// Each navigation resets the tabs: the connect page shows its start tab, and the main menu
        /// opens on status when connected or on the log otherwise.
        /// </summary>
        private void PageFrame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            page_ConnectMenu.TabCTL_ConnectMenu.SelectedItem = page_ConnectMenu.Tab_ConnectionStart;   //開いた時に必ずここでしていする    必ず Tab_ConnectionStart が開かれるようになる
            if (SysPm.bConnected)
            {
                page_MainMenu.TabCTL_MainMenu.SelectedItem = page_MainMenu.Tab_ShowStatus;
            }
            else
            {
                page_MainMenu.TabCTL_MainMenu.SelectedItem = page_MainMenu.Tab_Log;
            }

        }

        /// <summary>
        /// MainMenuタブの使用可否切り替え
        /// </summary>
        /// <param name="flg">true時は使用可能、false時は使用不可とする</param>
        private void ChangeMainMenuAvailability(bool flg)
        {
            // Switches the five setting and status tabs together; the log tab is not touched, so
            // it stays usable either way.
            page_MainMenu.Tab_ShowStatus.IsEnabled = flg;
            page_MainMenu.Tab_AntennaSettings.IsEnabled = flg;
            page_MainMenu.Tab_HostCommSettings.IsEnabled = flg;
            page_MainMenu.Tab_OtherSettings.IsEnabled = flg;
            page_MainMenu.Tab_PG.IsEnabled = flg;
        }
        // DEV_BROADCAST_VOLUME構造体
        private struct DEV_BROADCAST_VOLUME
        {
            /// <summary>
            /// Four unsigned fields in declaration order, 16 bytes, matching the volume record that
            /// PtrToStructure reads from lParam.
            /// </summary>
            public uint dbcv_size;
            public uint dbcv_devicetype;
            public uint dbcv_reserved;
            public uint dbcv_unitmask;

            public DEV_BROADCAST_VOLUME(uint size, uint devicetype, uint reserved, uint unitmask)
            {
                this.dbcv_size = size;
                this.dbcv_devicetype = devicetype;
                this.dbcv_reserved = reserved;
                this.dbcv_unitmask = unitmask;
            }
        }
        // DEV_BROADCAST_PORT_A構造体
        private struct DEV_BROADCAST_PORT
        {
            /// <summary>
            /// Holds only the three header fields; the port name that follows them in the native
            /// record has no member here.
            /// </summary>
            public uint dbcp_size { get; set; }
            public uint dbcp_devicetype { get; set; }
            public uint dbcp_reserved { get; set; }

            public DEV_BROADCAST_PORT(uint size, uint devicetype, uint reserved)
            {
                this.dbcp_size = size;
                this.dbcp_devicetype = devicetype;
                this.dbcp_reserved = reserved;
            }
        }

    }
}
