/*
 * Reads and writes a device's serial number from a WPF user control. On load, the whole group box
 * is disabled unless SysPm reports a connection; otherwise a serial number held in SysPm is shown.
 * Typing and pasting into the product number box accept only digits and uppercase letters. The
 * read button fetches the setting from the device, and the write button checks the 8-character
 * format before sending it and reporting the outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace DS60MUApp;
/// <summary>
/// UserControl_Service.xaml の相互作用ロジック
/// </summary>
public partial class UserControl_Service : UserControl
{
    /// <summary>
    /// Matches any run of characters other than digits and uppercase A–Z, so a match means the text
    /// is rejected.
    /// </summary>
    private static readonly Regex regex = new(@"[^0-9A-Z]+");

    public UserControl_Service() {
        InitializeComponent();
    }

    public void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e) {
        if (!SysPm.bConnected) {
            this.GBX_ALL.IsEnabled = false;
            return;
        }

        this.GBX_ALL.IsEnabled = true;
        TXTread.Text = SysPm.rap.rbSER;
    }
    private static bool IsProductNumTextAllowed(string text) {
        return !regex.IsMatch(text);
    }

    private void ProductNumPreviewTextInput(object sender, TextCompositionEventArgs e) {
        // Setting Handled discards the typed text when it holds any disallowed character, such as
        // a lowercase "a".
        e.Handled = regex.IsMatch(e.Text);
    }

    /// <summary>
    /// A paste is cancelled if its data is not a string, or if the string holds any disallowed
    /// character.
    /// </summary>
    private void ProductNumTextBoxPasting(object sender, DataObjectPastingEventArgs e) {
        if (e.DataObject.GetDataPresent(typeof(string)))
        {
            if (!IsProductNumTextAllowed((string)e.DataObject.GetData(typeof(string))))
            {
                e.CancelCommand();
            }
        }
        else
        {
            e.CancelCommand();
        }
    }

    private async void BTNread_Click(object sender, RoutedEventArgs e) {
        SysPm.log.WriteLine("E,The read button was pressed to retrieve the Serial number setting from the device.");
        // A result of length 0 or 1 counts as a failed read and leaves the box unchanged.
        if ((await SysPm.ReadSettingFromDevice(true, EmRDC.SER, "")).Length <= 1) {
            return;
        }
        this.TXTread.Text = SysPm.ap.rbSER;
    }

    private async void BTNwrite_Click(object sender, RoutedEventArgs e) {
        SysPm.log.WriteLine("E,The Serial number setting were written to the device after pressing the write button.");

        bool r = true;

        string SERN = this.TXTwrite.Text;
        if (SERN.Length != 8) {
            r = false;
        }

        // Example: "25A1234X" passes. "24A1234X" fails because the first two digits are below 25,
        // and "25A1234Z" fails because the last character must be a digit, X or Y.
        if (r) {
            string t = SERN.Substring(0, 2);
            if (!Regex.IsMatch(t, "^[0-9]+$")) {
                r = false;
            }
            else {
                if (int.Parse(t) < 25) {
                    r = false;
                }
            }

            t = SERN.Substring(2, 1);
            if (!Regex.IsMatch(t, "^[0-9A-Z]+$")) {
                r = false;
            }

            t = SERN.Substring(3, 4);
            if (!Regex.IsMatch(t, "^[0-9]+$")) {
                r = false;
            }


            t = SERN.Substring(7, 1);
            if (!Regex.IsMatch(t, "^[0-9XY]+$")) {
                r = false;
            }
        }
        if (!r) {
            cMessageBox.Show(DS60MUApp.Properties.Resources.BadSerialNumber, DS60MUApp.Properties.Resources.Error);
            return;
        }

        // Only a return value of 0 counts as a successful write.
        if (await SysPm.Com_SerialNoWrite(SERN) == 0)
            cMessageBox.Show(DS60MUApp.Properties.Resources.WriteToDeviceCompletedNoReboot);
        else
            cMessageBox.Show(DS60MUApp.Properties.Resources.UnableToWrite, DS60MUApp.Properties.Resources.Error);
    }
}
