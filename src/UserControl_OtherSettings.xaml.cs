/*
 * Hosts a settings panel whose group box is enabled only while SysPm reports a connection. It
 * stops the arrow, Tab, Back, Home, End and F5 keys from switching tabs unless a text box, combo
 * box, button or radio button has focus. When a tab is clicked and Pm4SettingCompare of the
 * current and backup parameters returns false, the user is asked whether to discard changes. On
 * Yes, the backup is restored or all parameters are read from the device, the clicked tab is
 * selected after 700 ms, and the main screen is refreshed. SysPm.TabFlg marks a read in progress,
 * so further clicks are swallowed.
 */
using DS60MUApp.CTL_Setting;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DS60MUApp
{
    public partial class UserControl_OtherSettings : UserControl
    {
        public UserControl_OtherSettings()
        {
            InitializeComponent();
        }

        //---------------------------------------------------------
        // コントロールがアンロードされた
        //---------------------------------------------------------
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        //ユーザーコントロールロード
        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (SysPm.bConnected == false)
            {
                // Disabling GBX_ALL disables every control inside it, so no setting can be edited
                // while disconnected.
                GBX_ALL.IsEnabled = false;
                return;
            }
            else
            {
                GBX_ALL.IsEnabled = true;
            }
        }

        /// <summary>
        /// This preview handler runs before the TabControl's own key handling, so setting e.Handled
        /// here keeps the listed keys from changing tabs.
        /// </summary>
        private void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // TextBoxのフォーカスがあるか?
            if (Keyboard.FocusedElement is TextBox)
            {
                return;
            }
            // ComboBoxのフォーカスがあるか?
            if (Keyboard.FocusedElement is ComboBox)
            {
                return;
            }
            // ボタンのフォーカスがあるか?
            if (Keyboard.FocusedElement is Button)
            {
                return;
            }
            // レジオボタンのフォーカスがあるか?
            if (Keyboard.FocusedElement is RadioButton)
            {
                return;
            }

            // 矢印キー等によるタブ切り替えを無効にする
            if (e.Key == Key.Up || e.Key == Key.Down
                || e.Key == Key.Left || e.Key == Key.Right
                || e.Key == Key.Tab || e.Key == Key.Back
                || e.Key == Key.Home || e.Key == Key.End
                || e.Key == Key.F5)
            {
                // Only the listed keys are swallowed; other keys, such as PageUp and PageDown,
                // still reach the TabControl.
                e.Handled = true;
            }
        }

        //タブアクティブ前イベント
        private async void TabItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks before initialization ends fall through unhandled, so the tab changes without
            // any parameter check.
            if (SysPm.bAllInitEnd == false) return;
            TabItem ti = sender as TabItem;
            if (ti != null)
            {
                //タブが同じならなにもせず終了
                if (ti.IsSelected == true)
                {
                    // Clicking the already selected tab leaves the click unhandled and does
                    // nothing else.
                    return;
                }

                if (SysPm.bConnected == false)
                {
                    // With no connection there is nothing to read, so the tab switches without a
                    // prompt.
                    return;
                }

                if (SysPm.TabFlg == true)
                {
                    // TabFlg stays true while a device read started below is running, so handling
                    // the click blocks a second switch until it finishes.
                    e.Handled = true;
                    return;
                }

                // UI2pm_Main runs before the comparison below, which reads SysPm.ap.
                SysPm.UI2pm_Main();

                if (SysPm.Pm4SettingCompare(SysPm.ap, SysPm.bkap, EmTabType.ETC) == true)
                {
                    // A true result lets the click through with no prompt and no device read.
                    return;
                }

                // 設定画面の内容を復帰させるかどうかのメッセージを表示する
                MessageBoxResult MBret = cMessageBox.Show(
                    Properties.Resources.DiscardChangesAndNavigate,
                    Properties.Resources.Confirm,
                    MessageBoxButton.YesNo
                    );

                if (MBret == MessageBoxResult.Yes)
                {
                    //ボーレートが57600以下ならメインを操作不可にする
                    bool bdrate = false;
                    // bdrate becomes true only for 9600, 19200, 38400 or 57600 on the interface in
                    // use. For example, RS422 at 57600 disables the main screen during the read,
                    // while any other rate leaves it enabled.
                    if (SysPm.NowIF == EmConnect.RS232C)
                    {
                        if (SysPm.ap.BaudRate232c == EmBaudRate.BaudRate9600 ||
                            SysPm.ap.BaudRate232c == EmBaudRate.BaudRate19200 ||
                            SysPm.ap.BaudRate232c == EmBaudRate.BaudRate38400 ||
                            SysPm.ap.BaudRate232c == EmBaudRate.BaudRate57600)
                        {
                            bdrate = true;
                        }
                    }
                    if (SysPm.NowIF == EmConnect.RS422)
                    {
                        if (SysPm.ap.BaudRate422 == EmBaudRate.BaudRate9600 ||
                            SysPm.ap.BaudRate422 == EmBaudRate.BaudRate19200 ||
                            SysPm.ap.BaudRate422 == EmBaudRate.BaudRate38400 ||
                            SysPm.ap.BaudRate422 == EmBaudRate.BaudRate57600)
                        {
                            bdrate = true;
                        }
                    }
                    if (bdrate == true)
                    {
                        SysPm.UIDisableMain();
                    }

                    Task<int> communicationTask = null;
                    int ret = 0;

                    //機器のパラメーターを取得する
                    SysPm.TabFlg = false;
                    if (SysPm.bDmyEnable == true)
                    {
                        //バックアップしておいた機器パラメータを表示パラメータへ戻す
                        SysPm.PmDeepCopy(SysPm.bkap, ref SysPm.ap);
                        ret = 0;
                        await Task.Delay(700);
                        ti.IsSelected = true;
                    }
                    else
                    {
                        SysPm.TabFlg = true;

                        // The read is started before the delay and awaited only after the tab is
                        // selected, so the tab switch appears while communication continues.
                        communicationTask = SysPm.Com_AllPmRead();
                        await Task.Delay(700);
                        ti.IsSelected = true;

                        ret = await communicationTask;
                    }

                    // A nonzero ret skips the refresh, but the main screen is still re-enabled and
                    // TabFlg is cleared.
                    if (ret == 0)
                    {
                        //Main画面へ機器から読み出したパラメータを表示する
                        CTL_Setting.UserControl_StandardSettings.SetLoadingChangeFlag(true);
                        SysPm.Pm2UI_Main();
                        CTL_Setting.UserControl_StandardSettings.SetLoadingChangeFlag(false);
                    }

                    SysPm.UIEnableMain();

                    // The click is marked handled because the code above has already selected the
                    // tab.
                    e.Handled = true;
                    SysPm.TabFlg = false;
                }
                else
                {
                    // On No, the click is left unhandled, so the default mouse handling still
                    // runs.
                    e.Handled = false;
                }
            }
        }
    }
}
