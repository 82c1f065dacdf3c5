/*
 * Shows the serial connection settings kept in SysPm.rap for antenna port 0 or 1: data bits,
 * parity, stop bits, baud rate, station, 422 wires, termination resistance and response method.
 * Pm2UI_RDWT_ConnectionSettings copies one port's values into comboBox2 through comboBox9, and
 * UI2Pm_RDWT_ConnectionSettings converts the selections back into the same port's fields. The
 * constructor and the Read button both load the port named by AntennaPort.
 */
namespace DS60MUApp.DIALOG
{
    public partial class UserControl_WCRFIDSP_ConnectionSettings : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Field initializers run before the constructor body, and callers can only set this
        /// afterward, so the initial load in the constructor always uses port 0.
        /// </summary>
        public int AntennaPort = 0;
        public UserControl_WCRFIDSP_ConnectionSettings()
        {
            InitializeComponent();
            Pm2UI_RDWT_ConnectionSettings(AntennaPort);
        }

        private void Read_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reloads the boxes from SysPm.rap only; no device access happens here.
            Pm2UI_RDWT_ConnectionSettings(AntennaPort);
        }

        private void Write_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Both Tag and obj are unboxed as int, so each must hold a boxed int. The first matching
        /// item is selected and the loop stops there. If nothing matches, the selection is left as
        /// it was.
        /// </summary>
        private void PmToUI(System.Windows.Controls.ComboBox comboBox, object obj)
        {
            foreach (System.Windows.Controls.ComboBoxItem comboBoxItem in comboBox.Items)
            {
                if ((int)comboBoxItem.Tag == (int)obj)
                {
                    comboBoxItem.IsSelected = true;
                    comboBox.SelectedItem = comboBoxItem;
                    return;
                }
            }
        }

        private void UIToPm(System.Windows.Controls.ComboBox comboBox, object obj)
        {
            if (comboBox.SelectedItem is System.Windows.Controls.ComboBoxItem comboBoxItem)
            {
                obj = System.Convert.ToInt32(comboBoxItem.Tag);
            }
        }
        private void Pm2UI_RDWT_ConnectionSettings(int antennaPort)
        {
            // A port other than 0 or 1 changes no box.
            if (antennaPort == 0)
            {
                // Enum values are cast to int so they can be compared with each box's numeric
                // selected values.
                comboBox2.SelectedValue = (int)SysPm.rap.wDataBitsAnt0;
                comboBox3.SelectedValue = (int)SysPm.rap.wParityAnt0;
                comboBox4.SelectedValue = (int)SysPm.rap.wStopBitsAnt0;
                comboBox5.SelectedValue = (int)SysPm.rap.wBaudRateAnt0;
                // The station is shown as two uppercase hex digits, so comboBox6 holds strings.
                // For example, station 10 becomes "0A".
                comboBox6.SelectedValue = SysPm.rap.wStationAnt0.ToString("X2");
                comboBox7.SelectedValue = (int)SysPm.rap.wWires422Ant0;
                comboBox8.SelectedValue = (int)SysPm.rap.wTRAnt0;
                comboBox9.SelectedValue = (int)SysPm.rap.wResMethAnt0;
            }
            else if (antennaPort == 1)
            {
                comboBox2.SelectedValue = (int)SysPm.rap.wDataBitsAnt1;
                comboBox3.SelectedValue = (int)SysPm.rap.wParityAnt1;
                comboBox4.SelectedValue = (int)SysPm.rap.wStopBitsAnt1;
                comboBox5.SelectedValue = (int)SysPm.rap.wBaudRateAnt1;
                comboBox6.SelectedValue = SysPm.rap.wStationAnt1.ToString("X2");
                comboBox7.SelectedValue = (int)SysPm.rap.wWires422Ant1;
                comboBox8.SelectedValue = (int)SysPm.rap.wTRAnt1;
                comboBox9.SelectedValue = (int)SysPm.rap.wResMethAnt1;
            }
        }
        private void UI2Pm_RDWT_ConnectionSettings(int antenna)
        {
            if (antenna == 0)
            {
                // Each selection is converted to int and cast to the enum type. There is no range
                // check, so any integer is accepted as an enum value.
                SysPm.rap.wDataBitsAnt0 = (EmDataBits)System.Convert.ToInt32(comboBox2.SelectedValue);
                SysPm.rap.wParityAnt0 = (System.IO.Ports.Parity)System.Convert.ToInt32(comboBox3.SelectedValue);
                SysPm.rap.wStopBitsAnt0 = (System.IO.Ports.StopBits)System.Convert.ToInt32(comboBox4.SelectedValue);
                SysPm.rap.wBaudRateAnt0 = (EmBaudRate)System.Convert.ToInt32(comboBox5.SelectedValue);
                // The station text is parsed as base 16, so "0A" becomes 10. comboBox6 must have a
                // selection, because ToString is called on its value.
                SysPm.rap.wStationAnt0 = System.Convert.ToInt32(comboBox6.SelectedValue.ToString(), 16);
                SysPm.rap.wWires422Ant0 = (Em422Wires)System.Convert.ToInt32(comboBox7.SelectedValue);
                SysPm.rap.wTRAnt0 = (EmTerminationResistance)System.Convert.ToInt32(comboBox8.SelectedValue);
                SysPm.rap.wResMethAnt0 = (EmResponseMethod)System.Convert.ToInt32(comboBox9.SelectedValue);
            }
            else if (antenna == 1)
            {
                SysPm.rap.wDataBitsAnt1 = (EmDataBits)System.Convert.ToInt32(comboBox2.SelectedValue);
                SysPm.rap.wParityAnt1 = (System.IO.Ports.Parity)System.Convert.ToInt32(comboBox3.SelectedValue);
                SysPm.rap.wStopBitsAnt1 = (System.IO.Ports.StopBits)System.Convert.ToInt32(comboBox4.SelectedValue);
                SysPm.rap.wBaudRateAnt1 = (EmBaudRate)System.Convert.ToInt32(comboBox5.SelectedValue);
                SysPm.rap.wStationAnt1 = System.Convert.ToInt32(comboBox6.SelectedValue.ToString(), 16);
                SysPm.rap.wWires422Ant1 = (Em422Wires)System.Convert.ToInt32(comboBox7.SelectedValue);
                SysPm.rap.wTRAnt1 = (EmTerminationResistance)System.Convert.ToInt32(comboBox8.SelectedValue);
                SysPm.rap.wResMethAnt1 = (EmResponseMethod)System.Convert.ToInt32(comboBox9.SelectedValue);
            }
        }
    }
}
