/*
 * Reads all settings from the device into the UI, or writes the UI values to the device with the
 * TRGRUN code, and after either one copies SysPm.ap into SysPm.bkap.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Setting
{
	public partial class UserControl_TRGRUNActivate : UserControl
	{
		public UserControl_TRGRUNActivate()
		{
			InitializeComponent();
		}

		private async void buttonRead_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,The read button was pressed to retrieve the IOSetting settings from the device.");

			// 機器と接続してデータを読み出し
			string rcv_byte = await SysPm.ReadSettingFromDevice(true, EmRDC.ALL, "");
			// A result of one character or less returns here, leaving the UI and the saved copy
			// unchanged.
			if (rcv_byte.Length <= 1)
				return;

			// The loading flag is set only while Pm2UI_Main copies the values into the UI.
			UserControl_StandardSettings.SetLoadingChangeFlag(true);
			SysPm.Pm2UI_Main(); // Format2 → UI

			UserControl_StandardSettings.SetLoadingChangeFlag(false);

			SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap); // 退避場所に保存しておく（更新通知用）
		}

		private async void buttonWrite_Click(object sender, RoutedEventArgs e)
		{
			SysPm.UI2pm_MainOther(); // UI → Format2

			SysPm.log.WriteLine("E,The IOSetting settings were written to the device after pressing the write button.");
			// 機器と接続してデータを書き込み
			await SysPm.WriteSettingToDevice(true, EmWRC.TRGRUN, "", "");
			SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap); // 退避場所に保存しておく（更新通知用）
		}
	}
}
