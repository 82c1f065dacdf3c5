/*
 * Shows the antenna settings page, which is usable only while a device is connected, and controls
 * what happens when the user clicks away to another tab. The tab-click handler first compares the
 * edited parameters in SysPm.ap with the backup SysPm.bkap for the antenna tab. If nothing
 * changed, it does nothing. If something changed, it asks before discarding. On Yes it reloads all
 * parameters from the device, or restores the backup in dummy mode. It then selects the clicked
 * tab and writes the result back to the screen, using SysPm.TabFlg to block a second click while
 * the read runs.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DS60MUApp.CTL_Setting;

namespace DS60MUApp
{
    public partial class UserControl_AntennaSettings : UserControl
    {
        public UserControl_AntennaSettings()
        {
            InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Disabling the group box disables every control inside it, so a disconnected page
            // shows values but accepts no input.
            if (SysPm.bConnected == false)
            {
                // 未接続の場合、配下のUIの機能を無効化
                GBX_ALL.IsEnabled = false;
                return;
            }
            else
            {
                GBX_ALL.IsEnabled = true;
            }
        }

        /// <summary>
        /// Preview handling runs before the tab control sees the key. When focus is on anything
        /// other than a text box, combo box, button or radio button, marking these keys handled
        /// keeps them from acting on the tab strip.
        /// </summary>
        private void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // テキストボックスにフォーカスがある場合は関係無し
            if (Keyboard.FocusedElement is TextBox) { return; }

            // コンボボックスにフォーカスがある場合は関係無し
            if (Keyboard.FocusedElement is ComboBox) { return; }

            // ボタンにフォーカスがある場合は関係無し
            if (Keyboard.FocusedElement is Button) { return; }

            // ラジオボタンにフォーカスがある場合は関係無し
            if (Keyboard.FocusedElement is RadioButton) { return; }

            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.Back || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.F5)
            {
                e.Handled = true;
                return;
            }
        }

        private async void TabItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks are ignored completely until the application reports that its initialisation
            // has finished.
            if (SysPm.bAllInitEnd == false) { return; }
            
            TabItem ti = sender as TabItem;

            if (ti != null)
            {
                // 現在のタブをクリックした場合は関係無し
                if (ti.IsSelected == true) { return; }

                // 未接続の場合、アクセス不要で表示だけスルー
                if (SysPm.bConnected == false) { return; }

                // ボタン連打抑止用のフラグ（リードライトが完了するまで再クリックによるリードを抑止）処理自体を無効化
                if (SysPm.TabFlg == true)
                {
                    // Marking the mouse-down handled here stops the click from selecting the tab
                    // while an earlier read is still pending.
                    e.Handled = true;
                    return;
                }

                // Runs before the comparison, so the comparison works on the values taken from the
                // screen.
                SysPm.UI2pm_Main();

                // 設定情報に変更が無かった場合は何もしない
                if (SysPm.Pm4SettingCompare(SysPm.ap, SysPm.bkap, EmTabType.ANT))
                {
                    return;
                }

                // 変更ありの場合、確認する
                else
                {
                    if (cMessageBox.Show(Properties.Resources.DiscardChangesAndNavigate, Properties.Resources.Confirm, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Only a serial interface at 9600, 19200, 38400 or 57600 baud disables the
                        // UI during the read. For example, RS422 at 19200 disables it, while IPv4
                        // leaves it enabled.
                        bool bBrFlg = false;
                        if (SysPm.NowIF == EmConnect.RS232C)
                        {
                            if (SysPm.ap.BaudRate232c == EmBaudRate.BaudRate9600 || SysPm.ap.BaudRate232c == EmBaudRate.BaudRate19200 ||
                                SysPm.ap.BaudRate232c == EmBaudRate.BaudRate38400 || SysPm.ap.BaudRate232c == EmBaudRate.BaudRate57600)
                            {
                                bBrFlg = true;
                            }
                        }
                        if (SysPm.NowIF == EmConnect.RS422)
                        {
                            if (SysPm.ap.BaudRate422 == EmBaudRate.BaudRate9600 || SysPm.ap.BaudRate422 == EmBaudRate.BaudRate19200 ||
                                SysPm.ap.BaudRate422 == EmBaudRate.BaudRate38400 || SysPm.ap.BaudRate422 == EmBaudRate.BaudRate57600)
                            {
                                bBrFlg = true;
                            }
                        }

                        if (bBrFlg) { SysPm.UIDisableMain(); }

                        System.Threading.Tasks.Task<int> communicationTask = null;
                        int ret = 0;

                        // 非同期処理
                        SysPm.TabFlg = false;

                        // In dummy mode no device is read: the backup is copied over the edited
                        // values, and the same 700 ms pause keeps the timing of the tab switch
                        // alike.
                        if (SysPm.bDmyEnable)
                        {
                            SysPm.PmDeepCopy(SysPm.bkap, ref SysPm.ap);
                            ret = 0;
                            await Task.Delay(700);
                            ti.IsSelected = true;
                        }
                        else
                        {
                            // TabFlg is raised before the read starts so the guard above rejects
                            // further clicks. The tab is selected after 700 ms while the read may
                            // still be running, and its result is awaited only afterwards.
                            SysPm.TabFlg = true;
                            communicationTask = SysPm.Com_AllPmRead();
                            await Task.Delay(700);
                            ti.IsSelected = true;
                            ret = await communicationTask;
                        }

                        // A return of 0 is the only case that refreshes the screen. The loading
                        // flag is set just for the duration of Pm2UI_Main and cleared right after
                        // it.
                        if (ret == 0)
                        {
                            CTL_Setting.UserControl_StandardSettings.SetLoadingChangeFlag(true);
                            SysPm.Pm2UI_Main();
                            CTL_Setting.UserControl_StandardSettings.SetLoadingChangeFlag(false);
                        }
                        // Runs whether or not UIDisableMain was called above, and clears TabFlg so
                        // the next tab click is accepted.
                        SysPm.UIEnableMain();
                        e.Handled = true;
                        SysPm.TabFlg = false;
                    }
                    else
                    {
                        // Leaving the event unhandled lets the tab's normal mouse handling
                        // continue.
                        e.Handled = false;
                        return;
                    }
                }
            }
        }
    }
}
