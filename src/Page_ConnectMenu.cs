/*
 * Connection menu page with two buttons: one returns to the main menu through SysPm.OpenMainMenu,
 * and the other saves the connection settings. Saving moves the screen values into SysPm.ap with
 * UI2pm_Connect and writes ap with WriteAppInfoXMLData.
 */
using DS60MUApp.Properties;
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp
{
    /// <summary>
    /// Interaction logic for Page_ConnectMenu.xaml
    /// </summary>
    public partial class Page_ConnectMenu : Page
    {
        //コンストラクタ.
        public Page_ConnectMenu()
        {
            InitializeComponent();
        }
        /// <summary>
        /// "メインメニューへ"ボタンイベントハンドラ。"メインメニュー"ページに遷移する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTN_ShowMainMenu_Click(object sender, RoutedEventArgs e)
        {
            SysPm.OpenMainMenu();
        }
        /// <summary>
        /// "設定を保存"ボタンイベントハンドラ。接続画面の設定を保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTN_SaveParam_Click(object sender, RoutedEventArgs e)
        {
            //画面データ移行
            SysPm.UI2pm_Connect();

            // The same sequence as the main menu's save button, except that UI2pm_Connect gathers
            // the values. orig is replaced with a copy of ap only after a successful write.
            if (SysPm.WriteAppInfoXMLData(SysPm.ap) == true)
            {
                cMessageBox.Show(DS60MUApp.Properties.Resources.SaveParamSuccess);

                //差異確認用
                SysPm.PmDeepCopy(SysPm.ap, ref SysPm.orig);
            }
            else
            {
                cMessageBox.Show(DS60MUApp.Properties.Resources.SaveParamFailed);
            }
        }
    }
}
