/*
 * Static MessageBox-style calls that turn a button choice into a cMessageBoxButton set and pass
 * the work to CustomMessageBox. Show2 opens a modeless box and returns at once. The Show overloads
 * block on a modal box and then return what CustomMessageBox.Ret reports. Close and IsClosed pass
 * straight through to the box CustomMessageBox currently tracks.
 */
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp
{
    // WinFormの技短版
    public static class cMessageBox
    {
        /// <summary>
        /// An empty caption becomes "確認" for sets that offer a choice, and "通知" for None and OK. A
        /// null caption is kept as it is. Cancel has no case, so it falls to default and is shown
        /// as OK.
        /// </summary>
        public static void Show2(string message, string caption, cMessageBoxButton ibuttons, double FontSizeMag = 1.0)
        {
            var buttons = new cMessageBoxButton();
            // Yesボタンを含む場合、captionが未指定なら「確認」
            // 含まない場合、captionが未指定なら「通知」を表示する。
            switch (ibuttons)
            {
                case cMessageBoxButton.YesNo:
                    buttons = cMessageBoxButton.YesNo;
                    if (caption == "")
                    {
                        caption = "確認";
                    }
                    break;
                case cMessageBoxButton.OKCancel:
                    buttons = cMessageBoxButton.OKCancel;
                    if (caption == "")
                    {
                        caption = "確認";
                    }
                    break;
                case cMessageBoxButton.YesNoCancel:
                    buttons = cMessageBoxButton.YesNoCancel;
                    if (caption == "")
                    {
                        caption = "確認";
                    }
                    break;
                case cMessageBoxButton.RebootYesNoCancel:
                    buttons = cMessageBoxButton.RebootYesNoCancel;
                    if (caption == "")
                    {
                        caption = "確認";
                    }
                    break;
                case cMessageBoxButton.RebootCloseYesNoCancel:
                    buttons = cMessageBoxButton.RebootCloseYesNoCancel;
                    if (caption == "")
                    {
                        caption = "確認";
                    }
                    break;
                case cMessageBoxButton.CloseCancel:
                    buttons = cMessageBoxButton.CloseCancel;
                    if (caption == "")
                    {
                        caption = "確認";
                    }
                    break;
                case cMessageBoxButton.None:
                    buttons = cMessageBoxButton.None;
                    if (caption == "")
                    {
                        caption = "通知";
                    }
                    break;
                case cMessageBoxButton.OK:
                default:
                    buttons = cMessageBoxButton.OK;
                    if (caption == "")
                    {
                        caption = "通知";
                    }
                    break;

            }
            CustomMessageBox.ShowNoneBlock(message, caption, buttons, FontSizeMag);
          
        }

        /// <summary>
        /// Maps the four WPF button sets to their cMessageBoxButton matches, with the same
        /// empty-caption defaults as Show2. Closing without a button returns the seeded value: No
        /// for YesNo, and Cancel for OKCancel or YesNoCancel.
        /// </summary>
        public static MessageBoxResult Show(string message, string caption, MessageBoxButton ibuttons)
        {
            var buttons = new cMessageBoxButton();
            // Yesボタンを含む場合、captionが未指定なら「確認」
            // 含まない場合、captionが未指定なら「通知」を表示する。
            switch (ibuttons)
            {
                case MessageBoxButton.YesNo:
                    buttons = cMessageBoxButton.YesNo;
                    if (caption == "")
                    {
                        caption = "確認";
                    }
                    break;
                case MessageBoxButton.OKCancel:
                    buttons = cMessageBoxButton.OKCancel;
                    if (caption == "")
                    {
                        caption = "確認";
                    }
                    break;
                case MessageBoxButton.YesNoCancel:
                    buttons = cMessageBoxButton.YesNoCancel;
                    if (caption == "")
                    {
                        caption = "確認";
                    }
                    break;
                case MessageBoxButton.OK:
                default:
                    buttons = cMessageBoxButton.OK;
                    if (caption == "")
                    {
                        caption = "通知";
                    }
                    break;

            }
            CustomMessageBox.Show(message, caption, buttons);
            // This reads the shared result only after the modal Show has returned.
            return CustomMessageBox.Ret();
        }

        /// <summary>
        /// Passes every listed set through unchanged and applies no caption default. For None,
        /// CustomMessageBox adds no button and does not reseed the result, so Ret returns whatever
        /// an earlier box left.
        /// </summary>
        public static System.Windows.MessageBoxResult Show(string message, string caption, cMessageBoxButton ibuttons)
        {
            var buttons = new cMessageBoxButton();
            // パターン毎にボタン表示を分岐
            switch (ibuttons)
            {
                case cMessageBoxButton.YesNo:
                    buttons = cMessageBoxButton.YesNo;
                    break;
                case cMessageBoxButton.OKCancel:
                    buttons = cMessageBoxButton.OKCancel;
                    break;
                case cMessageBoxButton.YesNoCancel:
                    buttons = cMessageBoxButton.YesNoCancel;
                    break;
                case cMessageBoxButton.RebootYesNoCancel:
                    buttons = cMessageBoxButton.RebootYesNoCancel;
                    break;
                case cMessageBoxButton.RebootCloseYesNoCancel:
                    buttons = cMessageBoxButton.RebootCloseYesNoCancel;
                    break;
                case cMessageBoxButton.CloseCancel:
                    buttons = cMessageBoxButton.CloseCancel;
                    break;
                case cMessageBoxButton.Cancel:
                    buttons = cMessageBoxButton.Cancel;
                    break;
                case cMessageBoxButton.None:
                    buttons = cMessageBoxButton.None;
                    break;
                case cMessageBoxButton.OK:
                default:
                    buttons = cMessageBoxButton.OK;
                    break;

            }
            CustomMessageBox.Show(message, caption, buttons);
            return CustomMessageBox.Ret();
        }

        public static MessageBoxResult Show(string message)
        {
            // The empty caption becomes "通知" in the overload this calls.
            return Show(message, "", MessageBoxButton.OK);
        }
        public static MessageBoxResult Show(string message, string caption)
        {
            return Show(message, caption, MessageBoxButton.OK);
        }
        public static void Close()
        {
            CustomMessageBox.WindowClose();
        }
        /// <summary>
        /// True only when CustomMessageBox holds no box, which means Close was called or no box was
        /// ever opened. A box dismissed by its own button still counts as open.
        /// </summary>
        public static bool IsClosed()
        {
            return CustomMessageBox.IsClosed();

        }
    }
}
