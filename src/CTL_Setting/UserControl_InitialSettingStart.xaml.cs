/*
 * Keeps the password checkbox ticked and locked whenever an Ethernet connection type is chosen,
 * and unlocks it only once both IPv4 and IPv6 Ethernet are cleared.
 */
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Setting
{
    /// <summary>
    /// UserControl_InitialSettingStart.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_InitialSettingStart : UserControl
    {
        public UserControl_InitialSettingStart()
        {
            InitializeComponent();
        }

        #region 接続方式チェックボックス操作

        /// <summary>
        /// Ethernet選択時、パスワード設定は必須のため、チェックマークを強制させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CkBxEthernet_Checked(object sender, RoutedEventArgs e)
        {
            CkBxPW.IsChecked = true;
            CkBxPW.IsEnabled = false;
        }

        private void CkBxEthernet_Unchecked(object sender, RoutedEventArgs e)
        {
            // Both boxes are checked because either one may raise this handler; the password box
            // stays ticked and is only re-enabled.
            if ((CkBxIPv4Ethernet.IsChecked == false) && (CkBxIPv6Ethernet.IsChecked == false))
            {
                CkBxPW.IsEnabled = true;
            }
        }

        #endregion
    }
}
