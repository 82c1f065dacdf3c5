/*
 * Host settings tab control: its settings group is enabled only while a device is connected, arrow
 * and navigation keys cannot switch tabs, and changing tabs checks for unsaved edits. On a tab
 * click it copies UI values into SysPm.ap and compares them with the backup SysPm.bkap. If they
 * differ, it asks the user and then either restores the backup in dummy mode or rereads every
 * parameter from the device and redisplays it. SysPm.TabFlg marks a read in progress, and clicks
 * that arrive during a read are swallowed.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DS60MUApp.CTL_Setting;

namespace DS60MUApp
{
    public partial class UserControl_HostSettings : UserControl
    {
        public UserControl_HostSettings()
        {
            this.InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on every load, so the group follows the connection state at that moment; being
        /// public, it can also be called directly to refresh that state.
        /// </summary>
        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (SysPm.bConnected == false)
            {
                //接続されていない場合
                GBX_ALL.IsEnabled = false;
            }
            else
            {
                //接続されている場合
                GBX_ALL.IsEnabled = true;
            }
        }

        /// <summary>
        /// When a text, password, combo, button or radio control has focus, the handler returns
        /// early so that control keeps its own key handling.
        /// </summary>
        private void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.FocusedElement is TextBox) return;
            if (Keyboard.FocusedElement is PasswordBox) return;
            if (Keyboard.FocusedElement is ComboBox) return;
            if (Keyboard.FocusedElement is Button) return;
            if (Keyboard.FocusedElement is RadioButton) return;

            // EnterキーやTabキーなどによるタブ切り替えを防ぐ
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right ||
                   e.Key == Key.Tab || e.Key == Key.Back || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.F5)
            {
                // Marking these keys handled stops the TabControl from changing selection; any
                // other key passes through.
                e.Handled = true;
            }
        }

        private async void TabItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //初期化が完了していない場合は、何もしない
            if (!SysPm.bAllInitEnd) return;

            TabItem ti = sender as TabItem;
            if (ti != null)
            {
                //既に選択されている場合は、何もしない
                if (ti.IsSelected == true) return;

                //接続されていない場合は、何もしない
                if (!SysPm.bConnected) return;

                //データ取得中の場合はイベントをキャンセルする処理を処理
                if (SysPm.TabFlg == true)
                {
                    // Swallowing the click leaves the current tab selected until the running read
                    // finishes.
                    e.Handled = true;
                    return;
                }

                //UIから設定値を取得
                SysPm.UI2pm_Main();

                //変更が発生してなければ、何もしない
                if (SysPm.Pm4SettingCompare(SysPm.ap, SysPm.bkap, EmTabType.HOST) == true)
                {
                    // Unchanged values let the click continue, so the tab switches without a
                    // prompt or a device read.
                    return;
                }

                //変更が発生した場合、確認メッセージを表示
                if (cMessageBox.Show(Properties.Resources.DiscardChangesAndNavigate, Properties.Resources.Confirm, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    //各タブ共通処理
                    bool bLow = false;

                    // bLow is true only for RS-232C or RS-422 at 9600 to 57600 baud. For example,
                    // RS-422 at 19200 gives true, while a faster rate or another interface leaves
                    // it false.
                    if (SysPm.NowIF == EmConnect.RS232C)
                    {
                        if (SysPm.ap.BaudRate232c == EmBaudRate.BaudRate9600 
                         || SysPm.ap.BaudRate232c == EmBaudRate.BaudRate19200 
                         || SysPm.ap.BaudRate232c == EmBaudRate.BaudRate38400 
                         || SysPm.ap.BaudRate232c == EmBaudRate.BaudRate57600 
                        )
                        {
                            bLow = true;
                        }
                    }
                    if (SysPm.NowIF == EmConnect.RS422)
                    {
                        if (SysPm.ap.BaudRate422 == EmBaudRate.BaudRate9600 
                         || SysPm.ap.BaudRate422 == EmBaudRate.BaudRate19200 
                         || SysPm.ap.BaudRate422 == EmBaudRate.BaudRate38400 
                         || SysPm.ap.BaudRate422 == EmBaudRate.BaudRate57600 
                        )
                        {
                            bLow = true;
                        }
                    }
                    if (bLow)
                    {
                        // UIEnableMain runs on every path below, even when the UI was never
                        // disabled.
                        SysPm.UIDisableMain();
                    }

                    Task<int> communicationTask = null;
                    int ret = 0;
                    SysPm.TabFlg = false;

                    if (SysPm.bDmyEnable)
                    {
                        // Dummy mode discards the edits by copying the backup back into ap, with
                        // no device read.
                        SysPm.PmDeepCopy(SysPm.bkap, ref SysPm.ap);
                        ret = 0;
                        await Task.Delay(700);
                        ti.IsSelected = true;
                    }
                    else
                    {
                        SysPm.TabFlg = true;
                        // The read starts before the 700 ms pause so both run together. The tab is
                        // then selected in code, and only after that is the result awaited.
                        communicationTask = SysPm.Com_AllPmRead();
                        await Task.Delay(700);
                        ti.IsSelected = true;
                        ret = await communicationTask;
                    }

                    // Only a zero result pushes the read values to the UI; any other result leaves
                    // the displayed values as they were.
                    if (ret == 0)
                    {
                        UserControl_StandardSettings.SetLoadingChangeFlag(true);	//コンボ表示読み込み中
                        SysPm.Pm2UI_Main();//読み出した設定値を表示
                        UserControl_StandardSettings.SetLoadingChangeFlag(false);	//コンボ表示読み込み終了
                    }

                    SysPm.UIEnableMain();

                    e.Handled = true;
                    // Clearing TabFlg lets later tab clicks through again.
                    SysPm.TabFlg = false;
                }
                else
                {//いいえが選択された場合
                    // With No, the click is left unhandled, so the TabControl processes it as
                    // usual.
                    e.Handled = false;
                }
            }
        }



    }
}
