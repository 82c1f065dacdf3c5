/*
 * Shows and edits a set of on/off options and two power selections for one antenna port, all held
 * in the shared SysPm.rap object. UpdateUI copies values from SysPm.rap into the combo boxes at
 * construction and after a successful read. UI2Pm copies the user's choices back into SysPm.rap
 * just before a write. The read and write calls receive only AntennaPort, which
 * UpdateStackPanelVisibility sets, so the port must be set before the buttons are used. Which
 * option rows are shown depends on the globally selected model name.
 */
using System.Linq;

namespace DS60MUApp.DIALOG
{
    public partial class UserControl_WCRFIDSP_OperationSettings : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Defaults to 0 until a caller or UpdateStackPanelVisibility sets it; the Loaded handler
        /// passes its current value back into that method.
        /// </summary>
        public int AntennaPort { get; set; }
        public UserControl_WCRFIDSP_OperationSettings()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the combo boxes exist; they start from whatever
            // SysPm.rap holds when the control is constructed.
            UpdateUI();
        }
        private async void BTN_Read_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(cMessageBox.Show(Properties.Resources.RFIDSettingsRead, Properties.Resources.Confirm, cMessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
            {
                // The main UI stays disabled for the whole awaited read and is re-enabled below on
                // both the success and the failure path.
                SysPm.UIDisableMain();
                if(await SysPm.RDWT_OperationSettings_Read(AntennaPort))
                {
                    // On a false result UpdateUI is not called, so the controls keep the values
                    // they showed before the read.
                    UpdateUI();
                }
                else
                {
                    cMessageBox.Show(Properties.Resources.RDWTReadingFailed, Properties.Resources.Notification, cMessageBoxButton.OK);
                }
                SysPm.UIEnableMain();
            }
        }
        private async void BTN_Write_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Both the host window and the main UI are disabled, so nothing in either can be used
            // during the write and the reboot.
            System.Windows.Window window = System.Windows.Window.GetWindow(this);
            if (cMessageBox.Show(Properties.Resources.RFIDSettingsWrite, Properties.Resources.Confirm, cMessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
            {
                SysPm.UIDisableMain();
                window.IsEnabled = false;
                // The write call is given only the port, so the user's choices have to be copied
                // into SysPm.rap before it runs.
                UI2Pm();
                if (await SysPm.RDWT_OperationSettings_Write(AntennaPort))
                {
                    // Awaited so the UI stays disabled until the reboot step, which is passed a
                    // status message, has returned.
                    await SysPm.DeviceRebootExec("", true, "本体を再起動中です。", true, "");
                }
                else
                {
                    cMessageBox.Show(Properties.Resources.RFIDWritingFailed, Properties.Resources.Notification, cMessageBoxButton.OK);
                }
                // Runs after both success and failure, before the window and main UI are enabled
                // again.
                SysPm.UI4Disconnect();
                window.IsEnabled = true;
                SysPm.UIEnableMain();
            }
        }
        public void UpdateStackPanelVisibility(int antennaPort)
        {
            AntennaPort = antennaPort;
            // An exact string compare on the model name. "DS-10URW" shows the seven 92xx rows and
            // PW_10, and "DS-20URW" shows the 916–920 rows and PW_20. Any other name hides all
            // eleven rows but leaves PW_10 and PW_20 as they were.
            if(GlobalVariables.Global_SelectedModelName == "DS-10URW")
            {
                STK_916.Visibility = System.Windows.Visibility.Collapsed;
                STK_918.Visibility = System.Windows.Visibility.Collapsed;
                STK_919.Visibility = System.Windows.Visibility.Collapsed;
                STK_920.Visibility = System.Windows.Visibility.Collapsed;
                STK_9210.Visibility = System.Windows.Visibility.Visible;
                STK_9212.Visibility = System.Windows.Visibility.Visible;
                STK_9214.Visibility = System.Windows.Visibility.Visible;
                STK_9216.Visibility = System.Windows.Visibility.Visible;
                STK_9218.Visibility = System.Windows.Visibility.Visible;
                STK_9220.Visibility = System.Windows.Visibility.Visible;
                STK_9222.Visibility = System.Windows.Visibility.Visible;
                PW_10.Visibility = System.Windows.Visibility.Visible;
                PW_20.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (GlobalVariables.Global_SelectedModelName == "DS-20URW")
            {
                STK_916.Visibility = System.Windows.Visibility.Visible;
                STK_918.Visibility = System.Windows.Visibility.Visible;
                STK_919.Visibility = System.Windows.Visibility.Visible;
                STK_920.Visibility = System.Windows.Visibility.Visible;
                STK_9210.Visibility = System.Windows.Visibility.Collapsed;
                STK_9212.Visibility = System.Windows.Visibility.Collapsed;
                STK_9214.Visibility = System.Windows.Visibility.Collapsed;
                STK_9216.Visibility = System.Windows.Visibility.Collapsed;
                STK_9218.Visibility = System.Windows.Visibility.Collapsed;
                STK_9220.Visibility = System.Windows.Visibility.Collapsed;
                STK_9222.Visibility = System.Windows.Visibility.Collapsed;
                PW_10.Visibility = System.Windows.Visibility.Collapsed;
                PW_20.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                STK_916.Visibility = System.Windows.Visibility.Collapsed;
                STK_918.Visibility = System.Windows.Visibility.Collapsed;
                STK_919.Visibility = System.Windows.Visibility.Collapsed;
                STK_920.Visibility = System.Windows.Visibility.Collapsed;
                STK_9210.Visibility = System.Windows.Visibility.Collapsed;
                STK_9212.Visibility = System.Windows.Visibility.Collapsed;
                STK_9214.Visibility = System.Windows.Visibility.Collapsed;
                STK_9216.Visibility = System.Windows.Visibility.Collapsed;
                STK_9218.Visibility = System.Windows.Visibility.Collapsed;
                STK_9220.Visibility = System.Windows.Visibility.Collapsed;
                STK_9222.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        private void UpdateUI()
        {
            // Each item's Tag must be set, because it is compared as a string with the stored int.
            // For example, rwdBm10 = 20 selects the item tagged "20". If no tag matches, the
            // selection is left unchanged.
            foreach (System.Windows.Controls.ComboBoxItem item in CMB_dBm10.Items)
            {
                if (item.Tag.ToString() == SysPm.rap.rwdBm10.ToString())
                {
                    CMB_dBm10.SelectedItem = item;
                    break;
                }
            }

            foreach (System.Windows.Controls.ComboBoxItem item in CMB_dBm20.Items)
            {
                if (item.Tag.ToString() == SysPm.rap.rwdBm20.ToString())
                {
                    CMB_dBm20.SelectedItem = item;
                    break;
                }
            }
            // The boolean options go through SetComboBoxValue, which maps true and false to the
            // tags "1" and "0".
            SetComboBoxValue(CMB_916, SysPm.rap.rw916);
            SetComboBoxValue(CMB_918, SysPm.rap.rw918);
            SetComboBoxValue(CMB_919, SysPm.rap.rw919);
            SetComboBoxValue(CMB_920, SysPm.rap.rw920);
            SetComboBoxValue(CMB_9210, SysPm.rap.rw9210);
            SetComboBoxValue(CMB_9212, SysPm.rap.rw9212);
            SetComboBoxValue(CMB_9214, SysPm.rap.rw9214);
            SetComboBoxValue(CMB_9216, SysPm.rap.rw9216);
            SetComboBoxValue(CMB_9218, SysPm.rap.rw9218);
            SetComboBoxValue(CMB_9220, SysPm.rap.rw9220);
            SetComboBoxValue(CMB_9222, SysPm.rap.rw9222);
        }

        private void SetComboBoxValue(System.Windows.Controls.ComboBox comboBox, bool value)
        {
            // true looks for the item tagged "1" and false for "0". If the box has neither tag,
            // its current selection stays.
            int tagValue = value ? 1 : 0;
            var matchingItem = comboBox.Items
                .OfType<System.Windows.Controls.ComboBoxItem >()
                .FirstOrDefault(item => item.Tag.ToString() == tagValue.ToString());

            if (matchingItem != null)
            {
                comboBox.SelectedItem = matchingItem;
            }
        }
        private void UI2Pm()
        {
            Combobox2Pm(CMB_916, ref SysPm.rap.rw916);
            Combobox2Pm(CMB_918, ref SysPm.rap.rw918);
            Combobox2Pm(CMB_919, ref SysPm.rap.rw919);
            Combobox2Pm(CMB_920, ref SysPm.rap.rw920);
            Combobox2Pm(CMB_9210, ref SysPm.rap.rw9210);
            Combobox2Pm(CMB_9212, ref SysPm.rap.rw9212);
            Combobox2Pm(CMB_9214, ref SysPm.rap.rw9214);
            Combobox2Pm(CMB_9216, ref SysPm.rap.rw9216);
            Combobox2Pm(CMB_9218, ref SysPm.rap.rw9218);
            Combobox2Pm(CMB_9220, ref SysPm.rap.rw9220);
            Combobox2Pm(CMB_9222, ref SysPm.rap.rw9222);
            // Convert.ToInt32 returns 0 when SelectedValue is null, so a box with no selection
            // stores 0.
            SysPm.rap.rwdBm10 = System.Convert.ToInt32(CMB_dBm10.SelectedValue);
            SysPm.rap.rwdBm20 = System.Convert.ToInt32(CMB_dBm20.SelectedValue);
        }

        private void Combobox2Pm(System.Windows.Controls.ComboBox combobox, ref bool targetType)
        {
            // Only a selected value that parses to exactly 1 gives true. "0", "2", non-numeric
            // text and no selection all store false.
            if (combobox.SelectedValue != null && int.TryParse(combobox.SelectedValue.ToString(), out int selectedValue))
            {
                targetType = selectedValue == 1;
            }
            else
            {
                targetType = false;
            }
        }
        /// <summary>
        /// Reapplies the row visibility each time the control is loaded, so the rows follow the
        /// model that is selected at that moment.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateStackPanelVisibility(AntennaPort);
        }
    }
}
