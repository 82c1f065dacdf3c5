/*
 * Shows a message in a WPF window with a chosen button set, either modally through Show or
 * modelessly through ShowNoneBlock. Both entry points first close the box held in msgBoxWork, so
 * only one box is tracked at a time. The constructor sizes the window from the text before adding
 * buttons, and some button sets then override the width. Each button handler writes its choice
 * into the shared cutResult and closes the window, and Ret reads that value after a modal Show
 * returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text;

namespace DS60MUApp
{
	// WinFormの技短版
	public partial class CustomMessageBox : Window
	{
		/// <summary>
		/// Shared by every instance. SetButtons seeds it with the answer that stands when the
		/// window is closed without pressing a button, e.g. Cancel for OKCancel and No for YesNo.
		/// </summary>
		public static System.Windows.MessageBoxResult cutResult = System.Windows.MessageBoxResult.OK;
		/// <summary>
		/// Only CloseCurrent sets this back to null, so a box closed by its own button stays
		/// referenced here.
		/// </summary>
		private static CustomMessageBox msgBoxWork = null;

		/// <summary>
		/// Width is 500 when any line exceeds 42 Shift JIS bytes and 350 otherwise. Height is 400
		/// when there are more than 7 lines and 250 otherwise.
		/// </summary>
		private void SetWindowSize(string message)
		{
			bool wideWindowMode = false;
			bool longWindowMode = false;

			double textBlockWidth = TextBlockWidthHelper.GetTextWidth(MessageTextBlock);
			// 行数をカウントして設定
			string[] message_splits = message.Split('\r');


			// Shift JIS用のEncodingオブジェクトを取得
			Encoding shiftJisEncoding = Encoding.GetEncoding("shift_jis");

			// テキストを格納した文字配列recordの配列の行数が7行より大きい場合はウィンドウの縦幅を大きくする
			if (message_splits.Length > 7)
			{
				longWindowMode = true;
			}
			int MaxCnt = 0;

			for (int i = 0; i < message_splits.Length; i++)
			{
				// Lines are split on '\r', and the '\n' of a CRLF pair is stripped so it is not
				// counted. Half-width characters take one byte and full-width characters take two,
				// so 22 full-width characters give 44 bytes and select the wide window, while 42
				// half-width characters do not.
				string modifiedText = message_splits[i].Replace("\n", "");
				// テキスト文字を「shift_jis」でbyte配列に変換して最大のバイト数をカウントしておく
				byte[] btext = shiftJisEncoding.GetBytes(modifiedText);
				if (MaxCnt < btext.Length)
				{
					MaxCnt = btext.Length;
				}
			}
			// カウントした値が42バイト(≒半角42文字)超えている場合はウィンドウの横幅を大きくする
			if (MaxCnt > 42)
			{
				wideWindowMode = true;
			}
			else
			{
				wideWindowMode = false;
			}

			// ウィンドウの横幅を調整
			if (wideWindowMode)
			{
				this.Width = 500;
			}
			else
			{
				this.Width = 350;
			}

			// ウィンドウの縦幅を調整
			if (longWindowMode)
			{
				this.Height = 400;
			}
			else
			{
				this.Height = 250;
			}

		}

		/// <summary>
		/// AddButton reads this when it creates each button, so SetButtons must set it before its
		/// AddButton calls.
		/// </summary>
		int btn_width = 100;
		// ShowDialogで表示した場合のみtrue
		bool isModal = false;

		/// <summary>
		/// The box is owned by the main window only when that window exists and is visible;
		/// otherwise it centres on the screen. FontSizeMag scales the markup font size, so 1.5
		/// turns 12 into 18.
		/// </summary>
		public CustomMessageBox(string message, string caption, cMessageBoxButton buttons, double FontSizeMag = 1.0)
		{
			InitializeComponent();

			// オーナーウィンドウを設定
			if (SysPm.mainWin != null && SysPm.mainWin.IsVisible)
			{
				this.Owner = SysPm.mainWin;
			}
			else
			{
				this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
			}


			MessageTextBlock.Text = message;
			MessageTextBlock.FontSize *= FontSizeMag;

			this.Title = caption;

			// Sizing runs before SetButtons, so the width of 500 forced by the Reboot and
			// CloseCancel sets replaces the text-based width.
			SetWindowSize(message);

			// ボタンを設定
			SetButtons(buttons);
		}
		private void SetButtons(cMessageBoxButton buttons)
		{
			// This is reset each time because only the two Reboot sets use 130. A value with no
			// case here, such as None, adds no button and leaves cutResult unchanged.
			btn_width = 100;
			switch (buttons)
			{
				case cMessageBoxButton.OK:
					AddButton("OK", OkButton_Click);
					cutResult = System.Windows.MessageBoxResult.OK;
					break;
				case cMessageBoxButton.OKCancel:
					AddButton("OK", OkButton_Click);
					AddButton("キャンセル", CancelButton_Click);
					cutResult = System.Windows.MessageBoxResult.Cancel;
					break;
				case cMessageBoxButton.YesNoCancel:
					AddButton("はい", YesButton_Click);
					AddButton("いいえ", NoButton_Click);
					AddButton("キャンセル", CancelButton_Click);
					cutResult = System.Windows.MessageBoxResult.Cancel;
					break;
				case cMessageBoxButton.YesNo:
					AddButton("はい", YesButton_Click);
					AddButton("いいえ", NoButton_Click);
					cutResult = System.Windows.MessageBoxResult.No;
					break;
				case cMessageBoxButton.RebootYesNoCancel:
					btn_width = 130;
					AddButton("書き込み後再起動する ", YesButton_Click);
					AddButton("書き込み後再起動しない ", NoButton_Click);
					AddButton("キャンセル", CancelButton_Click);
					cutResult = System.Windows.MessageBoxResult.Cancel;
					this.Width = 500;
					break;
				case cMessageBoxButton.RebootCloseYesNoCancel:
					btn_width = 130;
					AddButton("再起動して終了", YesButton_Click);
					AddButton("再起動せずに終了", NoButton_Click);
					AddButton("キャンセル", CancelButton_Click);
					cutResult = System.Windows.MessageBoxResult.Cancel;
					this.Width = 500;
					break;
				case cMessageBoxButton.CloseCancel:
					AddButton("そのまま終了", OkButton_Click);
					AddButton("キャンセル", CancelButton_Click);
					cutResult = System.Windows.MessageBoxResult.Cancel;
					this.Width = 500;
					break;
				case cMessageBoxButton.Cancel:
					AddButton("キャンセル", CancelButton_Click);
					cutResult = System.Windows.MessageBoxResult.Cancel;
					break;
			}
		}

		private void AddButton(string buttonText, RoutedEventHandler clickHandler)
		{
			Button button = new Button
			{
				Content = buttonText,
				Width = btn_width,
				Height = 30,
				Margin = new Thickness(15, 0, 10, 0)
			};
			button.Click += clickHandler;
			ButtonPanel.Children.Add(button);
		}

		/// <summary>
		/// Blocks until the box closes. isModal is set before ShowDialog so that the handlers
		/// assign DialogResult.
		/// </summary>
		public static bool? Show(string message, string caption, cMessageBoxButton buttons)
		{
			// すでにOpenしているCustomMessageBoxが存在する場合、Closeする
			CloseCurrent();

			msgBoxWork = new CustomMessageBox(message, caption, buttons);
			msgBoxWork.isModal = true;
			return msgBoxWork.ShowDialog();
		}
		public static void ShowNoneBlock(string message, string caption, cMessageBoxButton buttons,double FontSizeMag)
		{
			// すでにOpenしているCustomMessageBoxが存在する場合、Closeする
			CloseCurrent();

			// 非ブロック型MessageBox
			msgBoxWork = new CustomMessageBox(message, caption, buttons, FontSizeMag);
			msgBoxWork.Show();
		}
		public static void WindowClose()
		{
			// 現在開いているCustomMessageBoxが存在する場合、Closeする
			CloseCurrent();
		}

		private static void CloseCurrent()
		{
			if (msgBoxWork != null)
			{
				// Close must run on the window's dispatcher thread. From another thread, Invoke
				// runs the lambda synchronously, so msgBoxWork is still set when the lambda reads
				// it.
				if (!msgBoxWork.Dispatcher.CheckAccess())
				{
					msgBoxWork.Dispatcher.Invoke(new Action(() =>
					{
						msgBoxWork.Close();
					}));
				}
				else
				{
					msgBoxWork.Close();
				}
				msgBoxWork = null;

			}
		}
		static public bool IsClosed()
		{
			bool Ret = false;
			if (msgBoxWork == null)
			{
				Ret = true;
			}
			return Ret;
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// Nullではない場合のみ
			if (DialogResult != null)
			{
				DialogResult = true;
			}
			cutResult = System.Windows.MessageBoxResult.OK;

			Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			// DialogResult is only set for a window opened by ShowDialog; a modeless window
			// opened by ShowNoneBlock does not accept it.
			if (isModal)
			{
				DialogResult = false;
			}
			cutResult = System.Windows.MessageBoxResult.Cancel;
			Close();
		}

		private void YesButton_Click(object sender, RoutedEventArgs e)
		{

			if (isModal)
			{
				DialogResult = true;
			}
			cutResult = System.Windows.MessageBoxResult.Yes;
			Close();
		}

		private void NoButton_Click(object sender, RoutedEventArgs e)
		{
			if (isModal)
			{
				DialogResult = false;
			}
			cutResult = System.Windows.MessageBoxResult.No;
			Close();
		}
		/// <summary>
		/// Read this right after a modal Show returns, before another box reseeds the value in
		/// SetButtons.
		/// </summary>
		public static System.Windows.MessageBoxResult Ret()
		{
			return cutResult;
		}
	}
}
