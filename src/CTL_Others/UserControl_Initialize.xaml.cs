/*
 * Resets the connected device to its initial settings. The panel is usable only while SysPm
 * reports a connection. The confirmation text depends on whether a reboot will follow. Before the
 * work starts, SysPm is flagged that a device initialization is pending.
 */
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Others
{
    /// <summary>
    /// UserControl_Initialize.xaml の相互作用ロジック（本体の初期化）
    /// </summary>
    public partial class UserControl_Initialize : UserControl
    {
        public UserControl_Initialize()
        {
            InitializeComponent();
            TXT_Explanation.Text = Properties.Resources.InitializeDeviceExplanation;
            BTN_Initialize.Content = Properties.Resources.InitializeDevice;
        }

        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            GBX_ALL.IsEnabled = SysPm.bConnected;
        }

        private async void BTN_Initialize_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The initialize button was pressed.");
            // USB接続時のみ初期化後に再起動する
            bool bReboot = (SysPm.NowIF == EmConnect.USB);
            // A reboot follows only over USB, so the prompt offers the reboot or the no-reboot
            // wording.
            string sMsg = bReboot ? Properties.Resources.InitializeDeviceConfirmationL1 : Properties.Resources.InitializeDeviceConfirmationL1NoReboot;
            if (cMessageBox.Show(sMsg, Properties.Resources.Confirm, cMessageBoxButton.OKCancel) != MessageBoxResult.OK) return;

            // The request flag is raised before the awaited call. It is lowered again only when
            // the call does not return Success; on success it is left set.
            SysPm.SetReqDeviceInitStatus(true);
            if (await SysPm.InitializeDeviceExec(1, bReboot) != (int)EmReturn.Success)
            {
                SysPm.SetReqDeviceInitStatus(false);
                cMessageBox.Show(Properties.Resources.InitializationFailed, Properties.Resources.Error, MessageBoxButton.OK);
            }
        }
    }
}
