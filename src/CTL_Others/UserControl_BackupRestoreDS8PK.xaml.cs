/*
 * Backs up a range of tag memory into a text file and writes such a file back to the tag, both
 * through the controller in blocks of 512 units (two characters each). The hex start box and the
 * decimal size box are filtered as text is typed or pasted and checked on each change. Their
 * results, and a rule check on the antenna choice, live in static flags that UpdateBTN combines to
 * enable the backup and file-select buttons. Backup runs GetBackupDS8PK, which fills NumStart,
 * AllNums and strBackupData, and then BackupDS8PK_Save writes those to disk. Restore needs
 * BTN_FileSelect_Click to run RestoreDS8PK_Read first, which fills the Rs fields and
 * strRestoreData that RestoreExec sends. Both transfers return 0 for success, -1 for failure and
 * -2 for cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DS60MUApp.CTL_Others
{
	public partial class UserControl_BackupRestoreDS8PK : UserControl
	{
		/// <summary>
		/// Allowed means the text holds no character outside 0-9, a-f and A-F, so an empty string
		/// is allowed.
		/// </summary>
		private static bool IsHexTextAllowed(string text)
		{
			return !UserControl_BackupRestoreDS8PK.regexHex.IsMatch(text);
		}

		private void HexPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Setting Handled to true drops the typed text, so a keystroke with any non-hex
			// character never reaches the box.
			e.Handled = UserControl_BackupRestoreDS8PK.regexHex.IsMatch(e.Text);
		}

		private void HexTextBoxPasting(object sender, DataObjectPastingEventArgs e)
		{
			// A paste is cancelled if it carries no string at all, and also if its string holds a
			// non-hex character.
			if (e.DataObject.GetDataPresent(typeof(string)))
			{
				if (!UserControl_BackupRestoreDS8PK.IsHexTextAllowed((string)e.DataObject.GetData(typeof(string))))
				{
					e.CancelCommand();
					return;
				}
			}
			else
			{
				e.CancelCommand();
			}
		}

		public UserControl_BackupRestoreDS8PK()
		{
			this.InitializeComponent();
			this.LBL_ModeErr.Visibility = Visibility.Hidden;
		}

		public void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			this.LBL_ModeErr.Visibility = Visibility.Hidden;
			// A new rule manager is made on each load, and CheckAntenna relies on it.
			this.Rule = new RuleManger();
			// Without a connection the whole group is disabled and no antenna check runs.
			if (!SysPm.bConnected)
			{
				this.GBX_ALL.IsEnabled = false;
				return;
			}
			this.GBX_ALL.IsEnabled = true;
			// Restore is enabled again after a reload only if the last chosen file was read
			// correctly.
			this.BTN_RESTORE.IsEnabled = this.b_CorrectFileSelected;
			this.UpdateBTN(UserControl_BackupRestoreDS8PK.IsTXT5Valid, UserControl_BackupRestoreDS8PK.IsTXT6Valid);
			this.CheckAntenna();
		}

		private void CheckAntenna()
		{
			// Returns early when the label does not exist yet.
			if (this.LBL_ModeErr == null)
			{
				return;
			}
			// The rule check runs before the mode test below, so IsCBX1Valid is updated even when
			// that test returns early.
			UserControl_BackupRestoreDS8PK.IsCBX1Valid = this.Rule.Validate("TagBackupRestore", this.CBX1.SelectedValue.ToString());
			// When the command method is not on-demand or the response method is not automatic, the antenna checks are skipped. A notice
			// is shown only if the control is visible.
			if (SysPm.rap.wComMeth != EmComMeth.OnDemandExecutionMethod || SysPm.rap.wRespMeth != EmResponseMethod.AutoResponseMethod)
			{
				this.LBL_ModeErr.Visibility = Visibility.Collapsed;
				if (base.IsVisible)
				{
					cMessageBox.Show(Properties.Resources.IfResponseRequested1, Properties.Resources.Notification, cMessageBoxButton.OK);
				}
				return;
			}
			this.LBL_ModeErr.Visibility = Visibility.Visible;
			this.LBL_ModeErr.Content = Properties.Resources.BackupRestoreDS8PK_ConnectedAntennaErr;
			// Value "1" checks the ...1 antenna fields, and any other value checks the ...0
			// fields. No connection or a UHF connection shows CheckAntennaError, the combined mode
			// shows BackupRestoreDS8PK_ConnectedAntennaErr, and any other case hides the label.
			// The label is only a notice: it changes neither IsCBX1Valid nor the buttons.
			string b = this.CBX1.SelectedValue.ToString();
			if (b != null && b == "1")
			{
				if (SysPm.rap.rbANTCN1 == EmANTCN.NoConnection || SysPm.rap.rbANTCN1 == EmANTCN.UHF)
				{
					this.LBL_ModeErr.Content = Properties.Resources.CheckAntennaError;
					this.LBL_ModeErr.Visibility = Visibility.Visible;
					return;
				}
				if (SysPm.rap.wAnt1Mode == EmAntMode.MicrowaveUHFCombinedCommunication)
				{
					this.LBL_ModeErr.Content = Properties.Resources.BackupRestoreDS8PK_ConnectedAntennaErr;
					this.LBL_ModeErr.Visibility = Visibility.Visible;
					return;
				}
				this.LBL_ModeErr.Visibility = Visibility.Hidden;
				return;
			}
			else
			{
				if (SysPm.rap.rbANTCN0 == EmANTCN.NoConnection || SysPm.rap.rbANTCN0 == EmANTCN.UHF)
				{
					this.LBL_ModeErr.Content = Properties.Resources.CheckAntennaError;
					this.LBL_ModeErr.Visibility = Visibility.Visible;
					return;
				}
				if (SysPm.rap.wAnt0Mode == EmAntMode.MicrowaveUHFCombinedCommunication)
				{
					this.LBL_ModeErr.Content = Properties.Resources.BackupRestoreDS8PK_ConnectedAntennaErr;
					this.LBL_ModeErr.Visibility = Visibility.Visible;
					return;
				}
				this.LBL_ModeErr.Visibility = Visibility.Hidden;
				return;
			}
		}

		private void CBX1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Ignores selection changes raised before initialization has ended.
			if (!SysPm.bAllInitEnd)
			{
				return;
			}
			this.CheckAntenna();
			this.UpdateBTN(UserControl_BackupRestoreDS8PK.IsTXT5Valid, UserControl_BackupRestoreDS8PK.IsTXT6Valid);
		}

		private void TXT5_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!SysPm.bAllInitEnd)
			{
				return;
			}
			string text = (sender as TextBox).Text;
			try
			{
				// Empty text is invalid, and the length test below skips it. Other text is read as
				// hex: 1D7F (7551) is the highest start accepted, and 1D80 is rejected. Text that
				// is not hex, or has more than eight hex digits, lands in the catch.
				if (text == "")
				{
					UserControl_BackupRestoreDS8PK.IsTXT5Valid = false;
					this.InputValidation(this.TXT5, UserControl_BackupRestoreDS8PK.IsTXT5Valid);
				}
				if (text.Length > 0)
				{
					if (Convert.ToInt32(text, 16) > 7551)
					{
						UserControl_BackupRestoreDS8PK.IsTXT5Valid = false;
						this.InputValidation(this.TXT5, UserControl_BackupRestoreDS8PK.IsTXT5Valid);
					}
					else
					{
						UserControl_BackupRestoreDS8PK.IsTXT5Valid = true;
						this.InputValidation(this.TXT5, UserControl_BackupRestoreDS8PK.IsTXT5Valid);
					}
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException)
			{
				UserControl_BackupRestoreDS8PK.IsTXT5Valid = false;
				this.InputValidation(this.TXT5, UserControl_BackupRestoreDS8PK.IsTXT5Valid);
			}
		}

		/// <summary>
		/// Same test as IsHexTextAllowed, but only the digits 0-9 are allowed.
		/// </summary>
		private static bool IsNumTextAllowed(string text)
		{
			return !UserControl_BackupRestoreDS8PK.regex09.IsMatch(text);
		}

		private void NumPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			bool flag = UserControl_BackupRestoreDS8PK.IsNumTextAllowed(e.Text);
			e.Handled = !flag;
		}

		private void NumTextBoxPasting(object sender, DataObjectPastingEventArgs e)
		{
			if (e.DataObject.GetDataPresent(typeof(string)))
			{
				if (!UserControl_BackupRestoreDS8PK.IsNumTextAllowed((string)e.DataObject.GetData(typeof(string))))
				{
					e.CancelCommand();
					return;
				}
			}
			else
			{
				e.CancelCommand();
			}
		}

		private void TXT6_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!SysPm.bAllInitEnd)
			{
				return;
			}
			string text = (sender as TextBox).Text;
			try
			{
				if (text == "")
				{
					UserControl_BackupRestoreDS8PK.IsTXT6Valid = false;
					this.InputValidation(this.TXT6, UserControl_BackupRestoreDS8PK.IsTXT6Valid);
				}
				if (text.Length > 0)
				{
					// Size is read as decimal and accepted from 1 to 7552. Start 0 with size 7552
					// ends at 7551 (0x1D7F), the highest start TXT5 accepts.
					int size = int.Parse(text);
					if (size > 7552 || size < 1)
					{
						UserControl_BackupRestoreDS8PK.IsTXT6Valid = false;
						this.InputValidation(this.TXT6, UserControl_BackupRestoreDS8PK.IsTXT6Valid);
					}
					else
					{
						UserControl_BackupRestoreDS8PK.IsTXT6Valid = true;
						this.InputValidation(this.TXT6, UserControl_BackupRestoreDS8PK.IsTXT6Valid);
					}
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException)
			{
				UserControl_BackupRestoreDS8PK.IsTXT6Valid = false;
				this.InputValidation(this.TXT6, UserControl_BackupRestoreDS8PK.IsTXT6Valid);
			}
		}

		private void InputValidation(TextBox textBox, bool flg)
		{
			// Invalid input gets a red border. Valid input clears the local value, so the style's
			// border comes back. Every call then re-evaluates the buttons.
			Color c = (Color)ColorConverter.ConvertFromString("#FF0000");
			if (flg)
			{
				textBox.ClearValue(Control.BorderBrushProperty);
			}
			else
			{
				textBox.BorderBrush = new SolidColorBrush(c);
			}
			this.UpdateBTN(UserControl_BackupRestoreDS8PK.IsTXT5Valid, UserControl_BackupRestoreDS8PK.IsTXT6Valid);
		}

		private void UpdateBTN(bool flg1, bool flg2)
		{
			// Both buttons need all three flags. The flags are static, so a change made in one
			// instance of this control counts in every instance.
			if (flg1 && flg2 && UserControl_BackupRestoreDS8PK.IsCBX1Valid)
			{
				this.BTN_FileSelect.IsEnabled = true;
				this.BTN_BACKUP.IsEnabled = true;
				return;
			}
			this.BTN_FileSelect.IsEnabled = false;
			this.BTN_BACKUP.IsEnabled = false;
		}

		private async void BTN_BACKUP_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,TagBackupButton Click");
			// A unit on USB power is refused before any dialog opens.
			if (SysPm.rap.rbPS == EmPS.PS_USB)
			{
				cMessageBox.Show(Properties.Resources.ErrorMess_PS_USB, Properties.Resources.Error);
				SysPm.log.WriteLine("E,TagBackup canceled for USB Power");
			}
			else
			{
				Microsoft.Win32.SaveFileDialog sf = new Microsoft.Win32.SaveFileDialog();
				sf.Filter = "タグバックアップファイル (*.tbk)|*.tbk|全てのファイル (*.*)|*.*";
				sf.FileName = this.default_backup_tag_filename;
				string lastDir = SysPm.LastSaveDirectory;
				if (Directory.Exists(lastDir))
				{
					sf.InitialDirectory = lastDir;
				}
				else
				{
					sf.InitialDirectory = SysPm.DefaultDirectory;
				}
				if (sf.ShowDialog().GetValueOrDefault())
				{
					this.str_SaveFile = sf.FileName;
					SysPm.LastSaveDirectory = Path.GetDirectoryName(this.str_SaveFile);
				}
				else
				{
					SysPm.log.WriteLine("E,TagBackup canceled because of the file name");
					return;
				}
				if (!string.IsNullOrEmpty(this.str_SaveFile))
				{
					// Maintenance UI is disabled only while talking to the device; the save to
					// disk runs afterwards on a worker thread.
					SysPm.UIDisableMaintenance();
					int ret = await this.GetBackupDS8PK();
					SysPm.UIEnableMaintenance();
					if (ret == 0)
					{
						SysPm.log.WriteLine("E,TagBackup Communication Success");
						// Save runs only after a clean read. A -2 from the read goes straight to
						// the Canceled log, and a -1 to the failed log, without writing a file.
						ret = await Task.Run<int>(() => this.BackupDS8PK_Save());
					}
					if (ret == -1)
					{
						SysPm.log.WriteLine("E,TagBackup Save failed");
					}
					else if (ret == -2)
					{
						SysPm.log.WriteLine("E,TagBackup Save Calceled");
					}
					else
					{
						SysPm.log.WriteLine("E,TagBackup Save Success");
					}
					// Whatever the outcome, the restore selection is cleared and restore is
					// disabled, so a file must be chosen again.
					this.TXT_SelectedFile.Text = "";
					this.TXT_RS_SIZE.Text = "";
					this.TXT_RS_START.Text = "";
					this.BTN_RESTORE.IsEnabled = false;
					this.b_CorrectFileSelected = false;
					// The pause lets late replies arrive before the receive queue is cleared.
					await Task.Delay(500);
					DS60MUComm.Communication.ClearQueue30D();
				}
			}
		}

		private async Task<int> GetBackupDS8PK()
		{
			int ret = -1;
			// Empty boxes default to start 0 and size 1, and the boxes are updated to show these
			// values.
			if (string.IsNullOrEmpty(this.TXT5.Text))
			{
				this.TXT5.Text = "0";
			}
			if (string.IsNullOrEmpty(this.TXT6.Text))
			{
				this.TXT6.Text = "1";
			}
			this.NumStart = Convert.ToInt32(this.TXT5.Text, 16);
			this.AllNums = int.Parse(this.TXT6.Text);
			// Number of 512-unit blocks, rounded up: size 1200 gives 2 + 1 = 3 blocks.
			int AllCounts = this.AllNums / 512 + ((this.AllNums % 512 != 0) ? 1 : 0);
			// At two characters per unit, the largest size, 7552, needs 15104 bytes, which fits in
			// 16000.
			byte[] AllByteData = new byte[16000];
			int iRecord = 0;
			Encoding enc = Encoding.GetEncoding("shift_jis");
			DS60MUComm.Communication.ProgWin = new DS60MUComm.ProgsBar();
			DS60MUComm.Communication.ProgWin.SetLabel(Properties.Resources.BackupComment, Properties.Resources.UpdatingComment3, null);
			int i_ProgMax = AllCounts;
			int i_ProgCnt = 1;
			DS60MUComm.Communication.ProgWin.Show();
			string command = "";
			string sumCheck = "";
			for (int icount = 0; icount < AllCounts; icount++)
			{
				try
				{
					// Read command: "::", the station number in hex, the selected antenna value,
					// "?", "10", "**0", a 4-digit hex address and size, and "H". A sum check
					// computed from index 3 and a carriage return follow. Start 0x100 with size
					// 1200 gives blocks at 0100, 0300 and 0500, with sizes 0200, 0200 and 00B0
					// (176).
					command = "::" + SysPm.rap.wStationNo.ToString("X") + this.CBX1.SelectedValue.ToString() + "?";
					command += "10";
					command += "**0";
					int address = this.NumStart + icount * 512;
					int blockSize = (icount == AllCounts - 1) ? ((this.AllNums % 512 != 0) ? (this.AllNums % 512) : 512) : 512;
					string addressHex = address.ToString("X04");
					string sizeHex = blockSize.ToString("X04");
					command = command + addressHex + sizeHex + "H";
					sumCheck = DS60MUComm.Communication.CalculateSumCheck(command, 3, command.Length);
					command += sumCheck.ToUpper();
					command += "\r";
					byte[] response = await DS60MUComm.Communication.Comm_Access_Contoroller(enc.GetBytes(command), 3000, true);
					// A reply longer than one byte counts as accepted. The data reply is then
					// polled for every 50 ms until it arrives, the link closes, or the progress
					// window is cancelled.
					if (response.Length > 1)
					{
						for (;;)
						{
							if (!DS60MUComm.Communication.IS_Comm_Opened())
							{
								ret = -1;
								break;
							}
							if (DS60MUComm.Communication.IsQueueData(1))
							{
								response = await DS60MUComm.Communication.RecieveWait30D(10000);
								if (response != null)
								{
									string responseText = Encoding.GetEncoding("shift_jis").GetString(response);
									string interfaceName = SysPm.NowIF.ToString();
									SysPm.log.WriteLine(string.Concat(new string[]
									{
										"R,",
										interfaceName,
										" : ",
										responseText.Substring(0, responseText.Length - 1)
									}));
								}
								// Byte 37 is '%' in ASCII; a '%' at position 4 is treated as an
								// error reply.
								if (response.Length > 4 && response[4] == 37)
								{
									SysPm.log.WriteLine("D,% Error response");
									ret = -1;
									break;
								}
								// The blockSize*2 data characters are copied from offset 19 and
								// appended at iRecord. For a 512 block the reply must be at least
								// 18 + 1024 + 3 = 1045 bytes.
								if (response.Length >= 18 + blockSize * 2 + 3)
								{
									Array.Copy(response, 19, AllByteData, iRecord, blockSize * 2);
									iRecord += blockSize * 2;
									ret = 0;
									break;
								}
								ret = -1;
								break;
							}
							await Task.Delay(50);
							if (!DS60MUComm.Communication.ProgWin.IsVisible && DS60MUComm.ProgsBar.GetCancelClicked())
							{
								ret = -2;
								break;
							}
						}
					}
					else
					{
						ret = -1;
					}
					// A failed block ends the read, while -2 falls through to the cancel check
					// below.
					if (ret == -1)
					{
						break;
					}
				}
				catch (Exception ex)
				{
					ret = -1;
					SysPm.log.WriteLine("D,BackUpDS8PK Recive " + ex.Message);
					break;
				}
				DS60MUComm.ProgsBar progWin = DS60MUComm.Communication.ProgWin;
				int progCount = i_ProgCnt;
				i_ProgCnt = progCount + 1;
				progWin.UpdateLabel(progCount, i_ProgMax);
				if (!DS60MUComm.Communication.ProgWin.IsVisible && DS60MUComm.ProgsBar.GetCancelClicked())
				{
					SysPm.log.WriteLine("D,BackUpDS8PK Cancel");
					ret = -2;
					break;
				}
				await Task.Delay(10);
			}
			try
			{
				// Only a full success turns the collected characters into strBackupData, which
				// BackupDS8PK_Save reads.
				if (ret == 0)
				{
					byte[] backupBytes = new byte[iRecord];
					Array.Copy(AllByteData, backupBytes, iRecord);
					this.strBackupData = enc.GetString(backupBytes);
				}
			}
			catch (Exception ex2)
			{
				ret = -1;
				SysPm.log.WriteLine("D,BackUpDS8PK Byte to String " + ex2.Message);
			}
			DS60MUComm.Communication.ProgWin.Close();
			await Task.Delay(100);
			// The "70" command is sent after every read attempt, whatever the result.
			command = "::" + SysPm.rap.wStationNo.ToString("X") + this.CBX1.SelectedValue.ToString() + "?";
			command += "70";
			sumCheck = DS60MUComm.Communication.CalculateSumCheck(command, 3, command.Length);
			command += sumCheck.ToUpper();
			command += "\r";
			enc = Encoding.GetEncoding("shift_jis");
			await DS60MUComm.Communication.Comm_Access_Contoroller(enc.GetBytes(command), 3000, false);
			// A cancel (-2) shows no message.
			if (ret == 0)
			{
				cMessageBox.Show(Properties.Resources.BackupCompleted);
			}
			else if (ret == -1)
			{
				cMessageBox.Show(Properties.Resources.BackupFailed);
			}
			return ret;
		}

		private int BackupDS8PK_Save()
		{
			string file = this.str_SaveFile;
			int ret = -1;
			// Writes UTF-8 with a byte order mark, which is the same encoding RestoreDS8PK_Read
			// opens files with.
			Encoding enc = new UTF8Encoding(true);
			int result;
			try
			{
				using (StreamWriter sw = new StreamWriter(file, false, enc))
				{
					try
					{
						// RestoreDS8PK_Read finds the "backup": [ line and then expects the brace,
						// address, size and data lines in this order, one per line. Both this
						// order and the line breaks must stay. The address is written in hex and
						// the size in decimal.
						sw.WriteLine("{");
						sw.WriteLine("\t\"backup\": [");
						sw.WriteLine("\t\t{");
						string s = "\"address\":\"";
						sw.WriteLine("\t\t" + s + this.NumStart.ToString("X") + "\",");
						s = "\"size\":\"";
						sw.WriteLine("\t\t" + s + this.AllNums.ToString() + "\",");
						s = "\"data\":\"";
						sw.WriteLine("\t\t" + s + this.strBackupData + "\"");
						sw.WriteLine("\t\t}");
						sw.WriteLine("\t]");
						sw.WriteLine("}");
						ret = 0;
					}
					catch (Exception ex)
					{
						// A failed write is logged and the partial file is deleted if possible; a
						// failed delete is ignored.
						SysPm.log.WriteLine("D,BackupDS8pK_Save( " + file + " ) " + ex.Message);
						try
						{
							File.Delete(file);
						}
						catch
						{
						}
						ret = -1;
					}
				}
				result = ret;
			}
			catch
			{
				// Failing to open or create the file also returns -1.
				result = -1;
			}
			return result;
		}

		private async void BTN_RESTORE_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,TagRestoreButton Click");
			if (SysPm.rap.rbPS == EmPS.PS_USB)
			{
				cMessageBox.Show(Properties.Resources.ErrorMess_PS_USB, Properties.Resources.Error);
				SysPm.log.WriteLine("E,TagRestore canceled for USB Power");
			}
			else
			{
				int num = -1;
				// Restore runs only when a file read has supplied data.
				if (this.strRestoreData != "")
				{
					SysPm.UIDisableMaintenance();
					num = await this.RestoreExec();
					SysPm.UIEnableMaintenance();
					if (num == 0)
					{
						cMessageBox.Show(Properties.Resources.RestoreFinished);
						SysPm.log.WriteLine("E,TagRestore Success");
					}
					else if (num == -1)
					{
						cMessageBox.Show(Properties.Resources.RestoreFailed);
						SysPm.log.WriteLine("E,TagRestore Failed");
					}
					else
					{
						SysPm.log.WriteLine("E,TagRestore Canceled");
					}
					await Task.Delay(500);
					DS60MUComm.Communication.ClearQueue30D();
				}
			}
		}

		private async Task<int> RestoreExec()
		{
			int ret = -1;
			// Same 512-unit blocking as the backup, but driven by RsAllNums.
			int AllCounts = this.RsAllNums / 512 + ((this.RsAllNums % 512 != 0) ? 1 : 0);
			int iRecord = 0;
			Encoding enc = Encoding.GetEncoding("shift_jis");
			DS60MUComm.Communication.ProgWin = new DS60MUComm.ProgsBar();
			DS60MUComm.Communication.ProgWin.SetLabel(Properties.Resources.RestoreComment, Properties.Resources.UpdatingComment3, null);
			int i_ProgMax = AllCounts;
			int i_ProgCnt = 1;
			DS60MUComm.Communication.ProgWin.Show();
			bool b_Reset = false;
			string command = "";
			string sumCheck = "";
			for (int icount = 0; icount < AllCounts; icount++)
			{
				try
				{
					// Write command: built like the read command but with "20", and with the
					// block's data characters appended after "H".
					command = "::" + SysPm.rap.wStationNo.ToString("X") + this.CBX1.SelectedValue.ToString() + "?";
					command += "20";
					command += "**0";
					int address = this.RsNumStart + icount * 512;
					int blockSize = (icount == AllCounts - 1) ? ((this.RsAllNums % 512 != 0) ? (this.RsAllNums % 512) : 512) : 512;
					string addressHex = address.ToString("X04");
					string sizeHex = blockSize.ToString("X04");
					command = command + addressHex + sizeHex + "H";
					string blockData;
					// Block icount starts at character icount*1024. With size 1200, the third
					// block takes 176*2 = 352 characters from index 2048.
					if (icount == AllCounts - 1)
					{
						blockData = this.strRestoreData.Substring(icount * 1024, ((this.RsAllNums % 512 != 0) ? (this.RsAllNums % 512) : 512) * 2);
					}
					else
					{
						blockData = this.strRestoreData.Substring(icount * 1024, 1024);
					}
					command += blockData;
					sumCheck = DS60MUComm.Communication.CalculateSumCheck(command, 3, command.Length);
					command += sumCheck.ToUpper();
					command += "\r";
					byte[] response = await DS60MUComm.Communication.Comm_Access_Contoroller(enc.GetBytes(command), 3000, true);
					// Polls every 100 ms. A '%' reply or a cancel inside this loop sets b_Reset,
					// so that the 70 command is sent afterwards.
					if (response.Length > 1)
					{
						for (;;)
						{
							if (!DS60MUComm.Communication.IS_Comm_Opened())
							{
								ret = -1;
								break;
							}
							if (DS60MUComm.Communication.IsQueueData(1))
							{
								response = await DS60MUComm.Communication.RecieveWait30D(10000);
								if (response != null)
								{
									string responseText = Encoding.GetEncoding("shift_jis").GetString(response);
									string interfaceName = SysPm.NowIF.ToString();
									SysPm.log.WriteLine(string.Concat(new string[]
									{
										"R,",
										interfaceName,
										" : ",
										responseText.Substring(0, responseText.Length - 1)
									}));
								}
								if (response.Length > 4 && response[4] == 37)
								{
									SysPm.log.WriteLine("D,% Error response");
									b_Reset = true;
									ret = -1;
									break;
								}
								// Any reply of at least 21 bytes counts as success for the block.
								if (response.Length >= 21)
								{
									iRecord += response.Length - 18 - 3;
									ret = 0;
									break;
								}
								ret = -1;
								break;
							}
							await Task.Delay(100);
							if (!DS60MUComm.Communication.ProgWin.IsVisible && DS60MUComm.ProgsBar.GetCancelClicked())
							{
								b_Reset = true;
								ret = -2;
								break;
							}
						}
					}
					else
					{
						ret = -1;
						break;
					}
				}
				catch (Exception ex)
				{
					ret = -1;
					SysPm.log.WriteLine("D,RestoreDS8PK Send " + ex.Message);
					break;
				}
				if (ret == -1)
				{
					break;
				}
				DS60MUComm.ProgsBar progWin = DS60MUComm.Communication.ProgWin;
				int progCount = i_ProgCnt;
				i_ProgCnt = progCount + 1;
				progWin.UpdateLabel(progCount, i_ProgMax);
				// A cancel noticed here, between blocks, returns -2 without setting b_Reset, so no
				// 70 command is sent.
				if (!DS60MUComm.Communication.ProgWin.IsVisible && DS60MUComm.ProgsBar.GetCancelClicked())
				{
					SysPm.log.WriteLine("D,RestoreDS8PK Cancel");
					ret = -2;
					break;
				}
				if (b_Reset)
				{
					break;
				}
				await Task.Delay(50);
			}
			DS60MUComm.Communication.ProgWin.Close();
			// The 70 command is sent only after a '%' reply or a cancel inside the poll loop.
			if (b_Reset)
			{
				await Task.Delay(5);
				command = "::" + SysPm.rap.wStationNo.ToString("X") + this.CBX1.SelectedValue.ToString() + "?";
				command += "70";
				sumCheck = DS60MUComm.Communication.CalculateSumCheck(command, 3, command.Length);
				command += sumCheck.ToUpper();
				command += "\r";
				enc = Encoding.GetEncoding("shift_jis");
				await DS60MUComm.Communication.Comm_Access_Contoroller(enc.GetBytes(command), 3000, false);
			}
			return ret;
		}

		private void LBL_Ant0Err_TextChanged(object sender, TextChangedEventArgs e)
		{
		}

		private int RestoreDS8PK_Read()
		{
			bool notFound = false;
			int result = 0;
			// Previous results are cleared first, so a failed read leaves start and size at 0 and
			// no data. With no data, BTN_RESTORE_Click does nothing.
			this.RsNumStart = 0;
			this.RsAllNums = 0;
			this.strRestoreData = "";
			string line = "";
			Encoding enc = new UTF8Encoding(true);
			try
			{
				using (StreamReader sr = new StreamReader(this.str_RestoreTagFile, enc))
				{
					try
					{
						notFound = true;
						while ((line = sr.ReadLine()) != null)
						{
							// Every line before the first one containing "backup": [ is skipped,
							// and a file without such a line is rejected.
							if (line.IndexOf("\"backup\": [", StringComparison.OrdinalIgnoreCase) != -1)
							{
								SysPm.log.WriteLine("D, Found " + line);
								notFound = false;
								break;
							}
						}
						if (notFound)
						{
							SysPm.log.WriteLine("D," + Properties.Resources.NoBackupFile);
							result = -1;
						}
						else
						{
							// The first read skips the opening brace line, and the second read is
							// the address line. Tabs, quotes and commas are stripped before
							// splitting on ':'. For example, "address":"100", becomes address:100,
							// which gives RsNumStart 0x100 = 256.
							line = sr.ReadLine();
							line = sr.ReadLine();
							line = line.Replace("\t", "");
							line = line.Replace("\"", "");
							line = line.Replace(",", "");
							if (line.IndexOf(":", StringComparison.OrdinalIgnoreCase) == -1)
							{
								SysPm.log.WriteLine("D,address " + Properties.Resources.Error_FileNotToUse);
								result = -1;
							}
							else
							{
								string[] addressParts = line.Split(new char[]
								{
									':'
								});
								if (addressParts[0] != "address")
								{
									SysPm.log.WriteLine("D,address " + Properties.Resources.Error_FileNotToUse);
									result = -1;
								}
								else
								{
									this.RsNumStart = Convert.ToInt32(addressParts[1], 16);
									line = sr.ReadLine();
									line = line.Replace("\t", "");
									line = line.Replace("\"", "");
									line = line.Replace(",", "");
									if (line.IndexOf(":", StringComparison.OrdinalIgnoreCase) == -1)
									{
										SysPm.log.WriteLine("D,size " + Properties.Resources.Error_FileNotToUse);
										result = -1;
									}
									else
									{
										string[] sizeParts = line.Split(new char[]
										{
											':'
										});
										if (sizeParts[0] != "size")
										{
											SysPm.log.WriteLine("D,size " + Properties.Resources.Error_FileNotToUse);
											result = -1;
										}
										else
										{
											// Size is read as decimal, which is how the backup
											// writes it.
											this.RsAllNums = Convert.ToInt32(sizeParts[1]);
											line = sr.ReadLine();
											line = line.Replace("\t", "");
											line = line.Replace("\"", "");
											line = line.Replace(",", "");
											if (line.IndexOf(":", StringComparison.OrdinalIgnoreCase) == -1)
											{
												SysPm.log.WriteLine("D,data " + Properties.Resources.Error_FileNotToUse);
												result = -1;
											}
											else
											{
												string[] dataParts = line.Split(new char[]
												{
													':'
												});
												if (dataParts[0] != "data")
												{
													SysPm.log.WriteLine("D,data " + Properties.Resources.Error_FileNotToUse);
													result = -1;
												}
												else
												{
													this.strRestoreData = dataParts[1];
												}
											}
										}
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						// If the file ends early, ReadLine returns null and Replace throws. That,
						// or a number that does not parse, ends up here and returns -1.
						SysPm.log.WriteLine("E,RestoreDS8pK_Read( " + this.str_RestoreTagFile + " ) " + ex.Message);
						result = -1;
					}
				}
			}
			catch (Exception ex2)
			{
				SysPm.log.WriteLine("E,RestoreDS8pK_Read( " + this.str_RestoreTagFile + " ) " + ex2.Message);
				result = -1;
			}
			return result;
		}

		private async void BTN_FileSelect_Click(object sender, RoutedEventArgs e)
		{
			// Start and size are cleared at once, and restore is enabled only if the chosen file
			// reads correctly.
			string str_SelectedFile = "";
			this.TXT_RS_START.Text = "";
			this.TXT_RS_SIZE.Text = "";
			Microsoft.Win32.OpenFileDialog of = new Microsoft.Win32.OpenFileDialog();
			of.Filter = "タグバックアップファイル (*.tbk)|*.tbk|全てのファイル (*.*)|*.*";
			string lastDir = SysPm.LastSelectDirectory;
			if (Directory.Exists(lastDir))
			{
				of.InitialDirectory = lastDir;
			}
			else
			{
				of.InitialDirectory = SysPm.DefaultDirectory;
			}
			if (of.ShowDialog().GetValueOrDefault())
			{
				str_SelectedFile = of.FileName;
				SysPm.LastSelectDirectory = Path.GetDirectoryName(str_SelectedFile);
			}
			else
			{
				SysPm.log.WriteLine("D,FileSelect Cancel");
			}
			if (!string.IsNullOrEmpty(str_SelectedFile) && File.Exists(str_SelectedFile))
			{
				this.Last_File_name = str_SelectedFile;
				this.str_RestoreTagFile = (this.TXT_SelectedFile.Text = str_SelectedFile);
				// Reading runs on a worker thread, and the fields it fills are shown only after it
				// returns 0.
				if (await Task.Run<int>(() => this.RestoreDS8PK_Read()) == 0)
				{
					this.TXT_RS_START.Text = this.RsNumStart.ToString("X");
					this.TXT_RS_SIZE.Text = this.RsAllNums.ToString();
					this.BTN_RESTORE.IsEnabled = true;
					this.b_CorrectFileSelected = true;
				}
				else
				{
					cMessageBox.Show(Properties.Resources.SelectedFileNotUsable, Properties.Resources.Error);
					this.BTN_RESTORE.IsEnabled = false;
					this.b_CorrectFileSelected = false;
				}
			}
		}

		/// <summary>
		/// Matches one or more characters that are not hex digits.
		/// </summary>
		private static readonly Regex regexHex = new Regex("[^0-9a-fA-F]+");

		private string default_backup_tag_filename = "DS-8PK_backup.tbk";

		private string Last_File_name = "";

		/// <summary>
		/// Set when the last chosen file read correctly; UserControl_Loaded uses it to enable
		/// restore again.
		/// </summary>
		private bool b_CorrectFileSelected;

		private string str_SaveFile = "";

		private string strRestoreData = "";

		private RuleManger Rule;

		/// <summary>
		/// Start and size of the last backup, set by GetBackupDS8PK and written out by
		/// BackupDS8PK_Save.
		/// </summary>
		private int NumStart;

		private int AllNums;

		private string strBackupData;

		private string str_RestoreTagFile;

		/// <summary>
		/// Start and size read from the restore file and used by RestoreExec.
		/// </summary>
		private int RsNumStart;

		private int RsAllNums;

		/// <summary>
		/// Static, so every instance shares these results. They start true until a change event
		/// says otherwise.
		/// </summary>
		private static bool IsTXT5Valid = true;

		private static bool IsTXT6Valid = true;

		private static bool IsCBX1Valid = true;

		/// <summary>
		/// Matches one or more characters that are not digits.
		/// </summary>
		private static readonly Regex regex09 = new Regex("[^0-9]+");
	}
}
