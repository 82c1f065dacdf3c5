/*
 * Fills the RS-422 panel's COM-port combo box from SysPm when the panel is constructed and again
 * on each Loaded. The shared sComNo422 setting is passed by ref, so the call can read or update
 * it. On load, the baud-rate box falls back to "9600" if nothing is selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;

namespace DS60MUApp
{
    namespace CTL_ConnectMenu
    {
        /// <summary>
        /// UserControl_ConnectRS422.xaml の相互作用ロジック
        /// </summary>
        public partial class UserControl_ConnectRS422 : System.Windows.Controls.UserControl
        {
            public UserControl_ConnectRS422()
            {
                InitializeComponent();
                SysPm.SetCOMComboBox(ref this.comboBox1, ref SysPm.ap.sComNo422);
            }

            private void UserControl_Loaded(object sender, RoutedEventArgs e)
            {
                // The default is applied only when nothing is selected, so an earlier choice
                // survives reloads.
                if (comboBox5.SelectedValue == null)
                {
                    comboBox5.SelectedValue = "9600";
                }
                SetCOMComboBox();
            }
            //描画画面を表示するときに COM 設定
            public void SetCOMComboBox()
            {
                SysPm.SetCOMComboBox(ref this.comboBox1, ref SysPm.ap.sComNo422);
            }
        }
    }
}
