/*
 * Runs a tag access test against a connected controller. It shows the operating mode, the station
 * number and the selected antenna's communication mode, checks a hex start address and a decimal
 * length, and sends framed text commands. The static validity flags set by the text handlers are
 * combined with a rule check on COMBO5 in Update_BTN_Send, which enables Send and Clear only when
 * all of them hold and the controller uses on-demand execution with automatic response. Send
 * issues command "10", waits for a "$" reply, then polls for the tag result until it arrives or
 * Clear interrupts. The static b_CommSend and b_ClearUse flags coordinate the two buttons across
 * awaits, and All_EnabledChange locks the main menu while a command runs.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DS60MUApp.CTL_Others
{
	/// <summary>
	/// UserControl_AccessTestDS8PKの相互作用ロジック
	/// </summary>
	public partial class UserControl_AccessTestDS8PK : UserControl
	{
		/// <summary>
		/// These flags are static, so every instance of this control shares them and they keep
		/// their values between loads; they start true, so a panel whose fields were never edited
		/// counts as valid.
		/// </summary>
		private static bool IsTXT71Valid = true;
		private static bool IsTXT72Valid = true;
		private static bool IsCOMBO5Valid = true;
		/// <summary>
		/// b_CommSend is true while BTN_Send_Click runs; b_ClearUse stops Send's polling loop and
		/// makes Send issue the "70" command before it finishes.
		/// </summary>
		private static bool b_CommSend = false;
		private static bool b_ClearUse = false;
		RuleManger rule;
		public UserControl_AccessTestDS8PK()
		{
			rule = new RuleManger();
			InitializeComponent();
			LBL_ModeErr.Visibility = Visibility.Hidden;
		}
		public void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			LBL_ModeErr.Visibility = Visibility.Hidden;
			// When not connected, the group box is disabled and the whole refresh of mode, station
			// number, labels and buttons is skipped.
			if (SysPm.bConnected == false)
			{
				GBX_ALL.IsEnabled = false;
				return;
			}
			else
			{
				GBX_ALL.IsEnabled = true;
			}

			EmOpeMode emOpeMode = SysPm.rap.wOpeMode;
			switch (emOpeMode)
			{
				case EmOpeMode.CompatibilityMode:
					TXT2.Text = Properties.Resources.CompatibilityMode;
					break;
				case EmOpeMode.StandardMode:
					TXT2.Text = Properties.Resources.StandardMode;
					break;
				default:
					break;
			}

			// TXT61 shows SysPm.NowStationNo, while the command frames are addressed with
			// SysPm.rap.wStationNo.
			TXT61.Text = SysPm.NowStationNo.ToString();
			SetLabels();
			// The buttons are refreshed from the stored flags, because TextChanged may not have
			// fired since the last load.
			Update_BTN_Send(IsTXT71Valid, IsTXT72Valid);
		}
		private void SetLabels()
		{
			// Returns while LBL_ModeErr is still unassigned, for example when a selection event
			// arrives before InitializeComponent has finished.
			if (LBL_ModeErr == null) { return; }

			// "1" selects the antenna 1 fields; any other value, including "0", falls through to
			// antenna 0.
			string selectedValue = COMBO5.SelectedValue.ToString();
			switch (selectedValue)
			{
				case "0":
				default:
					switch (SysPm.rap.wAnt0Mode)
					{
						case EmAntMode.MicrowaveCommunication:
							TXT62.Text = Properties.Resources.MicrowaveCommunication;
							break;
						case EmAntMode.UHFConversionCommunication:
							TXT62.Text = Properties.Resources.UHFConversionCommunication;
							break;
						case EmAntMode.UHFDirectCommunication:
							TXT62.Text = Properties.Resources.UHFDirectCommunication;
							break;
						case EmAntMode.MicrowaveUHFCombinedCommunication:
							TXT62.Text = Properties.Resources.MicrowaveUHFCombinedCommunication;
							break;
					}
					// An rbANTCN0 of 0 shows the error label; otherwise the label is shown only
					// for the combined microwave/UHF mode.
					if (SysPm.rap.rbANTCN0 == 0)
					{
						LBL_ModeErr.Visibility = Visibility.Visible;
					}
					else
					{
						if (SysPm.rap.wAnt0Mode == EmAntMode.MicrowaveUHFCombinedCommunication)	// マイクロ波通信とUHF直接通信の複合
						{
							LBL_ModeErr.Visibility = Visibility.Visible;
						}
						else
						{
							LBL_ModeErr.Visibility = Visibility.Hidden;
						}
					}

					break;
				case "1":
					switch (SysPm.rap.wAnt1Mode)
					{
						case EmAntMode.MicrowaveCommunication:
							TXT62.Text = Properties.Resources.MicrowaveCommunication;
							break;
						case EmAntMode.UHFConversionCommunication:
							TXT62.Text = Properties.Resources.UHFConversionCommunication;
							break;
						case EmAntMode.UHFDirectCommunication:
							TXT62.Text = Properties.Resources.UHFDirectCommunication;
							break;
						case EmAntMode.MicrowaveUHFCombinedCommunication:
							TXT62.Text = Properties.Resources.MicrowaveUHFCombinedCommunication;
							break;
					}
					if (SysPm.rap.rbANTCN1 == 0)
					{
						LBL_ModeErr.Visibility = Visibility.Visible;
					}
					else
					{
						if (SysPm.rap.wAnt1Mode == EmAntMode.MicrowaveUHFCombinedCommunication)	// マイクロ波通信とUHF直接通信の複合
						{
							LBL_ModeErr.Visibility = Visibility.Visible;
						}
						else
						{
							LBL_ModeErr.Visibility = Visibility.Hidden;
						}
					}
					break;
			}

			// Both branches below set LBL_ModeErr again, so its final state comes from this block.
			// The test is usable only on demand with automatic response, which matches Update_BTN_Send.
			if ((SysPm.rap.wComMeth != EmComMeth.OnDemandExecutionMethod) || (SysPm.rap.wRespMeth != EmResponseMethod.AutoResponseMethod))
			{
				// Collapsed removes the label from the layout; the notice is shown only while the
				// control is visible, so refreshing it off-screen raises no message box.
				LBL_ModeErr.Visibility = Visibility.Collapsed;
				if (IsVisible) cMessageBox.Show(Properties.Resources.IfResponseRequested2, Properties.Resources.Notification, cMessageBoxButton.OK);
			}
			else
			{
				// The label text is reset here, because the antenna 1 branch below may replace it
				// with the connected-antenna error.
				LBL_ModeErr.Content = Properties.Resources.CheckAntennaError;
				LBL_ModeErr.Visibility = Visibility.Visible;
				// アンテナ情報をチェック(情報:TXT61 or チェック:COMBO5)
				selectedValue = COMBO5.SelectedValue.ToString();
				switch (selectedValue)
				{
					case "0":
					default:
						// In this pass antenna 0 checks only rbANTCN0, so a combined-mode antenna
						// 0 that is present ends up with the label hidden.
						if (SysPm.rap.rbANTCN0 == 0)
						{
							LBL_ModeErr.Visibility = Visibility.Visible;
						}
						else
						{
							LBL_ModeErr.Visibility = Visibility.Hidden;
						}
						break;
					case "1":

						if (SysPm.rap.rbANTCN1 == 0)
						{
							LBL_ModeErr.Visibility = Visibility.Visible;
						}
						else
						{
							if (SysPm.rap.wAnt1Mode == EmAntMode.MicrowaveUHFCombinedCommunication)	// マイクロ波通信とUHF直接通信の複合
							{
								LBL_ModeErr.Content = Properties.Resources.RFIDAccessTest_ConnectedAntennaErr;
								LBL_ModeErr.Visibility = Visibility.Visible;
							}
							else
							{
								LBL_ModeErr.Visibility = Visibility.Hidden;
							}
						}
						break;
				}
			}
		}

		private void COMBO5_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The buttons refresh first, so the rule check already sees the newly selected
			// antenna.
			Update_BTN_Send(IsTXT71Valid, IsTXT72Valid);
			SetLabels();
		}

		#region Text Validation

		/// <summary>
		/// Matches any run of non-hex characters, so IsHexTextAllowed is true only when every
		/// character is 0-9, a-f or A-F; an empty string also passes.
		/// </summary>
		private static readonly Regex regexHex = new Regex("[^0-9a-fA-F]+"); //regex that matches disallowed text

		private static bool IsHexTextAllowed(string text)
		{
			return !regexHex.IsMatch(text);
		}

		private void HexPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			bool tmp = IsHexTextAllowed(e.Text);
			// Setting Handled to true drops the typed characters before they reach the text box.
			e.Handled = !tmp;
		}

		private void HexTextBoxPasting(object sender, DataObjectPastingEventArgs e)
		{
			// A paste with no string data is cancelled; a string paste is cancelled only if it
			// contains a disallowed character.
			if (e.DataObject.GetDataPresent(typeof(string)))
			{
				String text = (String)e.DataObject.GetData(typeof(String));
				if (!IsHexTextAllowed(text))
				{
					e.CancelCommand();
				}
			}
			else
			{
				e.CancelCommand();
			}
		}

		/// <summary>
		/// The decimal counterpart of regexHex, used by TXT72's input and paste handlers.
		/// </summary>
		private static readonly Regex regex09 = new Regex("[^0-9]+"); //regex that matches disallowed text

		private static bool IsNumTextAllowed(string text)
		{
			return !regex09.IsMatch(text);
		}

		private void NumPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			bool tmp = IsNumTextAllowed(e.Text);
			e.Handled = !tmp;
		}

		private void NumTextBoxPasting(object sender, DataObjectPastingEventArgs e)
		{
			if (e.DataObject.GetDataPresent(typeof(string)))
			{
				String text = (String)e.DataObject.GetData(typeof(String));
				if (!IsNumTextAllowed(text))
				{
					e.CancelCommand();
				}
			}
			else
			{
				e.CancelCommand();
			}
		}

		private void TXT71_TextChanged(object sender, TextChangedEventArgs e)
		{
			string s;
			s = (sender as TextBox).Text;
			try
			{
				// Empty text marks the field invalid, and the Length check below then skips
				// parsing.
				if (s == "")
				{
					IsTXT71Valid = false;
					InputValidation(TXT71, IsTXT71Valid);
				}
				if (s.Length > 0)
				{
					// Parsed as hexadecimal; 7551 is 0x1D7F, so "1D7F" is accepted and "1D80"
					// (7552) is rejected.
					int val10 = Convert.ToInt32(s, 16);
					if (val10 > 7551)
					{
						IsTXT71Valid = false;
						InputValidation(TXT71, IsTXT71Valid);
					}
					else
					{
						IsTXT71Valid = true;
						InputValidation(TXT71, IsTXT71Valid);
					}
				}
			}
			catch (Exception ex)
			when (ex is FormatException || ex is OverflowException)
			{
				//fail silently
				IsTXT71Valid = false;
				InputValidation(TXT71, IsTXT71Valid);
			}
		}

		private void TXT72_TextChanged(object sender, TextChangedEventArgs e)
		{
			string s;
			s = (sender as TextBox).Text;
			try
			{
				if (s == "")
				{
					IsTXT72Valid = false;
					InputValidation(TXT72, IsTXT72Valid);
				}
				if (s.Length > 0)
				{
					// The length must be 1 to 512 inclusive; for example "0" or "513" turns the
					// border red and disables Send.
					int val10 = int.Parse(s);
					if ((val10 > 512) || (val10 < 1))
					{
						IsTXT72Valid = false;
						InputValidation(TXT72, IsTXT72Valid);
					}
					else
					{
						IsTXT72Valid = true;
						InputValidation(TXT72, IsTXT72Valid);
					}
				}
			}
			catch (Exception ex)
			when (ex is FormatException || ex is OverflowException)
			{
				//fail silently
				IsTXT72Valid = false;
				InputValidation(TXT72, IsTXT72Valid);
			}
		}

		private void InputValidation(TextBox textBox, bool flg)
		{
			var bc = (Color) ColorConverter.ConvertFromString("#FF0000");
			if (flg)
			{
				// ClearValue restores the border from the style rather than setting a fixed
				// colour.
				textBox.ClearValue(Control.BorderBrushProperty);
			}
			else
			{
				textBox.BorderBrush = new SolidColorBrush(bc);
			}

			// Each check ends in a button refresh that combines this field's new flag with the
			// other field's stored flag.
			Update_BTN_Send(IsTXT71Valid, IsTXT72Valid);
		}

		private void Update_BTN_Send(bool flg1, bool flg2)
		{
			// While disconnected the buttons are left as they are.
			if (SysPm.bConnected)
			{
				// The selected antenna value is checked under the "TagAccessTest" key, and the
				// result is stored in the static IsCOMBO5Valid.
				IsCOMBO5Valid = rule.Validate("TagAccessTest", COMBO5.SelectedValue.ToString());

				if (flg1 & flg2 & IsCOMBO5Valid)
				{
					if ((SysPm.rap.wComMeth == EmComMeth.OnDemandExecutionMethod) && (SysPm.rap.wRespMeth == EmResponseMethod.AutoResponseMethod))
					{
						BTN_Send.IsEnabled = true;
						BTN_Clear.IsEnabled = true;
					}
					else
					{
						BTN_Send.IsEnabled = false;
						BTN_Clear.IsEnabled = false;
					}
				}
				else
				{
					BTN_Send.IsEnabled = false;
					BTN_Clear.IsEnabled = false;
				}
			}
		}
		#endregion
		private async void BTN_Clear_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,TagAccessTest Reset Button Click");
			// A controller connected through USB is refused before any frame is built.
			if (SysPm.rap.rbPS == EmPS.PS_USB)
			{
				cMessageBox.Show(Properties.Resources.ErrorMess_PS_USB, Properties.Resources.Error);
				return;
			}
			// Setting this flag first lets a running Send loop see it within about 50 ms; if a
			// Send is active, no frame is sent here, because Send sends the clear command itself.
			b_ClearUse = true;
			if (!b_CommSend)
			{
				All_EnabledChange(false);
				TXT8.Clear();
				#region コマンド送信
				// ***書き換え時はここから***
				string Command;
				// Example: station 10 and antenna "1" give "::A1?70", then the checksum over
				// characters from index 3, then CR; "X" adds no padding, so stations above 15 give
				// two hex digits.
				Command = "::" + SysPm.rap.wStationNo.ToString("X") + COMBO5.SelectedValue.ToString() + "?";
				Command += "70"; // コマンド
				String str = DS60MUComm.Communication.CalculateSumCheck(Command, 3, Command.Length);
				Command += str.ToUpper();
				Command += "\r"; // CR
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");
				TXT8.Text = Command;
				byte[] Res = await DS60MUComm.Communication.Comm_Access_Contoroller(enc.GetBytes(Command), 3000, false);
				// A reply of one byte or less is treated as a timeout, and the timeout message is
				// appended.
				if (Res.Length > 1)
				{
					// 要求
					string RetCommand;
					RetCommand = enc.GetString(Res);
					// コマンドを表示
					TXT8.Text += enc.GetString(Res);
				}
				else
				{
					TXT8.Text += Properties.Resources.CommRessNGTimeOut;
				}
				# endregion
				// This path resets b_ClearUse only when no Send is active; otherwise Send resets
				// it.
				All_EnabledChange(true);
				b_ClearUse = false;
			}
		}

		private async void BTN_Send_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,TagAccessTest Send Button Click");
			// Start address plus length is checked against 7552 before anything is sent.
			if (ParametersValidate() == false) // アクセス範囲外 ※(IDメモリ空き容量＋Startアドレス)
			{
				cMessageBox.Show(Properties.Resources.AddressErr, Properties.Resources.Error, MessageBoxButton.OK);
				return;
			}
			if (SysPm.rap.rbPS == EmPS.PS_USB)
			{
				cMessageBox.Show(Properties.Resources.ErrorMess_PS_USB, Properties.Resources.Error);
				return;
			}
			All_EnabledChange(false);
			// Clear stays enabled during the send so the user can interrupt the wait for the tag
			// result.
			BTN_Clear.IsEnabled = true;
			b_CommSend = true;

			// ハードウェアでの入力エラー防止の為
			if (string.IsNullOrEmpty(TXT71.Text)) TXT71.Text = "0";
			if (string.IsNullOrEmpty(TXT72.Text)) TXT72.Text = "1";

			TXT8.Clear();
			// ***書き換え時はここから***
			string Command;
			Command = "::" + SysPm.rap.wStationNo.ToString("X") + COMBO5.SelectedValue.ToString() + "?";
			Command += "10"; // コマンド
			Command += "**0";
			int ival = Convert.ToInt32(TXT71.Text, 16);
			string wk71 = ival.ToString("X04");
			ival = int.Parse(TXT72.Text);
			string wk72 = ival.ToString("X04");
			// Example: start "1A" and length 16 give "001A" and "0010", so the frame body reads
			// "10**0001A0010H" before the checksum.
			Command = Command + wk71 + wk72 + "H"; // 開始アドレス（先頭［４桁 R/W下位2Byte+Lメモリ下位2Byte］) + 設定値
			String str = DS60MUComm.Communication.CalculateSumCheck(Command, 3, Command.Length);
			Command += str.ToUpper();
			Command += "\r"; // CR
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");
			TXT8.Text = Command;
			byte[] Res = await DS60MUComm.Communication.Comm_Access_Contoroller(enc.GetBytes(Command), 3000, true);
			string str_response = "";
			if (Res.Length > 1)
			{
				// 要求
				string RetCommand = System.Text.Encoding.GetEncoding("shift_jis").GetString(Res);

				// 1.2.2 仕様変更による追加
				if (RetCommand.Substring(4, 1) == "$")
				{
					// 応答ＯＫの場合
					while (true)
					{
						// The loop ends when the port closes, when queue 1 holds data (one reply
						// is then read with a 10 s wait), or when Clear sets b_ClearUse, checking
						// every 50 ms.
						if (DS60MUComm.Communication.IS_Comm_Opened() == false)
						{
							break;
						}
						// キューにデータが積まれているか確認
						if (DS60MUComm.Communication.IsQueueData(1) == true)
						{
							// キューにデータがある場合
							Res = await DS60MUComm.Communication.RecieveWait30D(10000);
							str_response = enc.GetString(Res);
							// ログ処理
							if (null != Res)
							{
								var sfl = SysPm.NowIF.ToString();
								// The reply's last character, the CR, is dropped from the log
								// line.
								SysPm.log.WriteLine("R," + sfl + " : " + str_response.Substring(0, str_response.Length - 1));
							}
							// コマンドを表示
							TXT8.Text += str_response;
							break; // 永久ループから抜ける
						}
						await System.Threading.Tasks.Task.Delay(50);
						if (b_ClearUse)
						{
							break;
						}
					}
				}
				else
				{
					// 応答ＯＫ以外の場合
					str_response = RetCommand;
				}
			}
			else
			{
				TXT8.Text += Properties.Resources.CommRessNGTimeOut;
			}
			// N/A応答の場合 or Clear処理が入った場合 or Send?で応答タイムアウトした場合
			if (str_response.Length > 5)
			{
				// A "%" at the fifth character forces the clear command; so does any response of
				// five characters or fewer, including the empty string left after a timeout, a
				// closed port or a Clear interruption.
				if (str_response.Substring(4, 1) == "%")
				{
					b_ClearUse = true;
				}
			}
			else
			{
				b_ClearUse = true;
			}

			if (b_ClearUse)
			{
				// The clear frame is sent after a short pause; its reply is received but not
				// shown.
				await System.Threading.Tasks.Task.Delay(5);
				Command = "::" + SysPm.rap.wStationNo.ToString("X") + COMBO5.SelectedValue.ToString() + "?";
				Command += "70"; // コマンド
				str = DS60MUComm.Communication.CalculateSumCheck(Command, 3, Command.Length);
				Command += str.ToUpper();
				Command += "\r"; // CR
				enc = System.Text.Encoding.GetEncoding("shift_jis");
				Res = await DS60MUComm.Communication.Comm_Access_Contoroller(enc.GetBytes(Command), 3000, false);
				b_ClearUse = false;
			}
			// Both flags are back to false here, so a later Clear sends its own frame again.
			b_CommSend = false;
			All_EnabledChange(true);
		}
		#region Start_Add
		private bool ParametersValidate()
		{
			// For example, start 0x1D00 (7424) plus length 128 equals 7552 and passes; length 129
			// fails.
			int val71 = Convert.ToInt32(TXT71.Text, 16);
			int val72 = int.Parse(TXT72.Text);

			if ((val71 + val72) > 7552)
			{
				return false;
			}
			return true;
		}
		#endregion
		/// <summary>
		/// Locks or unlocks the main menu tabs, the connect button and this panel's inputs
		/// together; enabling sets Send and Clear to true directly, without calling
		/// Update_BTN_Send.
		/// </summary>
		private void All_EnabledChange(bool b_enable)
		{
			SysPm.mainWin.page_MainMenu.Tab_AntennaSettings.IsEnabled = b_enable;							// Antennaタブ
			SysPm.mainWin.page_MainMenu.Tab_ShowStatus.IsEnabled = b_enable;								// Status表示タブ
			SysPm.mainWin.page_MainMenu.Tab_HostCommSettings.IsEnabled = b_enable;							// システム設定
			SysPm.mainWin.page_MainMenu.Tab_Log.IsEnabled = b_enable;										// Logタブ
			SysPm.mainWin.page_MainMenu.Tab_Others.IsEnabled = b_enable;									// Othersタブ
			SysPm.mainWin.page_MainMenu.Tab_OtherSettings.IsEnabled = b_enable;								// Other Settingsタブ
			SysPm.mainWin.page_MainMenu.tabservice.IsEnabled = b_enable;
			SysPm.mainWin.page_MainMenu.BTN_ShowConnectMenu.IsEnabled = b_enable;
			SysPm.mainWin.page_MainMenu.Tab_PG.IsEnabled = b_enable;
			COMBO5.IsEnabled = b_enable;
			TXT71.IsEnabled = b_enable;
			TXT72.IsEnabled = b_enable;
			BTN_Send.IsEnabled = b_enable;
			BTN_Clear.IsEnabled = b_enable;
		}
	}
}
