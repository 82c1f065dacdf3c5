/*
 * Buttons that open the application's dialogs and step through its message texts. BTN1 sets
 * SysPm.rap.bcMsgBoxTextBtn from a password compare. BTN2 and BTN3 open the communication search
 * and reader settings dialogs as modal children of SysPm.mainWin. BTN4 to BTN6 show the resource
 * messages one after another with OK, yes/no and error captions.
 */
using System.Windows;

namespace DS60MUApp
{
    /// <summary>
    /// WindowsDebug.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowsDebug : Window
    {
        public WindowsDebug()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only a dialog closed with a true result is handled. Text equal to the fixed literal
        /// clears bcMsgBoxTextBtn, and any other text, including empty, sets it. Either way the
        /// entered text is then shown in a message.
        /// </summary>
        private void BTN1_Click(object sender, RoutedEventArgs e)
        {
            WindowsPasswordInput dlg = new WindowsPasswordInput();
            dlg.Owner = SysPm.mainWin;
            if (dlg.ShowDialog() == true)
            {
                string temp = dlg.pwBox1.Password;
                if (temp == "hoge")
                {
                    SysPm.rap.bcMsgBoxTextBtn = false;
                }
                else
                {
                    SysPm.rap.bcMsgBoxTextBtn = true;
                }
                cMessageBox.Show("入力されたパスワードは " + temp + " でした。");
            }
        }

        /// <summary>
        /// AntennaPort is left at its default 0, so the search covers antenna 0 only. The outcome
        /// is written to SysPm.bSchResult and SysPm.rap and is not read here.
        /// </summary>
        private void BTN2_Click(object sender, RoutedEventArgs e)
        {
            WindowsCommunicationSettingSearch dlg = new WindowsCommunicationSettingSearch();
            dlg.Owner = SysPm.mainWin;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Opened with AntennaPort 0, so the settings control it hosts is drawn for port 0, using
        /// the model name currently held in GlobalVariables.
        /// </summary>
        private void BTN3_Click(object sender, RoutedEventArgs e)
        {
            WindowsChangeRFIDReaderSettingsPrompt dlg = new WindowsChangeRFIDReaderSettingsPrompt();
            dlg.Owner = SysPm.mainWin;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Informational texts with an OK button and an empty caption, shown in the order listed.
        /// </summary>
        private void BTN4_Click(object sender, RoutedEventArgs e)
        {
            cMessageBox.Show(Properties.Resources.InitializationComplete, "", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.ConnectionStarted, "", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.RfidReaderCommunicationFound, "", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.CommunicationSettingsFound, "", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.NoCommunicationSettingsFound, "", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.OperationCanceledDueToIncorrectPassword, "", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.UpdateCompleted, "", MessageBoxButton.OK);
        }

        /// <summary>
        /// Confirmation texts, all with yes/no buttons except the second, which has yes/no/cancel.
        /// The answers returned are not used.
        /// </summary>
        private void BTN5_Click(object sender, RoutedEventArgs e)
        {
            cMessageBox.Show(Properties.Resources.ConnectionStarted, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.UnsavedCommunicationSettingsChanges, "", MessageBoxButton.YesNoCancel);
            cMessageBox.Show(Properties.Resources.SaveCommunicationSettingsConfirmation2, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.ChangesReflectOnNextBoot, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.InitialSetupCompleted, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.ToMainMenuWithNoDevice, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.ClearDeviceLogConfirmation, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.InitializeToFactoryDefaults3, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.InitializeRFIDControllerConfirmation, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.RebootDeviceConfirmation, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.RfidControllerNotConnected, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.ReconnectWithPreviousSettings, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.DiscardUnsavedChanges, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.SaveSettings, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.AbortInitialSetupConfirmation, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.RFIDReaderCommunicationInProgress, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.RfidReaderCommunicationInProgressRead, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.RfidReaderCommunicationInProgressWrite, "", MessageBoxButton.YesNo);
            cMessageBox.Show(Properties.Resources.StartUpdateConfirmation, "", MessageBoxButton.YesNo);
        }

        /// <summary>
        /// Error texts captioned エラー. The last call passes no button argument, so it uses the
        /// two-argument form of cMessageBox.Show.
        /// </summary>
        private void BTN6_Click(object sender, RoutedEventArgs e)
        {
            cMessageBox.Show(Properties.Resources.RfidControllerNotFound, "エラー", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.SelectedFileNotUsable, "エラー", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.FileSaveFailed, "エラー", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.CSVOutputFailed, "エラー", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.PasswordLengthRequirement, "エラー", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.PasswordAlphanumericRequirement, "エラー", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.PasswordMismatch, "エラー", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.ConnectionInterrupted, "エラー", MessageBoxButton.OK);
            cMessageBox.Show(Properties.Resources.BadSerialNumber, "エラー");
        }
    }
}
