/*
 * Reboots the connected device after the user confirms. The panel is enabled only while SysPm
 * reports a connection. The reboot itself and its messages are left to SysPm.DeviceRebootExec. Any
 * result other than Success switches the UI to the disconnected state through SysPm.UI4Disconnect.
 */
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Others
{
    /// <summary>
    /// UserControl_Reboot.xaml の相互作用ロジック（本体の再起動）
    /// </summary>
    public partial class UserControl_Reboot : UserControl
    {
        public UserControl_Reboot()
        {
            InitializeComponent();
            BTN_Reboot.Content = Properties.Resources.RebootDevice;
        }

        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            GBX_ALL.IsEnabled = SysPm.bConnected;
        }

        private async void BTN_Reboot_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The reboot button was pressed.");
            if (cMessageBox.Show(Properties.Resources.RebootDeviceConfirmation, Properties.Resources.Confirm, cMessageBoxButton.OKCancel) != MessageBoxResult.OK) return;

            // 既定の再起動中・完了メッセージを表示して再接続する
            if (await SysPm.DeviceRebootExec() != (int)EmReturn.Success)
            {
                SysPm.UI4Disconnect();
            }
        }
    }
}
