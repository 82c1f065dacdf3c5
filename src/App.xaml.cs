/*
 * Keeps the application to a single instance and then opens the main window. Application_Startup
 * tries to claim a named mutex. If another instance owns it, the method finds that instance's
 * process by name and executable path, restores and raises its main window, and shuts down.
 * Otherwise it turns command-line switches into flags for MainWindow. Application_Exit releases
 * the mutex, and OnStartup shows a notice afterwards when bCleanOpen is set.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;   //DLLImport
using System.Diagnostics;               //Process
using System.Threading;

namespace DS60MUApp
{
    public partial class App : Application
    {
        /// <summary>
        /// This flag is passed to MainWindow and checked in OnStartup. When true, a notice says
        /// that saved parameters were not loaded.
        /// </summary>
        protected bool bCleanOpen = false;
        //----------------------------------------------------
        //多重起動チェック用API
        //----------------------------------------------------
        //指定されたウィンドウを前面に表示する
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        //特定のウィンドウをどのように表示するか設定する
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        //ウィンドウがアイコン化されているかを調べる
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        //ShowWindowAsyncの呼び出し時に指定するパラメータの1つ
        //ウィンドウを元のサイズに戻して表示する
        private const int SW_RESTORE = 9;

        //Mutexオブジェクト
        private static Mutex objMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            // base.OnStartup raises the Startup event, so any subscribed startup handlers run
            // before the notice below is shown.
            base.OnStartup(e);
            if(bCleanOpen == true)
            {
                ShowCleanOpenNotice();
            }
        }
        private void ShowCleanOpenNotice()
        {
            cMessageBox.Show("Shiftキーが押されて起動しました！保存パラメータを読まずに起動しました。");

        }

        //スタートアップイベントハンドラ（多重起動チェック処理を追加）
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //Shift-JIS等のコードページを使用可能にする
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            //ミューテックスオブジェクトを作成
            objMutex = new Mutex(false, "DS60MUPCtool2025Mutex");

            //ミューテックスの初所有権を要求
            if (objMutex != null && (!objMutex.WaitOne(0, false)))
            {
                // A zero timeout makes WaitOne return false at once when another process already
                // holds the mutex, so a second instance lands here.
                Process objPrevProcess = GetPreviousProcess();

                // This is null when no other process with the same name and a readable, matching
                // path is found; this instance still exits.
                if (objPrevProcess != null)
                {
                    //メインウィンドウハンドルを取得
                    IntPtr hWnd = objPrevProcess.MainWindowHandle;

                    // MainWindowHandle is zero when the other process has no main window, so there
                    // is nothing to restore or raise.
                    if (hWnd != (IntPtr)0)
                    {
                        //ウィンドウが最小化されているか確認し、
                        //されている場合は元に戻す
                        if (IsIconic(hWnd))
                        {
                            ShowWindowAsync(hWnd, SW_RESTORE);
                        }
                        SetForegroundWindow(hWnd);
                    }
                }

                //Mutexをクローズ
                objMutex.Close();
                // Clearing the field makes Application_Exit skip ReleaseMutex and Close for a
                // mutex this instance never owned.
                objMutex = null;

                //現在のプロセスを終了
                Shutdown();

                // Returning here keeps the MainWindow below from being created while shutdown is
                // pending.
                return;
            }


            //メインウィンドウを表示する
            bool bExt = false;                  // DEBUG
            bool bLogConnect = false;           // DEBUG    
            bool bLogAll = false;               // DEBUG
            bool bLogKeepAlive = false;         // DEBUG
            if (e.Args.Length > 0)
            {
                // Each argument is matched exactly and case-sensitively. Unknown arguments are
                // ignored, and a repeated switch just sets the same flag again. For example, "-EXT
                // -DEBUG_LOG" sets bExt and bLogAll and leaves the other two false.
                foreach (String arg in e.Args)
                {
                    if (arg == "-EXT")
                    {
                        bExt = true;
                    }
                    else if (arg == "-DEBUG_CONNECT")
                    {
                        bLogConnect = true;
                    }
                    else if (arg == "-DEBUG_LOG")
                    {
                        bLogAll = true;
                    }
                    else if (arg == "-NOLOG_KEEPALIVE")
                    {
                        bLogKeepAlive = true;
                    }
               }
            }

            MainWindow win = new MainWindow(
                                         bExt,
                                         bLogConnect,
                                         bLogAll,
                                         bLogKeepAlive,
                                         bCleanOpen);
            win.Show();

        }

        /// <summary>
        /// Finds another running copy of this program: same process name, a different Id, and the
        /// same main module path compared case-insensitively. Returns the first match, or null if
        /// there is none.
        /// </summary>
        public static Process GetPreviousProcess()
        {
            Process current = Process.GetCurrentProcess();
            String psth = current.MainModule.FileName;

            //同じ名前のプロセスを取得
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                //自分自身のプロセスIDは無視する
                if (process.Id != current.Id)
                {
                    //取得したプロセスのファイルパスを取得し、
                    //指定したプロセスのファイルパスと一致するかを確認する
                    string temp;
                    try
                    {
                        // Reading another process's MainModule can throw Win32Exception, for
                        // example when access is denied. Such processes are skipped so the search
                        // continues.
                        temp = process.MainModule.FileName;
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        continue;
                    }
                    if (String.Compare(temp, psth, true) == 0)
                    {
                        //一致した場合は、そのプロセスを返す
                        return process;
                    }
                }
            }

            return null;
        }
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            //多重起動を防止するためのミューテックスを開放
            if (objMutex != null)
            {
                // The field is non-null here only when WaitOne succeeded in Application_Startup,
                // because the duplicate-instance path nulls it. The release therefore matches
                // ownership this instance holds.
                objMutex.ReleaseMutex();
                objMutex.Close();
            }

        }
    }
}
