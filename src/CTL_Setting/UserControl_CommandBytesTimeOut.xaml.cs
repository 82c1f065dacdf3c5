/*
 * Reads the device's full parameter set into this panel and writes back only the command timeout
 * group. The Read button asks the device for all settings, and any reply of two or more characters
 * is pushed into the controls. That push is wrapped between SetLoadingChangeFlag(true) and
 * SetLoadingChangeFlag(false). After either a read or a write, SysPm.ap is deep-copied into
 * SysPm.bkap.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Setting
{
    /// <summary>
    /// UserControl_CommandBytesTimeOut.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_CommandBytesTimeOut : UserControl
    {
        public UserControl_CommandBytesTimeOut()
        {
            InitializeComponent();
        }

        private void comboBoxTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (labelms is null) return;
            if (!SysPm.bAllInitEnd) return;
        }

        private async void buttonRead_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The read button was pressed to retrieve the TimeOut settings from the device.");

            string data = await SysPm.ReadSettingFromDevice(true, EmRDC.ALL, "");
            // A reply of zero or one character counts as no data, so the controls and the bkap
            // snapshot stay untouched.
            if (data.Length <= 1) return;

            UserControl_StandardSettings.SetLoadingChangeFlag(true);
            SysPm.Pm2UI_Main();
            UserControl_StandardSettings.SetLoadingChangeFlag(false);

            SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);
        }
        private async void buttonWrite_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The TimeOut settings were written to the device after pressing the write button.");

            // The values on screen are copied into the parameters before the write, so the device
            // gets what the user sees.
            SysPm.UI2pm_MainOther();

            await SysPm.WriteSettingToDevice(true, EmWRC.CTMOUT, "", "");

            SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);
        }

    }
}
