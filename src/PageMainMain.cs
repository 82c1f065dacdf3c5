/*
 * Drives the main menu page and its guard against leaving unsaved edits. When the user is
 * connected and leaves the antenna, host-communication or other-settings tab (by clicking another
 * tab or the menu-list button), the screen values go into SysPm.ap through UI2pm_Main and are
 * compared with SysPm.bkap for that tab's group. If they differ, the user is asked whether to
 * discard them. On yes, the settings are restored either by copying bkap back (dummy mode) or by
 * reading every parameter from the device with Com_AllPmRead, and Pm2UI_Main then refreshes the
 * screen. Saving writes SysPm.ap and copies it into SysPm.orig. A converter maps tab placement to
 * a horizontal alignment.
 */
using DS60MUApp.CTL_Setting;
using System;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DS60MUApp
{
    // DS60MUが通信可能なチャンネル
    public class Channel_MHz
    {
        /// <summary>
        /// Each property pairs by suffix with an rw flag in AppInfo, from rw916 to rw9222.
        /// </summary>
        public Visibility Visibility_STK_916 { get; set; } // 916.8MHz用
        public Visibility Visibility_STK_918 { get; set; } // 918.0MHz用
        public Visibility Visibility_STK_919 { get; set; } // 919.2MHz用
        public Visibility Visibility_STK_920 { get; set; } // 920.4MHz用
        public Visibility Visibility_STK_9210 { get; set; } // 921.0MHz用
        public Visibility Visibility_STK_9212 { get; set; } // 921.2MHz用
        public Visibility Visibility_STK_9214 { get; set; } // 921.4MHz用
        public Visibility Visibility_STK_9216 { get; set; } // 921.6MHz用
        public Visibility Visibility_STK_9218 { get; set; } // 921.8MHz用
        public Visibility Visibility_STK_9220 { get; set; } // 922.0MHz用
        public Visibility Visibility_STK_9222 { get; set; } // 922.2MHz用
    }


    /// <summary>
    /// Interaction logic for Page_MainMenu.xaml
    /// </summary>
    public partial class Page_MainMenu : Page
    {
        //コンストラクタ.
        public Page_MainMenu()
        {
            InitializeComponent();

            // Hidden, not Collapsed, so the service tab keeps its space in the layout when
            // SysPm.bExtentionMode is false.
            if (SysPm.bExtentionMode == false)
            {
                //非表示
                this.tabservice.Visibility = Visibility.Hidden;
            }
            else
            {
                //表示
                this.tabservice.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// "メニュー一覧へ"ボタンイベントハンドラ。"MENU1：通信と動作"ページへ遷移する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BTN_ShowConnectMenu_Click(object sender, RoutedEventArgs e)
        {


            //アンテナ設定、ホスト通信設定、その他設定タブの場合 
            if (
                (TabCTL_MainMenu.SelectedItem == this.Tab_AntennaSettings)
                || (TabCTL_MainMenu.SelectedItem == this.Tab_HostCommSettings)
                || (TabCTL_MainMenu.SelectedItem == this.Tab_OtherSettings)
                )
            {
                //通信中
                if (SysPm.bConnected == true)
                {

                    // ANT is the fallback. Given the enclosing check, if neither the host tab nor
                    // the other-settings tab is selected, the antenna tab must be.
                    EmTabType nBaseIndex = EmTabType.ANT;
                    if (TabCTL_MainMenu.SelectedItem == this.Tab_HostCommSettings)
                    {
                        nBaseIndex = EmTabType.HOST;
                    }
                    else if (TabCTL_MainMenu.SelectedItem == this.Tab_OtherSettings)
                    {
                        nBaseIndex = EmTabType.ETC;
                    }

                    //画面データ移行
                    SysPm.UI2pm_Main();

                    //差異確認(ap内容をbkapで比較する)
                    if (SysPm.Pm4SettingCompare(SysPm.ap, SysPm.bkap, nBaseIndex) == false)
                    {
                        // Pm4SettingCompare returning false counts as a difference within the
                        // chosen tab's group. Answering No returns before ShowConnectMenu, so the
                        // page stays and the edits remain in ap.
                        MessageBoxResult result = cMessageBox.Show(
                            DS60MUApp.Properties.Resources.DiscardChangesAndNavigate,
                            DS60MUApp.Properties.Resources.Confirm,
                            MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.No)
                        {
                            return;
                        }

                        // In dummy mode, bkap is copied back over ap instead of reading the
                        // device, so ret is 0 and the screen is always refreshed.
                        int ret = 0;
                        // ダミー機能
                        if (SysPm.bDmyEnable == true)
                        {
                            SysPm.PmDeepCopy(SysPm.bkap, ref SysPm.ap);
                            ret = 0;
                        }
                        else
                        {
                            // メインメニューで利用中のパラメータを通信で読み出す
                            ret = await SysPm.Com_AllPmRead();
                        }

                        // A nonzero ret from Com_AllPmRead skips Pm2UI_Main, but navigation below
                        // still happens.
                        if (ret == 0)
                        {
                            //全データ読みだしOK
                            //UI反映
                            SysPm.Pm2UI_Main();
                        }
                    }
                }

            }

            // Reached whenever the user did not answer No, including when not connected or when
            // another tab is selected.
            ShowConnectMenu();
        }

        /// <summary>
        /// ConnectMenuに遷移する
        /// </summary>
        public void ShowConnectMenu()
        {
            // Everything here runs only when the page sits in a MainWindow. Otherwise the method
            // does nothing at all, not even the UI2pm_Main transfer.
            MainWindow win = Window.GetWindow(this) as MainWindow;
            if (win != null)
            {
                //準備中フラグをON
                SysPm.bAllInitEnd = false;
                //画面データ移行
                SysPm.UI2pm_Main();
                // bAllInitEnd stays false from before this transfer until after Pm2UI_Init.
                // Meanwhile TabItem_PreviewMouseLeftButtonDown returns at once, so tab clicks
                // cannot start a settings check during the refresh.
                SysPm.bMainMenu = false;
                //各画面反映
                SysPm.Pm2UI_Init();

                // 準備中フラグをOFF
                SysPm.bAllInitEnd = true;

                // The window holds page_ConnectMenu as a field, so the same page object is shown
                // again each time.
                win.PageFrame.Navigate(win.page_ConnectMenu);
            }
        }

        /// <summary>
        /// "設定を保存"ボタンイベントハンドラ。設定を保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTN_SaveParam_Click(object sender, RoutedEventArgs e)
        {

            //画面データ移行
            SysPm.UI2pm_Main();

            // Screen values are moved into SysPm.ap first so the write uses what is displayed. On
            // success, ap is copied into orig for later difference checks. A failed write leaves
            // orig as it was.
            if (SysPm.WriteAppInfoXMLData(SysPm.ap) == true)
            {
                cMessageBox.Show(DS60MUApp.Properties.Resources.SaveParamSuccess);

                //差異確認用
                SysPm.PmDeepCopy(SysPm.ap, ref SysPm.orig);
            }
            else
            {
                cMessageBox.Show(DS60MUApp.Properties.Resources.SaveParamFailed);
            }
        }

        #region タブ切り替え制御
        /// <summary>
        /// キー入力処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While a text, password, combo, button or radio control has focus, every key passes
            // through untouched. The listed keys are swallowed only when some other element has
            // focus.
            if (Keyboard.FocusedElement is TextBox)
            {
                return;
            }
            if (Keyboard.FocusedElement is PasswordBox)
            {
                return;
            }
            if (Keyboard.FocusedElement is ComboBox)
            {
                return;
            }
            if (Keyboard.FocusedElement is Button)
            {
                return;
            }
            if (Keyboard.FocusedElement is RadioButton)
            {
                return;
            }

            //キー入力対応
            if ((e.Key == Key.Up) || (e.Key == Key.Down) || (e.Key == Key.Left) || (e.Key == Key.Right)
                || (e.Key == Key.Tab) || (e.Key == Key.Back) || (e.Key == Key.Home) || (e.Key == Key.End)
                || (e.Key == Key.F5))
            {
                // Marking the preview event handled keeps these keys from reaching the tab
                // control's own key handling, so they cannot move between tabs.
                e.Handled = true;
            }
        }

        /// <summary>
        /// メインメニュータブクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TabItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //準備中の場合はスキップ
            if (SysPm.bAllInitEnd == false)
            {
                // Clicks during ShowConnectMenu's refresh are ignored here but left unhandled.
                return;
            }
            //クリックされたタブアイテム
            TabItem ti = sender as TabItem;
            if (ti != null)
            {
                // 選択された場合には何もしない
                if (ti == this.TabCTL_MainMenu.SelectedItem)
                {
                    // Clicking the tab that is already selected needs no check.
                    return;
                }
                //アンテナ設定、ホスト通信設定、その他設定タブの場合 
                if (
                (TabCTL_MainMenu.SelectedItem == this.Tab_AntennaSettings)
                || (TabCTL_MainMenu.SelectedItem == this.Tab_HostCommSettings)
                || (TabCTL_MainMenu.SelectedItem == this.Tab_OtherSettings)
                )
                {
                    //通信中
                    if (SysPm.bConnected == true)
                    {
                        //タブ変更中
                        if (SysPm.TabFlg == true)
                        {
                            // While an earlier switch is still reading from the device (TabFlg
                            // true), further clicks are swallowed so a second read does not start.
                            e.Handled = true;
                            return;
                        }

                        EmTabType nBaseIndex = EmTabType.ANT;
                        if (TabCTL_MainMenu.SelectedItem == this.Tab_HostCommSettings)
                        {
                            nBaseIndex = EmTabType.HOST;
                        }
                        else if (TabCTL_MainMenu.SelectedItem == this.Tab_OtherSettings)
                        {
                            nBaseIndex = EmTabType.ETC;
                        }

                        //画面データ移行
                        SysPm.UI2pm_Main();

                        //差異確認(ap内容をbkapで比較する)
                        if (SysPm.Pm4SettingCompare(SysPm.ap, SysPm.bkap, nBaseIndex) == false)
                        {
                            // On Yes the click is consumed, and the tab is selected from code once
                            // the edits have been dropped. On No, e.Handled stays false, so the
                            // tab switches normally with the edited values still in ap.
                            MessageBoxResult result = cMessageBox.Show(
                                DS60MUApp.Properties.Resources.DiscardChangesAndNavigate,
                                DS60MUApp.Properties.Resources.Confirm,
                                MessageBoxButton.YesNo);
                            if (result == MessageBoxResult.Yes)
                            {
                                // bFlg is set only when the current link is RS-232C or RS-422 at
                                // one of the four listed rates, and only then does UIDisableMain
                                // lock the screen. UIEnableMain is called afterwards in every
                                // case.
                                bool bFlg = false;
                                if (SysPm.NowIF == EmConnect.RS232C)
                                {
                                    if ((SysPm.ap.BaudRate232c == EmBaudRate.BaudRate9600)
                                        || (SysPm.ap.BaudRate232c == EmBaudRate.BaudRate19200)
                                        || (SysPm.ap.BaudRate232c == EmBaudRate.BaudRate38400)
                                        || (SysPm.ap.BaudRate232c == EmBaudRate.BaudRate57600))
                                    {
                                        bFlg = true;
                                    }
                                }
                                if (SysPm.NowIF == EmConnect.RS422)
                                {
                                    if ((SysPm.ap.BaudRate422 == EmBaudRate.BaudRate9600)
                                        || (SysPm.ap.BaudRate422 == EmBaudRate.BaudRate19200)
                                        || (SysPm.ap.BaudRate422 == EmBaudRate.BaudRate38400)
                                        || (SysPm.ap.BaudRate422 == EmBaudRate.BaudRate57600))
                                    {
                                        bFlg = true;
                                    }
                                }

                                if (bFlg == true)
                                {
                                    SysPm.UIDisableMain();

                                }

                                Task<int> communicationTask = null;
                                int ret = 0;
                                // TabFlg is cleared here and raised only for the device read, so
                                // the dummy path never blocks further clicks.
                                SysPm.TabFlg = false;
                                // ダミー機能
                                if (SysPm.bDmyEnable == true)
                                {
                                    SysPm.PmDeepCopy(SysPm.bkap, ref SysPm.ap);
                                    ret = 0;
                                    await Task.Delay(700);
                                    ti.IsSelected = true;
                                }
                                else
                                {
                                    // ダイアログで「はい」が選択された場合、処理を続行                            
                                    SysPm.TabFlg = true;
                                    // The read is started without awaiting. The 700 ms delay and
                                    // the tab switch then run while Com_AllPmRead is still in
                                    // progress, and its result is awaited only afterwards. The
                                    // dummy path waits the same 700 ms before switching.
                                    communicationTask = SysPm.Com_AllPmRead();

                                    await Task.Delay(700);  // 非同期で700ms待機
                                    ti.IsSelected = true;

                                    // メインメニューで利用中のパラメータを通信で読み出す
                                    ret = await communicationTask;
                                }

                                // Pm2UI_Main runs between SetLoadingChangeFlag(true) and
                                // SetLoadingChangeFlag(false) on UserControl_StandardSettings, so
                                // that flag is raised only while the screen is being refilled.
                                if (ret == 0)
                                {
                                    //全データ読みだしOK
                                    //UI反映
                                    UserControl_StandardSettings.SetLoadingChangeFlag(true);
                                    SysPm.Pm2UI_Main();

                                    UserControl_StandardSettings.SetLoadingChangeFlag(false);
                                }

                                SysPm.UIEnableMain();

                                // The click stays handled because the tab was already selected
                                // from code. TabFlg is cleared last, which allows the next switch.
                                e.Handled = true;
                                SysPm.TabFlg = false;
                            }
                            else
                            {
                                // ダイアログで「いいえ」が選択された場合、処理を中止
                                e.Handled = false;
                            }
                        }
                    }

                }

            }
        }


        #endregion
    }








    /// <summary>
    /// タブ配置に応じた水平配置変換クラス
    /// </summary>
    public class TabPlacementToHorizontalAlignment : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert
            (
                object value,
                Type targetType,
                object parameter,
                System.Globalization.CultureInfo culture
            )
        {
            // Top or Bottom gives Center. Left, Right and any value that is not a Dock, including
            // null, give Left.
            if (value is System.Windows.Controls.Dock)
            {
                return
                    (((System.Windows.Controls.Dock)value) == System.Windows.Controls.Dock.Top
                         || ((System.Windows.Controls.Dock)value) == System.Windows.Controls.Dock.Bottom)
                   ? System.Windows.HorizontalAlignment.Center
                   : System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                return System.Windows.HorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack
           (
              object value,
              Type targetType,
              object parameter,
              System.Globalization.CultureInfo culture
           )
        {
            // The conversion is one-way; any binding that writes back gets NotSupportedException.
            throw new NotSupportedException();
        }
    }

}
