/*
 * Lets the user choose the RFID reader model, and keeps Global_SelectedModelName and the embedded
 * operation-settings control in step with that choice. The constructor preselects the combo item
 * whose Tag matches the stored name. A new selection writes its Tag back and redraws the control
 * for AntennaPort, which Window_Loaded also hands to the control.
 */
using System.Windows;
using System.Windows.Controls;
using static DS60MUApp.DIALOG.UserControl_WCRFIDSP_OperationSettings;

namespace DS60MUApp
{
    /// <summary>
    /// WindowsChangeRFIDReaderSettingsPrompt.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowsChangeRFIDReaderSettingsPrompt : Window
    {
        /// <summary>
        /// The caller must set this before the window loads, because Window_Loaded copies it into
        /// the settings control.
        /// </summary>
        public int AntennaPort = 0;

        public WindowsChangeRFIDReaderSettingsPrompt()
        {
            InitializeComponent();

            //RFIDリーダ種別初期化
            foreach (ComboBoxItem item in COMBO1.Items)
            {
                // Tags are compared as strings. If no item matches, the loop ends with COMBO1
                // having no selection.
                if (item.Tag.ToString() == GlobalVariables.Global_SelectedModelName.ToString())
                {
                    // TagがGlobalVariables.Global_SelectedModelNameと同じアイテムを見つけたら選択状態に設定する
                    COMBO1.SelectedItem = item;
                    break;
                }
                else { COMBO1.SelectedItem = null; }
            }
        }

        private void COMBO1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 選んだ機種を保存してから再描画する（再描画と読み書きはこの機種を見る）
            if (COMBO1.SelectedItem != null) { GlobalVariables.Global_SelectedModelName = ((ComboBoxItem)COMBO1.SelectedItem).Tag.ToString(); }
            //オペレーション設定ダイアログを再描画
            if (UserControl_WCRFIDSP_OperationSettings != null) { UserControl_WCRFIDSP_OperationSettings.UpdateStackPanelVisibility(AntennaPort); }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UserControl_WCRFIDSP_OperationSettings.AntennaPort = AntennaPort;
        }

        /// <summary>
        /// Closes with no further step, because the model choice is stored as soon as it is
        /// selected.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
