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
            // SysPm handles the move to the main menu, so this page keeps none of that logic.
            SysPm.OpenMainMenu();
        }
    }
}
