/*
 * Runs a WPF panel that builds a command frame from a chosen command and fields typed in a chosen
 * radix, sends it to the controller and shows the reply. Each field's change handler validates the
 * field, colours its border and decides whether Send and Clear are enabled, using four validity
 * flags plus antenna and compatibility state. Sending turns the fields into fixed-width hex, joins
 * them in the order the command code needs, appends a sum check and a carriage return, then runs a
 * receive loop that may repeat the frame or follow it with a code 70 frame. Static b_Sending and
 * b_ResetButtonPusshed coordinate that loop with the Clear button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DS60MUApp.Properties;
using DS60MUComm;

namespace DS60MUApp
{
    /// <summary>
    /// UserControl_PG.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_PG : UserControl
    {
        /// <summary>
        /// Set true by the send path while its exchange runs, and read as a shared signal.
        /// Access_Controller polls for follow-up frames only while it is true.
        /// Access_Controller_Sub clears it on a '%' reply. The Clear handler sends its own code 70
        /// frame only when it is false. Being static, one value is shared by every instance of this
        /// panel.
        /// </summary>
        public static bool b_Sending = false;
        /// <summary>
        /// Raised by the Clear handler to end the polling wait inside Access_Controller. That loop
        /// then marks the exchange to close with a code 70 frame and sets this back to false. The
        /// Clear handler also clears it after sending its own frame.
        /// </summary>
        public static bool b_ResetButtonPusshed = false;

        /// <summary>
        /// Values parsed from the attribute dialog's SelectedValue. Any tag value above 0 adds 3 to
        /// the attribute digit sent in most frames, and a tag value of exactly 2 also turns on
        /// continuous sending. The ID value is added to that digit and, when above 0, makes the
        /// frame carry the eight-digit ID code.
        /// </summary>
        int i_zokusei_tag;          //属性選択
        int i_zokusei_ID;           //属性選択
        /// <summary>
        /// Combo indexes the attribute dialog last returned. They are kept apart from the parsed
        /// values above so the dialog reopens with the same selection; an index need not equal its
        /// value.
        /// </summary>
        int i_zokusei_tag_tmp;      //属性選択のテンポラリ
        int i_zokusei_ID_tmp;       //属性選択のテンポラリ
        /// <summary>
        /// Index of the dialog's ID code radix combo: 0 is HEX, 1 is DEC and 2 is OCT. The switch
        /// in BTN_Zokusei_Click uses it to restore the dialog's radix and maximum length.
        /// </summary>
        int i_zokusei_ConvID;        //IDコード変換方法
        /// <summary>
        /// Copied from the selected command entry. When true, the ID selection is reset to 0 on
        /// command change and the dialog's ID combo is locked at index 0, so frames for that
        /// command never carry an ID code.
        /// </summary>
        Boolean b_OnlyIDCodeNothing;    //IDコードなしコマンド
        /// <summary>
        /// ID code held as eight uppercase hex digits whatever radix it was typed in. It is
        /// appended to frames only when i_zokusei_ID is above 0.
        /// </summary>
        string str_zokusei_IDcode;      //属性IDコード設定
        /// <summary>
        /// Text exactly as typed in the attribute dialog. It is put back into the dialog on
        /// reopening, so the user sees their own radix and digits rather than the hex form.
        /// </summary>
        string str_zokusei_IDcode_back; //ユーザーが入力した文字列

        /// <summary>
        /// Radix each box was last shown in. The radix combo handlers parse the box in this stored
        /// radix, re-render it in the newly selected one and then store the new radix here. If this
        /// drifted from what is on screen, the digits would be read in the wrong base.
        /// </summary>
        string str_ConvAddress_before = "HEX";      //アドレスのテンポラリ
        string str_ConvBytesCount_before = "HEX";   //バイト数のテンポラリ
        string str_ConvSendAddress_before = "HEX";  //送信アドレスのテンポラリ
        /// <summary>
        /// Byte values of the write data as last normalised by TXT_WriteData_Leave. When converting
        /// away from ANK, characters shown as □ take their value back from this array by position,
        /// so bytes that ANK cannot display survive a round trip.
        /// </summary>
        int[] WriteData_preValue;                   //書込データの値
        /// <summary>
        /// Radix the write data text is currently written in. CMB_ConvWriteData_SelectionChanged
        /// reads it to split the old text into bytes before re-rendering it.
        /// </summary>
        string WriteData_preForm = "HEX";           //書込データのテンポラリ
        /// <summary>
        /// Radix the code 22 ID box is currently written in. It is used the same way as the
        /// trackers above when that box's radix combo changes.
        /// </summary>
        string str_ConvID_previous = "HEX";              //IDコードのテンポラリ
        string str_ConvData_before = "HEX";

        /// <summary>
        /// When true, Access_Controller sends the same frame again after each reply instead of
        /// leaving. It is set only when the attribute tag value is 2. Clear, a closed port, or a
        /// command whose attribute button is disabled clears it.
        /// </summary>
        bool b_Continue;
        /// <summary>
        /// Copied from the selected command. When true, BTN_IsEnableChange enables Send and Clear
        /// from the field flags alone and skips the antenna and compatibility-mode checks.
        /// </summary>
        bool b_NoAntenaExec;
        /// <summary>
        /// All_EnabledChange asks it whether the antenna in the antenna combo may be used on this
        /// panel. Its answer becomes the starting value of IsAntennaAvailable.
        /// </summary>
        RuleManger rule;

        /// <summary>
        /// Shift_JIS converts frames to bytes and replies back to text, and maps ANK characters to
        /// and from single bytes. ASCII and half-width katakana each take one byte in it.
        /// </summary>
        private Encoding encoding = Encoding.GetEncoding("shift_jis");
        /// <summary>
        /// Raw hex data part of the last '#' reply. It is kept so CMB_ConvData_SelectionChanged can
        /// redraw the data in another radix without sending again, and it is emptied on every '#'
        /// reply before parsing.
        /// </summary>
        private string str_LastReadData = "";
        /// <summary>
        /// Radix of str_LastReadData. DisplayResult stores HEX here for every reply code, so
        /// redraws read two hex digits per byte.
        /// </summary>
        private string str_LastForm = "HEX";

        /// <summary>
        /// Per-field validity. Each field's change handler sets its own flag, and
        /// BTN_IsEnableChange enables Send and Clear only when all four are true. A field whose row
        /// is hidden for the selected command is forced true so it never blocks sending.
        /// </summary>
        private bool IsAddressValid = true;
        private bool IsBytesCountValid = true;
        private bool IsSendAddressValid = true;
        private bool IsWriteDataValid = true;
        /// <summary>
        /// Whether the selected antenna may run the selected command. All_EnabledChange recomputes
        /// it when enabling, and CheckResponseMethod sets it false when the response settings do
        /// not allow this panel.
        /// </summary>
        private bool IsAntennaAvailable = true;
        /// <summary>
        /// Whether the current link may use the panel in compatibility mode. All_EnabledChange
        /// recomputes it when enabling, and it is always true outside compatibility mode.
        /// </summary>
        private bool IsCompatibilityModeEnabled = true;

        /// <summary>
        /// Seeds every box in HEX and resets the attribute state to no ID code and single-shot
        /// sending. It then attaches paste filters to the four parameter boxes.
        /// </summary>
        public UserControl_PG()
        {
            InitializeComponent();
            rule = new RuleManger();
            // The command list is filled first, because the text handlers below read the selected
            // command.
            Tab_PG_ViewModel();

            // Start values in HEX: address 0, one byte, transfer address 0 and a single 0 for
            // write data. With the first entry selected the write row is hidden, so this 0 does
            // not affect validity. Picking a write command empties the box anyway.
            TXT_Address.Text = "0";
            TXT_BytesCount.Text = "1";
            TXT_SendAddress.Text = "0";
            TXT_WriteData.Text = "0";

            //属性
            i_zokusei_tag = 0;
            // ID selection 0 keeps the ID code out of frames. Tag 0 gives attribute digit 0 and
            // single-shot sending, and the stored ID code starts as eight zeros.
            i_zokusei_ID = 0;
            i_zokusei_tag_tmp = 0;
            i_zokusei_ID_tmp = 0;
            i_zokusei_ConvID = 0;
            str_zokusei_IDcode = "00000000";
            str_zokusei_IDcode_back = "";

            //Combobox
            str_ConvAddress_before = "HEX";
            // Radix trackers start at HEX, so the first radix change reads the seeded digits as
            // hex.
            str_ConvBytesCount_before = "HEX";
            str_ConvSendAddress_before = "HEX";
            str_ConvID_previous = "HEX";

            WriteData_preForm = "HEX";
            str_ConvData_before = "HEX";
            //pasteの時に制限をかける
            DataObject.AddPastingHandler(TXT_Address, OnPaste);
            // Text pasted into these four boxes goes through OnPaste, which cancels the paste when
            // the text does not fit the box's current radix. Typed text is filtered separately by
            // the *_Input handlers.
            DataObject.AddPastingHandler(TXT_BytesCount, OnPaste);
            DataObject.AddPastingHandler(TXT_SendAddress, OnPaste);
            DataObject.AddPastingHandler(TXT_WriteData, OnPaste);
        }

        //*****************************************************************
        // メソッド名：GetResponseMethod
        // 概要：受信設定（応答方式）を取得する
        //*****************************************************************
        async Task<int> GetResponseMethod()
        {

            // The second query runs only when the first reports success. The method returns 0 in
            // every case, so CheckResponseMethod reads the resulting settings from SysPm.rap
            // rather than from the return value.
            if (await SysPm.Comm_S_Status_STAT())
            { // 受信設定取得(S_STATUS：DYNA)　＋　「WITH RESPONSE」「周期通信」を読み取る
                await SysPm.Comm_S_Status_DYNA();
            }

            return 0;

        }


        //*****************************************************************
        // メソッド名：CheckResponseMethod
        // 概要：応答方式を確認し、画面の有効／無効を切り替える
        //*****************************************************************
        private async void CheckResponseMethod()
        {
            // Declared async void, so UserControl_Loaded does not wait for it. The enable state
            // chosen here lands after Loaded has finished its own work.
            await GetResponseMethod(); //set 3rd & 4th byte data to SysPm.rap.wRespMeth

            // The panel stays usable only for the on-demand execution method together with the
            // automatic response method. Any other combination disables every control and shows a
            // notice. Setting IsAntennaAvailable false stops BTN_IsEnableChange from turning Send
            // back on until All_EnabledChange(true) recomputes it.
            if (SysPm.rap.wComMeth != EmComMeth.OnDemandExecutionMethod || SysPm.rap.wRespMeth != EmResponseMethod.AutoResponseMethod)
            { // WITH RESPONSE || 周期通信である場合
                IsAntennaAvailable = false;
                All_EnabledChange(false);
                cMessageBox.Show(Properties.Resources.IfResponseRequested, Properties.Resources.Notification, cMessageBoxButton.OK);
            }
            else
            {
                IsAntennaAvailable = true;
                All_EnabledChange(true);
            }
        }

        #region PG画面制御

        //*****************************************************************
        // メソッド名：UserControl_Loaded
        // 概要：PG画面表示時の初期処理
        //*****************************************************************
        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // When disconnected, the whole group is disabled and the station shows a dash. When
            // connected, the station number is shown in hex only on an RS422 link. The response
            // settings are checked once the app has finished initialising and the panel is
            // visible.
            if (!SysPm.bConnected)
            {
                GBX_ALL.IsEnabled = false;
                TXT_Station.Text = "-";
            }
            else
            {
                GBX_ALL.IsEnabled = true;
                if (SysPm.NowIF == EmConnect.RS422)
                {
                    TXT_Station.Text = SysPm.NowStationNo.ToString("X");
                }
                else
                {
                    TXT_Station.Text = "-";
                }

                //レスポンス有り確認
                if (SysPm.bAllInitEnd && IsVisible)
                {
                    // Not awaited, so the enable state it sets may arrive after the rest of this
                    // handler has run.
                    CheckResponseMethod();
                }

            }
            // Re-reads the address box in its current radix so the address label is right on every
            // load. An empty box is first set to 0, which raises TXT_Address_Change. With no radix
            // selected, the label gets address 0.
            int Address = 0;
            string ConvAddress = (CMB_ConvAddress.SelectedValue == null) ? "" : CMB_ConvAddress.SelectedValue.ToString();
            if (ConvAddress.Length > 0)
            {
                if (TXT_Address.Text == "")
                {
                    TXT_Address.Text = "0";
                }

                // The default branch reads hex, the same as HEX.
                switch (ConvAddress)
                {
                    case "HEX":
                        Address = Convert.ToInt32(TXT_Address.Text, 16);
                        break;
                    case "DEC":
                        Address = Convert.ToInt32(TXT_Address.Text, 10);
                        break;
                    case "OCT":
                        Address = Convert.ToInt32(TXT_Address.Text, 8);
                        break;
                    default:
                        Address = Convert.ToInt32(TXT_Address.Text, 16);
                        break;
                }
            }


            // Refreshes the label even when the address row is hidden for the selected command.
            ViewAddressDetil(Address);

            // Byte count returns to 1 on every load. This raises TXT_BytesCount_Change and,
            // through it, the write-data check. IsWriteDataValid is then set true whatever that
            // check found, and only the code 22 box is checked again below.
            TXT_BytesCount.Text = "1";
            IsWriteDataValid = true;
            // Command 22's ID code box keeps its text across loads, so it is checked again.
            if (STK_WriteData4C22.Visibility == Visibility.Visible)
            {
                TXT_WriteData_Change4C22(null, null);
            }
        }

        //*****************************************************************
        // メソッド名：Tab_PG_ViewModel
        // 概要：コマンド一覧を登録
        //*****************************************************************
        public void Tab_PG_ViewModel()
        {
            // Each PGItem fixes which input rows show, whether the attribute button works, the
            // inclusive address ranges and byte-count limits used by the validators, and four
            // flags. b_UHFAvailable and b_2MicroAntennasExec feed the antenna rules in
            // All_EnabledChange, b_NoAntenaExec lets BTN_IsEnableChange skip them, and
            // b_OnlyIDCodeNothing drops the ID selection. Code is what AsyncBTN_Send_Click
            // switches on and places in the frame.
            var items = new ObservableCollection<PGItem>();


            //読出系

            String str_Code = "";

            //リードコマンド
            str_Code = "10";
            // Ranges are inclusive (min, max) pairs. 0–7551 is 0x0000–0x1D7F and 32768–32893 is
            // 0x8000–0x807D, the spans ViewAddressDetil labels as tag addresses. BytesValidation
            // accepts 1 to 512 bytes and also requires the last byte, start plus count minus 1, to
            // fall in a range.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.ReadCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 512,

                b_UHFAvailable = true,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //type4 IDコードリードコマンド
            str_Code = "12";
            // Entries that show only the NULL row take no parameters. The parameter group is
            // hidden, the hidden-row checks force every validity flag true, and their byte-count
            // limits of 1 are never tested.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.IDCodeReadCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Collapsed,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Visible,
                Visibility_GRPBOX_CommandParameters = Visibility.Collapsed,
                IsEnabled_Zokusei = true,

                MinBytesCount = 1,
                MaxBytesCount = 1,

                b_UHFAvailable = true,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFID制御 リードコマンド
            str_Code = "13";
            // Shows the transfer address row, which is checked against the same ranges as the
            // start address. The byte limit 7552 equals the size of the 0–7551 span.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidControllerReadCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Visible,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = true,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFID制御 照合リードコマンド
            str_Code = "14";
            // Same rows, ranges and limits as code 13.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidControllerVerificationReadCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Visible,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = true,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFID制御 EEPROMリードコマンド
            str_Code = "15";
            // Attribute button off and b_NoAntenaExec on. The send path builds this code without
            // the '**' marker and the attribute digit, and marks it sendable on a PS USB link. The
            // extra ranges 36864–40461 and 40960–40974 are 0x9000–0x9E0D and 0xA000–0xA00E, the
            // spans ViewAddressDetil labels after the tag spans.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidControllerRead,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = false,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893),
                    (36864, 40461),
                    (40960, 40974)
                },

                MinBytesCount = 1,
                MaxBytesCount = 512,

                b_UHFAvailable = true,
                b_NoAntenaExec = true,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //短縮コマンド リードコマンド
            str_Code = "1C";
            // Uses the page combo instead of an address, so no address range is checked.
            // b_OnlyIDCodeNothing clears any ID selection when this entry is picked, and the frame
            // never carries an ID code.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.ShortReadCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Visible,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                MinBytesCount = 1,
                MaxBytesCount = 32,

                b_UHFAvailable = true,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = true,
                b_2MicroAntennasExec = false
            });

            //書込系

            //ライトコマンド
            str_Code = "20";
            // Write ranges split the upper span into 32768–32835 and 32850–32893, leaving out
            // 0x8044–0x8051, so AddressValidation rejects start addresses there for this command.
            // b_UHFAvailable false makes All_EnabledChange block it on a UHF antenna.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.WriteCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Visible,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32835),
                    (32850, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 512,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //type4 IDコードライトコマンド
            str_Code = "22";
            // All standard rows are hidden but the parameter group is shown, because
            // CMB_Command_SelectionChanged shows the separate ID-code write row for this code
            // alone.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.IDCodeWriteCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Collapsed,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                MinBytesCount = 1,
                MaxBytesCount = 1,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFID制御 ライトコマンド
            str_Code = "23";
            // Transfer address row shown and no write data row. The frame carries address, byte
            // count and transfer address.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidControllerWriteCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Visible,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32835),
                    (32850, 32893)
                },
                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFID制御 照合ライトコマンド
            str_Code = "24";
            // Same rows, ranges and limits as code 23.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidControllerVerificationWriteCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Visible,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32835),
                    (32850, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFID制御 EEPROMライトコマンド
            str_Code = "25";
            // Like code 15 but with a write data row. The frame carries the write data cut or
            // padded to the byte count.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidControllerWrite,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Visible,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = false,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893),
                    (36864, 40461),
                    (40960, 40974)
                },

                MinBytesCount = 1,
                MaxBytesCount = 512,

                b_UHFAvailable = true,
                b_NoAntenaExec = true,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //短縮コマンド ライトコマンド
            str_Code = "2C";
            // Page-based write. Up to 32 bytes of write data follow the page and the count, with
            // no ID code.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.ShortWriteCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Visible,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Visible,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                MinBytesCount = 1,
                MaxBytesCount = 32,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = true,
                b_2MicroAntennasExec = false
            });

            //RFIDタグ クリアコマンド
            str_Code = "30";
            // The write row is shown, but TXT_WriteData_Change requires exactly one byte's worth
            // of characters for this code. The frame carries only its first two hex digits as the
            // fill value.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidTagClearCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Visible,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32835),
                    (32850, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFIDタグ初期化
            str_Code = "31";
            // No parameters. The frame carries the attribute digit, 'H' and an optional ID code.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidTagInitializeCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Collapsed,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Visible,
                Visibility_GRPBOX_CommandParameters = Visibility.Collapsed,
                IsEnabled_Zokusei = true,

                MinBytesCount = 1,
                MaxBytesCount = 1,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFID制御 クリアコマンド
            str_Code = "35";
            // Same one-byte fill rule as code 30. It is sent without antenna checks, without the
            // '**' marker and attribute digit, and is allowed on a PS USB link.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidControllerClearCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Visible,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = false,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893),
                    (36864, 40461),
                    (40960, 40974)
                },

                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = true,
                b_NoAntenaExec = true,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFID制御 初期化コマンド
            str_Code = "36";
            // No parameters and no antenna checks. The frame is the header and the code only.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidControllerInitializeCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Collapsed,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Visible,
                Visibility_GRPBOX_CommandParameters = Visibility.Collapsed,
                IsEnabled_Zokusei = false,

                MinBytesCount = 1,
                MaxBytesCount = 1,

                b_UHFAvailable = true,
                b_NoAntenaExec = true,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //履歴初期化コマンド
            str_Code = "37";
            // Shows only the init target row. The frame appends the selected target value directly
            // after the code.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.HistoryInitializeCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Collapsed,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Visible,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = false,

                MinBytesCount = 1,
                MaxBytesCount = 1,

                b_UHFAvailable = true,
                b_NoAntenaExec = true,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //制御系

            //RFIDタグ別アンテナコピーコマンド
            str_Code = "40";
            // With b_2MicroAntennasExec true, All_EnabledChange lets this run only when both
            // antenna connector settings are microwave. The address and the transfer address share
            // the same range list.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.DifferentAntennaCopyCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Visible,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = true
            });

            //RFIDタグ別アンテナコピー照合コマンド
            str_Code = "41";
            // Same rules as code 40, including the two-microwave requirement.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.DifferentAntennaVerificationCopyCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Visible,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = true
            });

            //診断系
            //RFIDタグ自己診断コマンド
            //テスト対象	先頭アドレス
            str_Code = "50";
            // Shows the all-area checkbox, and while it is checked the frame sends eight '*' in
            // place of address and byte count. MinBytesCount 0 lets a count of 0 pass, in which
            // case BytesValidation checks only the start address.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidTagSelfDiagnosisCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Visible,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893)
                },

                MinBytesCount = 0,
                MaxBytesCount = 7552,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //ROM診断
            str_Code = "51";
            // No parameters. The frame carries the attribute digit, 'H' and an optional ID code.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidTagRomSelfDiagnosisCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Collapsed,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Visible,
                Visibility_GRPBOX_CommandParameters = Visibility.Collapsed,
                IsEnabled_Zokusei = true,

                MinBytesCount = 1,
                MaxBytesCount = 1,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RAM診断
            //テスト対象先頭アドレス
            str_Code = "52";
            // Same layout as code 50 except that the byte count must be at least 1.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidTagRamSelfDiagnosisCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Visible,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,

                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //電池寿命診断
            str_Code = "53";
            // No parameters, same frame shape as code 51.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidTagBatteryLifeSelfDiagnosisCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Collapsed,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Visible,
                Visibility_GRPBOX_CommandParameters = Visibility.Collapsed,
                IsEnabled_Zokusei = true,

                MinBytesCount = 1,
                MaxBytesCount = 1,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //RFID制御 自己診断コマンド
            str_Code = "55";
            // No parameters and no antenna checks, and allowed on PS USB. The frame is the header
            // and the code only.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.RfidControllerSelfDiagnosisCommand,
                Visibility_Address = Visibility.Collapsed,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Collapsed,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Collapsed,
                Visibility_NULL = Visibility.Visible,
                Visibility_GRPBOX_CommandParameters = Visibility.Collapsed,
                IsEnabled_Zokusei = false,

                MinBytesCount = 1,
                MaxBytesCount = 1,

                b_UHFAvailable = true,
                b_NoAntenaExec = true,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });

            //ブロックチェックコマンド
            //テスト対象	先頭アドレス
            str_Code = "60";
            // Same layout, ranges and limits as code 52.
            items.Add(new PGItem()
            {
                Code = str_Code,
                Name = "(" + str_Code + ") " + Properties.Resources.BlockCheckCommand,
                Visibility_Address = Visibility.Visible,
                Visibility_Page = Visibility.Collapsed,
                Visibility_SendAddress = Visibility.Collapsed,
                Visibility_BytesCount = Visibility.Visible,
                Visibility_WriteData = Visibility.Collapsed,
                Visibility_InitTarget = Visibility.Collapsed,
                Visibility_AllArea = Visibility.Visible,
                Visibility_NULL = Visibility.Collapsed,
                Visibility_GRPBOX_CommandParameters = Visibility.Visible,
                IsEnabled_Zokusei = true,

                AddressRanges = new List<(int min, int max)>
                {
                    (0,7551),
                    (32768, 32893)
                },

                MinBytesCount = 1,
                MaxBytesCount = 7552,

                b_UHFAvailable = false,
                b_NoAntenaExec = false,
                b_OnlyIDCodeNothing = false,
                b_2MicroAntennasExec = false
            });


            // Selecting the first entry raises CMB_Command_SelectionChanged, which applies its row
            // visibility and runs the field validators.
            CMB_Command.ItemsSource = items;
            CMB_Command.DisplayMemberPath = "Name";
            CMB_Command.SelectedItem = items[0];
        }


        //*****************************************************************
        // メソッド名：CMB_Command_SelectionChanged
        // 概要：パラメータ入力モード コマンドコンボボックス
        //       設定値変更時
        //*****************************************************************
        private void CMB_Command_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hides every row first and then applies the entry's own visibility, so no row from
            // the previous command remains. The attribute button is likewise turned off before it
            // takes the entry's value.
            var selectedItem = CMB_Command.SelectedItem as PGItem;

            if (selectedItem != null)
            {
                // コンテナをリセットして非表示
                STK_Address.Visibility = Visibility.Collapsed;
                STK_Page.Visibility = Visibility.Collapsed;
                STK_SendAddress.Visibility = Visibility.Collapsed;
                STK_BytesCount.Visibility = Visibility.Collapsed;
                STK_WriteData.Visibility = Visibility.Collapsed;
                STK_InitTarget.Visibility = Visibility.Collapsed;
                STK_AllArea.Visibility = Visibility.Collapsed;
                STK_NULL.Visibility = Visibility.Collapsed;
                GRPBOX_CommandParameters.Visibility = Visibility.Collapsed;

                //属性ボタンを無効にしておく
                BTN_Zokusei.IsEnabled = false;

                //プロパティから表示を決定
                STK_Address.Visibility = selectedItem.Visibility_Address;
                STK_Page.Visibility = selectedItem.Visibility_Page;
                STK_SendAddress.Visibility = selectedItem.Visibility_SendAddress;
                STK_BytesCount.Visibility = selectedItem.Visibility_BytesCount;
                STK_WriteData.Visibility = selectedItem.Visibility_WriteData;
                STK_InitTarget.Visibility = selectedItem.Visibility_InitTarget;
                STK_AllArea.Visibility = selectedItem.Visibility_AllArea;
                STK_NULL.Visibility = selectedItem.Visibility_NULL;
                GRPBOX_CommandParameters.Visibility = selectedItem.Visibility_GRPBOX_CommandParameters;
                BTN_Zokusei.IsEnabled = selectedItem.IsEnabled_Zokusei;
                // BTN_IsEnableChange and BTN_Zokusei_Click read these two flags later, so they
                // must follow the selection.
                b_NoAntenaExec = selectedItem.b_NoAntenaExec;
                b_OnlyIDCodeNothing = selectedItem.b_OnlyIDCodeNothing;

                // Commands without an ID code drop any earlier ID selection, in both the value and
                // the dialog index. Their attribute digit then carries 0 in its ID part.
                if(b_OnlyIDCodeNothing)
                {
                    i_zokusei_ID = 0;
                    i_zokusei_ID_tmp = 0;
                }

                // The ID-code write row is shown only for code 22, and its text is emptied on
                // every change, so stale ID digits never carry over to another command.
                if (selectedItem?.Code == "22")
                {
                    STK_WriteData4C22.Visibility = Visibility.Visible;
                    TXT_WriteData4C22.Text = "";
                }
                else
                {
                    STK_WriteData4C22.Visibility = Visibility.Collapsed;
                    TXT_WriteData4C22.Text = "";
                }
            }
            // Boxes are reset after visibility is set, so hidden rows validate as true. Assigning
            // Text raises the change handlers only when the value differs, so the explicit calls
            // below run the checks even when it does not. The transfer address keeps its text and
            // is only rechecked.
            TXT_Address.Text = "0";
            TXT_BytesCount.Text = "1";
            TXT_WriteData.Text = "";

            TXT_Address_Change(null, null);
            TXT_BytesCount_Change(null, null);
            TXT_SendAddress_Change(null, null);

            // Re-enables the controls and recomputes antenna and button state for the new command.
            All_EnabledChange(true);
        }


        //*****************************************************************
        // メソッド名：CMB_Antena_SelectionChanged
        // 概要：パラメータ入力モード アンテナ番号コンボボックス
        //       設定値変更時
        //*****************************************************************
        private void CMB_Antena_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //PGボタン制御
            All_EnabledChange(true);
        }

        //*****************************************************************
        // メソッド名：BTN_Zokusei_Click
        // 概要：属性設定ボタンクリック
        //*****************************************************************
        private void BTN_Zokusei_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is owned by the main window and opened modally. It is seeded from the
            // stored combo indexes and the raw text, so it reopens showing what the user last
            // chose.
            WindowsAttributeSettings WAtSet = new WindowsAttributeSettings();
            WAtSet.Owner = SysPm.mainWin;

            //属性設定画面に現在の属性設定値件をセットして開く
            WAtSet.CMB_TagMethod.SelectedIndex = i_zokusei_tag_tmp;
            WAtSet.CMB_IDCodeSel.SelectedIndex = i_zokusei_ID_tmp;
            WAtSet.TXT_IDCode.Text = str_zokusei_IDcode_back;
            WAtSet.CMB_ConvID.SelectedIndex = i_zokusei_ConvID;
      
            // Maximum lengths fit the widest 32-bit unsigned value in each radix: FFFFFFFF has 8
            // hex digits, 4294967295 has 10 decimal digits and 37777777777 has 11 octal digits.
            switch (i_zokusei_ConvID)
            {
                case 0: WAtSet.str_ConvID_before = "HEX"; WAtSet.TXT_IDCode.MaxLength = 8;  break;
                case 1: WAtSet.str_ConvID_before = "DEC"; WAtSet.TXT_IDCode.MaxLength = 10; break;
                case 2: WAtSet.str_ConvID_before = "OCT"; WAtSet.TXT_IDCode.MaxLength = 11; break;
            }
            
            // For commands without an ID code, the dialog's ID combo is forced to index 0 and
            // locked.
            if (b_OnlyIDCodeNothing)
            {
                WAtSet.CMB_IDCodeSel.SelectedIndex = 0;
                WAtSet.CMB_IDCodeSel.IsEnabled = false;
            }
            //属性設定ウィンドウの表示
            bool? waiNullable = WAtSet.ShowDialog();

            //OKボタンが押された場合
            if(waiNullable == true) 
            {
                //指定した属性設定情報を格納する変数に反映
                i_zokusei_tag_tmp = WAtSet.CMB_TagMethod.SelectedIndex;
                // Indexes are stored for reopening the dialog. The values used in frames come from
                // SelectedValue parsed as int below, so those combo values must be numeric
                // strings.
                i_zokusei_ID_tmp = WAtSet.CMB_IDCodeSel.SelectedIndex;
                i_zokusei_ConvID = WAtSet.CMB_ConvID.SelectedIndex;

                i_zokusei_tag = int.Parse(WAtSet.CMB_TagMethod.SelectedValue.ToString());
                i_zokusei_ID = int.Parse(WAtSet.CMB_IDCodeSel.SelectedValue.ToString());
                str_zokusei_IDcode_back = WAtSet.TXT_IDCode.Text;

                uint i_zokusei_ID_tmp_tmp = 0;

                // Whatever radix was used, the ID code is stored as eight uppercase hex digits:
                // DEC 255 becomes 000000FF and OCT 17 becomes 0000000F. An empty box gives
                // 00000000. The default radix branch reads decimal.
                if (WAtSet.TXT_IDCode.Text.Length > 0)
                {
                    str_zokusei_IDcode = WAtSet.TXT_IDCode.Text;
                    string str_ConvID = (WAtSet.CMB_ConvID.SelectedValue == null ? "" : WAtSet.CMB_ConvID.SelectedValue.ToString());
                    switch (str_ConvID)
                    {
                        case "HEX":
                            i_zokusei_ID_tmp_tmp = Convert.ToUInt32(WAtSet.TXT_IDCode.Text, 16);
                            str_zokusei_IDcode = i_zokusei_ID_tmp_tmp.ToString("X08");
                            break;
                        case "DEC":
                            i_zokusei_ID_tmp_tmp = Convert.ToUInt32(WAtSet.TXT_IDCode.Text, 10);
                            str_zokusei_IDcode = i_zokusei_ID_tmp_tmp.ToString("X08");
                            break;
                        case "OCT":
                            i_zokusei_ID_tmp_tmp = Convert.ToUInt32(WAtSet.TXT_IDCode.Text, 8); //小数点なし、符号なし、8進数32bit
                            str_zokusei_IDcode = i_zokusei_ID_tmp_tmp.ToString("X08");
                            break;
                        default:
                            i_zokusei_ID_tmp_tmp = Convert.ToUInt32(WAtSet.TXT_IDCode.Text, 10);
                            str_zokusei_IDcode = i_zokusei_ID_tmp_tmp.ToString("X08");
                            break;

                    }
                }
                else {
                    str_zokusei_IDcode = "00000000";
                }
            }            
        }

        #endregion

        #region 正規表現

        /// <summary>
        /// Each pattern matches when the text contains at least one allowed character anywhere,
        /// since IsMatch searches for a substring.
        /// </summary>
        private static readonly Regex regexHEX = new Regex("[0-9a-fA-F]+");
        private static readonly Regex regexDEC = new Regex("[0-9]+");
        private static readonly Regex regexOCT = new Regex("[0-7]+");
        private static readonly Regex regexBIN = new Regex("[0-1]+");
        private static readonly Regex regexANK = new Regex("[0-9a-zA-Z]+");

        //*****************************************************************
        // メソッド名：IsregexHEXTextAllowed
        // 概要：入力文字制限用
        //*****************************************************************
        private static bool IsregexHEXTextAllowed(string text)
        {
            // Returns true when the text holds no hex digit. The input handlers assign this to
            // e.Handled, which cancels the keystroke, so a single typed character is accepted only
            // if it is 0-9, a-f or A-F.
            return !regexHEX.IsMatch(text);
        }

        //*****************************************************************
        // メソッド名：IsregexDECTextAllowed
        // 概要：入力文字制限用
        //*****************************************************************
        private static bool IsregexDECTextAllowed(string text)
        {
            // True when the text holds no decimal digit, so a typed non-digit is rejected.
            return !regexDEC.IsMatch(text);
        }

        //*****************************************************************
        // メソッド名：IsregexOCTTextAllowed
        // 概要：入力文字制限用
        //*****************************************************************
        private static bool IsregexOCTTextAllowed(string text)
        {
            // True when the text holds no digit from 0 to 7, so 8, 9 and letters are rejected
            // under OCT.
            return !regexOCT.IsMatch(text);
        }

        //*****************************************************************
        // メソッド名：IsregexBINTextAllowed
        // 概要：入力文字制限用
        //*****************************************************************
        private static bool IsregexBINTextAllowed(string text)
        {
            // True when the text holds neither 0 nor 1, so only those two digits can be typed
            // under BIN.
            return !regexBIN.IsMatch(text);
        }

        //*****************************************************************
        // メソッド名：IsregexANKTextAllowed
        // 概要：入力文字制限用
        //*****************************************************************
        private static bool IsregexANKTextAllowed(string text)
        {
            return !regexANK.IsMatch(text);
        }

        //*****************************************************************
        // メソッド名：TextBox_PreviewExecuted
        // 概要：テキストボックスのコマンド実行前処理（Pasteは許可する）
        //*****************************************************************
        private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ICommand cmd = e.Command;
        }
        #endregion

        #region 入力値チェック

        #region アドレス

        //*****************************************************************
        // メソッド名：TXT_Address_Input
        // 概要：文字入力チェック
        //*****************************************************************
        private void TXT_Address_Input(object sender, TextCompositionEventArgs e)
        {
            // Rejects a typed character that is not a digit of the address radix. With no radix
            // selected, ret stays false and the character is accepted. Pasted text is checked by
            // OnPaste instead.
            string newText = e.Text;
            bool ret = false;
            string ConvAddress = (CMB_ConvAddress.SelectedValue == null) ? "" : CMB_ConvAddress.SelectedValue.ToString();

            switch (ConvAddress)
            {
                case "HEX":
                    ret = IsregexHEXTextAllowed(newText);
                    break;
                case "DEC":
                    ret = IsregexDECTextAllowed(newText);
                    break;
                case "OCT":
                    ret = IsregexOCTTextAllowed(newText);
                    break;
            }

            e.Handled = ret;
        }

        //*****************************************************************
        // メソッド名：CMB_ConvAddress_SelectionChanged
        // 概要：アドレスコンボ変換時
        //*****************************************************************
        private void CMB_ConvAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Converts the box to the new radix while keeping the same value. int_conv starts at
            // 0, so an empty box or a failed parse still updates the address label, with address
            // 0.
            string str_Conv = (CMB_ConvAddress.SelectedValue == null ? "" : CMB_ConvAddress.SelectedValue.ToString());
            int int_conv = 0;

            if (str_Conv.Length > 0)
            {
                string str_Conv_todisplay;
                try
                {
                    if (string.IsNullOrEmpty(TXT_Address.Text))
                    {
                        str_Conv_todisplay = "";
                    }
                    else
                    {
                        // The text is parsed in the radix it was shown in and then re-rendered:
                        // HEX '1D7F' becomes DEC '7551' or OCT '16577'. The HEX branch writes
                        // uppercase without padding.
                        switch (str_ConvAddress_before)
                        {
                            case "HEX":
                                int_conv = Convert.ToInt32(TXT_Address.Text, 16);
                                break;
                            case "DEC":
                                int_conv = Convert.ToInt32(TXT_Address.Text, 10);
                                break;
                            case "OCT":
                                int_conv = Convert.ToInt32(TXT_Address.Text, 8);  //小数点なし・符号なし・八進数32bit
                                break;
                            default:
                                int_conv = Convert.ToInt32(TXT_Address.Text, 16);
                                break;
                        }

                        switch (str_Conv)
                        {
                            case "DEC":
                                str_Conv_todisplay = Convert.ToString(int_conv, 10);
                                break;

                            case "OCT":
                                str_Conv_todisplay = Convert.ToString(int_conv, 8);     //小数点なし・符号なし・八進数32bit
                                break;

                            case "HEX":
                            default:
                                str_Conv_todisplay = int_conv.ToString("X");
                                break;
                        }
                    }

                    // Maximum lengths fit a four-digit hex address: 0xFFFF is 65535 in five
                    // decimal digits and 177777 in six octal digits.
                    switch (str_Conv)
                    {
                        case "DEC":
                            TXT_Address.MaxLength = 5;
                            break;

                        case "OCT":
                            TXT_Address.MaxLength = 6;
                            break;

                        case "HEX":
                        default:
                            TXT_Address.MaxLength = 4;
                            break;
                    }
                }
                catch
                {
                    // A parse failure empties the box rather than leaving digits that would be
                    // read in the wrong radix.
                    str_Conv_todisplay = "";
                }
                // The label is updated first. Assigning Text next raises TXT_Address_Change, which
                // validates the converted text.
                ViewAddressDetil(int_conv);
                TXT_Address.Text = str_Conv_todisplay;

                // Stored only after the text is rewritten, so the next radix change parses the
                // digits now on screen.
                str_ConvAddress_before = str_Conv;
            }
        }

        //*****************************************************************
        // メソッド名：TXT_Address_Change
        // 概要：文字列変更時
        //*****************************************************************
        private void TXT_Address_Change(object sender, TextChangedEventArgs e)
        {
            // A hidden address row counts as valid and clears its red border, so it never blocks
            // Send.
            if (STK_Address.Visibility != Visibility.Visible)
            {
                IsAddressValid = true;
                TXT_BorderChange(TXT_Address, IsAddressValid);
                return;
            }
            string str_TXT = TXT_Address.Text ?? ""; // Handle null value case  
            string str_Conv = CMB_ConvAddress.SelectedValue?.ToString() ?? ""; // Handle null value case  

            // While disconnected nothing is checked, and the flag and the border keep their
            // values.
            if (SysPm.bConnected)
            {
                //空欄はエラー
                if (string.IsNullOrEmpty(str_TXT))
                {
                    IsAddressValid = false;
                }
                else
                {

                    //try文に避ける(16文字以上の入力でエラー落ち)
                    try
                    {
                        // The radix parse here feeds only the label; AddressValidation parses
                        // again and checks the command's ranges. The byte count is rechecked right
                        // after because its last-byte test depends on this start address, and that
                        // recheck in turn rechecks the write data.
                        if (str_TXT.Length > 0)
                        {
                            int int_TXT;
                            switch (str_Conv)
                            {
                                case "DEC":
                                    int_TXT = Convert.ToInt32(str_TXT, 10);
                                    break;
                                case "OCT":
                                    int_TXT = Convert.ToInt32(str_TXT, 8);     //小数点なし・符号なし・八進数32bit
                                    break;
                                case "HEX":
                                default:
                                    int_TXT = Convert.ToInt32(str_TXT, 16);
                                    break;
                            }

                            IsAddressValid = AddressValidation();
                            TXT_BytesCount_Change(null, null);
                            ViewAddressDetil(int_TXT);
                        }
                    }

                    catch (Exception exe)
                    {
                        // Bad text, such as more digits than an int can hold, is logged and the
                        // flag keeps its previous value.
                        SysPm.log.Write("D," + "textBox.Text " + exe.Message);
                    }
                }
                TXT_BorderChange(TXT_Address, IsAddressValid);
            }
        }

        #endregion

        #region バイト数

        //*****************************************************************
        // メソッド名：TXT_ByteCounter_Input
        // 概要：文字入力チェック
        //*****************************************************************
        private void TXT_ByteCounter_Input(object sender, TextCompositionEventArgs e)
        {
            // Same keystroke filter as the address box, using the byte-count radix.
            string newText = e.Text;
            bool ret = false;
            string ConvAddress = (CMB_ConvBytesCount.SelectedValue == null) ? "" : CMB_ConvBytesCount.SelectedValue.ToString();

            switch (ConvAddress)
            {
                case "HEX":
                    ret = IsregexHEXTextAllowed(newText);
                    break;
                case "DEC":
                    ret = IsregexDECTextAllowed(newText);
                    break;
                case "OCT":
                    ret = IsregexOCTTextAllowed(newText);
                    break;
            }

            e.Handled = ret;
        }

        //*****************************************************************
        // メソッド名：CMB_ByteCounter_SelectionChanged
        // 概要：バイト数コンボ変換時
        //*****************************************************************
        private void CMB_ByteCounter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same conversion scheme as the address box, but int_conv starts at 1. For example,
            // HEX '200' is 512 and becomes DEC '512' or OCT '1000'.
            string str_Conv = (CMB_ConvBytesCount.SelectedValue == null ? "" : CMB_ConvBytesCount.SelectedValue.ToString());
            int int_conv = 1;

            if (str_Conv.Length > 0)
            {
                string str_Conv_todisplay;
                try
                {
                    if (string.IsNullOrEmpty(TXT_BytesCount.Text))
                    {
                        str_Conv_todisplay = "";
                    }
                    else
                    {
                        switch (str_ConvBytesCount_before)
                        {
                            case "DEC":
                                int_conv = Convert.ToInt32(TXT_BytesCount.Text, 10);
                                break;
                            case "OCT":
                                int_conv = Convert.ToInt32(TXT_BytesCount.Text, 8);
                                break;
                            case "HEX":
                            default:
                                int_conv = Convert.ToInt32(TXT_BytesCount.Text, 16);
                                break;
                        }
                        switch (str_Conv)
                        {
                            case "DEC":
                                str_Conv_todisplay = Convert.ToString(int_conv, 10);
                                break;

                            case "OCT":
                                str_Conv_todisplay = Convert.ToString(int_conv, 8);
                                break;

                            case "HEX":
                            default:
                                str_Conv_todisplay = int_conv.ToString("X");
                                break;
                        }
                    }

                    switch(str_Conv)
                    {
                        case "DEC":
                            TXT_BytesCount.MaxLength = 5;
                            break;

                        case "OCT":
                            TXT_BytesCount.MaxLength = 6;
                            break;

                        case "HEX":
                        default:
                            TXT_BytesCount.MaxLength = 4;
                            break;
                    }
                }
                catch
                {
                    str_Conv_todisplay = "";
                }
                // Assigning Text raises TXT_BytesCount_Change, which revalidates the count and
                // then the write data.
                TXT_BytesCount.Text = str_Conv_todisplay;

                str_ConvBytesCount_before = str_Conv;
            }
        }

        //*****************************************************************
        // メソッド名：TXT_BytesCount_Change
        // 概要：バイト数文字列変更時
        //*****************************************************************
        private void TXT_BytesCount_Change(object sender, TextChangedEventArgs e)
        {
            // Runs only while connected. A hidden byte row counts as valid; otherwise an empty box
            // is invalid and any other text goes to BytesValidation. The write-data check runs
            // last in every connected case, because its required length comes from this count.
            if (SysPm.bConnected)
            {
                if (STK_BytesCount.Visibility == Visibility.Collapsed)
                {
                    IsBytesCountValid = true;
                }
                else
                {
                    string str_TXT = TXT_BytesCount.Text ?? ""; // Handle null value case  
                    if (SysPm.bConnected)
                    {
                        //空欄はエラー
                        if (string.IsNullOrEmpty(str_TXT))
                        {
                            IsBytesCountValid = false;
                        }
                        else
                        {

                            //try文に避ける(16文字以上の入力でエラー落ち)
                            try
                            {
                                if (str_TXT.Length > 0)
                                {
                                    IsBytesCountValid = BytesValidation();
                                }
                            }

                            catch (Exception exe)
                            {
                                // A parse failure is logged and the flag keeps its previous value.
                                SysPm.log.Write("D," + "textBox.Text " + exe.Message);
                            }
                        }
                    }
                }
                TXT_BorderChange(TXT_BytesCount, IsBytesCountValid);
                // TXT_WriteData_Change ignores both of its arguments.
                TXT_WriteData_Change(null, e);
            }
        }
        #endregion

        #region 送信アドレス
        /// <summary>
        /// Same keystroke filter as the address box, using the transfer address radix.
        /// </summary>
        private void TXT_SendAddress_Input(object sender, TextCompositionEventArgs e)
        {
            string newText = e.Text;
            bool ret = false;

            string ConvAddress = (CMB_ConvSendAddress.SelectedValue == null) ? "" : CMB_ConvSendAddress.SelectedValue.ToString();

            switch (ConvAddress)
            {
                case "HEX":
                    ret = IsregexHEXTextAllowed(newText);
                    break;
                case "DEC":
                    ret = IsregexDECTextAllowed(newText);
                    break;
                case "OCT":
                    ret = IsregexOCTTextAllowed(newText);
                    break;
            }

            e.Handled = ret;
        }

        //*****************************************************************
        // メソッド名：CMB_ConvSendAddress_SelectionChanged
        // 概要：送信アドレスコンボ変換時
        //*****************************************************************
        private void CMB_ConvSendAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same conversion as the address box, without the label update. An empty box stays
            // empty.
            string str_Conv = (CMB_ConvSendAddress.SelectedValue == null ? "" : CMB_ConvSendAddress.SelectedValue.ToString());

            if (str_Conv.Length > 0)
            {
                string str_Conv_todisplay;

                int int_conv;
                try
                {
                    if (string.IsNullOrEmpty(TXT_SendAddress.Text))
                    {
                        str_Conv_todisplay = "";
                    }
                    else
                    {
                        switch (str_ConvSendAddress_before)
                        {
                            case "DEC":
                                int_conv = Convert.ToInt32(TXT_SendAddress.Text, 10);
                                break;
                            case "OCT":
                                int_conv = Convert.ToInt32(TXT_SendAddress.Text, 8);
                                break;
                            case "HEX":
                            default:
                                int_conv = Convert.ToInt32(TXT_SendAddress.Text, 16);
                                break;

                        }

                        switch (str_Conv)
                        {
                            case "DEC":
                                str_Conv_todisplay = Convert.ToString(int_conv, 10);
                                break;

                            case "OCT":
                                str_Conv_todisplay = Convert.ToString(int_conv, 8);
                                break;

                            case "HEX":
                            default:
                                str_Conv_todisplay = int_conv.ToString("X");
                                break;
                        }
                    }

                    switch(str_Conv)
                    {
                        case "DEC":
                            TXT_SendAddress.MaxLength = 5;
                            break;

                        case "OCT":
                            TXT_SendAddress.MaxLength = 6;
                            break;

                        case "HEX":
                        default:
                            TXT_SendAddress.MaxLength = 4; 
                            break;
                    }
                }
                catch
                {
                    str_Conv_todisplay = "";
                }
                // The explicit call checks the current text under the newly selected radix. The
                // assignment on the next line raises TXT_SendAddress_Change again for the
                // converted text, and that later result is the one that stays.
                TXT_SendAddress_Change(TXT_SendAddress, null);
                TXT_SendAddress.Text = str_Conv_todisplay;

                str_ConvSendAddress_before = str_Conv;
            }
        }

        //*****************************************************************
        // メソッド名：TXT_SendAddress_Change
        // 概要：送信アドレス文字列変更時
        //*****************************************************************
        private void TXT_SendAddress_Change(object sender, TextChangedEventArgs e)
        {
            // A hidden transfer row counts as valid and clears its border.
            if (STK_SendAddress.Visibility == Visibility.Collapsed)
            {
                IsSendAddressValid = true;
                TXT_BorderChange(TXT_SendAddress, IsSendAddressValid);
                return;
            }
            string str_TXT = TXT_SendAddress.Text ?? "";
            string str_Conv = CMB_ConvSendAddress.SelectedValue?.ToString() ?? "";
            var SelectedItem = (PGItem)CMB_Command.SelectedItem;


            if (SysPm.bConnected)
            {
                if (string.IsNullOrEmpty(str_TXT))
                {
                    IsSendAddressValid = false;
                }

                else if(str_TXT.Length > TXT_SendAddress.MaxLength)
                {
                    // Text longer than MaxLength, which a programmatic assignment can produce, is
                    // invalid before any parsing; under HEX that means more than four digits.
                    IsSendAddressValid = false;
                }
                else
                {
                    //try文に避ける(16文字以上の入力でエラー落ち)
                    try
                    {
                        if (str_TXT.Length > 0)
                        {
                            int int_TXT;
                            switch (str_Conv)
                            {
                                case "HEX":
                                    int_TXT = Convert.ToInt32(str_TXT, 16);
                                    break;
                                case "DEC":
                                    int_TXT = Convert.ToInt32(str_TXT, 10);
                                    break;
                                case "OCT":
                                    int_TXT = Convert.ToInt32(str_TXT, 8);     //小数点なし・符号なし・八進数32bit
                                    break;
                                default:
                                    int_TXT = Convert.ToInt32(str_TXT, 16);
                                    break;
                            }

                            // Only the transfer start is checked, against the same range list as
                            // the start address. The byte count is not added to it.
                            if (!SelectedItem.AddressRange.Contains(int_TXT))
                            {
                                IsSendAddressValid = false;
                            }
                            else
                            {
                                IsSendAddressValid = true;
                            }
                        }
                    }

                    catch (Exception exe)
                    {
                        // A parse failure is logged and the flag keeps its previous value.
                        SysPm.log.Write("D," + "textBox.Text " + exe.Message);
                    }
                }
                TXT_BorderChange(TXT_SendAddress, IsSendAddressValid);
            }
        }

        #endregion

        #region 書込データ
        /// <summary>
        /// Filters keystrokes by the write-data radix, and BIN accepts only 0 and 1. Under ANK or
        /// an unknown radix ret stays false and any character is accepted; the text is checked
        /// later for length and the □ marker.
        /// </summary>
        private void TXT_WriteData_Input(object sender, TextCompositionEventArgs e)
        {
            string newText = e.Text;
            bool ret = false;

            string ConvAddress = (CMB_ConvWriteData.SelectedValue == null) ? "" : CMB_ConvWriteData.SelectedValue.ToString();

            switch (ConvAddress)
            {
                case "HEX":
                    ret = IsregexHEXTextAllowed(newText);
                    break;
                case "DEC":
                    ret = IsregexDECTextAllowed(newText);
                    break;
                case "OCT":
                    ret = IsregexOCTTextAllowed(newText);
                    break;
                case "BIN":
                    ret = IsregexBINTextAllowed(newText);
                    break;
                case "ANK":
                    ret = false;
                    break;
                default:
                    ret = false;
                    break;
            }

            e.Handled = ret;
        }

        /// <summary>
        /// Keystroke filter for the code 22 ID box, which offers only HEX, DEC and OCT.
        /// </summary>
        private void TXT_WriteData_Input4C22(object sender, TextCompositionEventArgs e)
        {
            string newText = e.Text;
            bool ret = false;

            string ConvAddress = (CMB_ConvWriteData4C22.SelectedValue == null) ? "" : CMB_ConvWriteData4C22.SelectedValue.ToString();

            switch (ConvAddress)
            {
                case "HEX":
                    ret = IsregexHEXTextAllowed(newText);
                    break;
                case "DEC":
                    ret = IsregexDECTextAllowed(newText);
                    break;
                case "OCT":
                    ret = IsregexOCTTextAllowed(newText);
                    break;
                default:
                    ret = false;
                    break;
            }

            e.Handled = ret;
        }

        //*****************************************************************
        // メソッド名：CMB_ConvWriteData_SelectionChanged
        // 概要：書込データの進数形式コンボ変更時 引数：sender, e
        //*****************************************************************
        private void CMB_ConvWriteData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Converts the write data to the new radix one byte at a time, only while the write
            // row is shown. The new radix is recorded as WriteData_preForm only inside this block.
            if (STK_WriteData.Visibility == Visibility.Visible)
            {
                string ConvertResult = (CMB_ConvWriteData.SelectedValue == null ? "" : CMB_ConvWriteData.SelectedValue.ToString());

                string str_TXT = TXT_WriteData.Text; // TXT_WriteDataの内容を代入

                //入力結果を保存する変数
                string ResultOfBunkie = "";
                string str_Conv_todisplay = "";
                string str_Char = "";

                int int_TXT = 0;

                // Each pass reads one byte in the old radix (two hex digits, three decimal or
                // octal digits, eight binary digits or one ANK character) and appends it in the
                // new radix. The increments inside the blocks plus the loop's own j++ skip a whole
                // group. Substring needs whole groups, the form TXT_WriteData_Leave pads to. HEX
                // '4142' becomes DEC '065066', BIN '0100000101000010' or ANK 'AB'.
                if (str_TXT.Length > 0) //文字列が存在しないならスルー
                {
                    for (int j = 0; j < str_TXT.Length; ResultOfBunkie += str_Conv_todisplay, j++)
                    {
                        int_TXT = 0;
                        if (WriteData_preForm == "ANK") //ANKが選ばれていたとき
                        {
                            // □ stands for a byte that ANK could not show. Its value comes back
                            // from WriteData_preValue at the same position, or is 0 if the array
                            // is missing or too short.
                            if (str_TXT[j] == '□')
                            {
                                int_TXT = (WriteData_preValue != null && j < WriteData_preValue.Length) ? WriteData_preValue[j] : 0;
                                str_Char = str_TXT.Substring(j, 1);
                            }
                            else
                            {
                                str_Char = str_TXT.Substring(j, 1);
                                // Other characters take their first Shift_JIS byte, so a
                                // double-byte character keeps only its lead byte.
                                int_TXT = encoding.GetBytes(str_Char)[0];
                            }
                        }
                        if (WriteData_preForm == "HEX") //HEXが選ばれていたとき
                        {
                            str_Char = str_TXT.Substring(j, 2); //左から2文字を取り出して16進数に直す
                            int_TXT = Convert.ToInt32(str_Char, 16);
                            j++;
                        }
                        if (WriteData_preForm == "DEC") //DECが選ばれていたとき
                        {
                            str_Char = str_TXT.Substring(j, 3);
                            int_TXT = Convert.ToInt32(str_Char, 10);
                            j += 2;
                        }
                        if (WriteData_preForm == "OCT") //OCTが選ばれていたとき
                        {
                            str_Char = str_TXT.Substring(j, 3);
                            int_TXT = Convert.ToInt32(str_Char, 8);
                            j += 2;
                        }
                        if (WriteData_preForm == "BIN") //BINが選ばれていたとき
                        {
                            str_Char = str_TXT.Substring(j, 8);
                            int_TXT = Convert.ToInt32(str_Char, 2);
                            j += 7;
                        }
                        switch (ConvertResult)
                        {
                            case "HEX":
                                str_Conv_todisplay = int_TXT.ToString("X02");
                                break;

                            case "OCT":
                                str_Conv_todisplay = Convert.ToString(int_TXT, 8);
                                str_Conv_todisplay = str_Conv_todisplay.PadLeft(3, '0');
                                break;

                            case "BIN":
                                str_Conv_todisplay = Convert.ToString(int_TXT, 2);
                                str_Conv_todisplay = str_Conv_todisplay.PadLeft(8, '0');
                                break;

                            case "DEC":
                                str_Conv_todisplay = Convert.ToString(int_TXT, 10);
                                str_Conv_todisplay = str_Conv_todisplay.PadLeft(3, '0');
                                break;

                            case "ANK":
                                // Only 32–126 (printable ASCII) and 161–223 (Shift_JIS half-width
                                // katakana) become characters; any other value becomes □. The
                                // value passes through a two-digit hex string into one byte, which
                                // is decoded back into a single character.
                                if (int_TXT >= 32 && int_TXT <= 126 || int_TXT >= 161 && int_TXT <= 223)
                                {
                                    str_Conv_todisplay = int_TXT.ToString("X2");
                                    int ary_count = str_Conv_todisplay.Length / 2;
                                    var ary_Send = new byte[ary_count];
                                    for (int k = 0; k < ary_count; k++)
                                    {
                                        ary_Send[k] = Convert.ToByte(str_Conv_todisplay.Substring(k * 2, 2), 16);
                                    }
                                    str_Conv_todisplay = encoding.GetString(ary_Send);
                                }
                                else
                                {
                                    str_Conv_todisplay = "□";
                                }
                                break;

                            // An unknown target radix outputs nothing and clears
                            // WriteData_preForm. Later passes then match no old radix, read no
                            // group and advance one character at a time.
                            default:
                                str_Conv_todisplay = "";
                                WriteData_preForm = "";
                                break;
                        }
                    }
                    str_TXT = ResultOfBunkie;
                    TXT_WriteData.Text = str_TXT;
                }
                // Recorded even when the box is empty, so the next conversion starts from the
                // right radix.
                WriteData_preForm = ConvertResult; //次に使うとき用に使用した進数形式を保存
            }
            // Runs whether or not the row is shown. It re-pads the new text and rebuilds
            // WriteData_preValue for the new radix. Under ANK it leaves the array as it was, which
            // is what lets □ be restored on the way out of ANK.
            TXT_WriteData_Leave(null, null);
        }




        //*****************************************************************
        // メソッド名：CMB_ConvWriteData_SelectionChanged4C22
        // 概要：IDコード書込データの進数形式コンボ変更時 引数：sender, e
        //*****************************************************************
        private void CMB_ConvWriteData_SelectionChanged4C22(object sender, SelectionChangedEventArgs e)
        {

            // Converts the code 22 ID to the new radix while keeping its value. Overflow becomes
            // uint.MaxValue and bad digits become 0, so the box always receives a number: HEX
            // 'FFFFFFFF' becomes DEC '4294967295' or OCT '37777777777'. An empty box is written as
            // 0 in the new radix.
            if (STK_WriteData4C22.Visibility == Visibility.Visible)
            {
                string str_Conv = CMB_ConvWriteData4C22.SelectedValue?.ToString() ?? "";
                string str_TXT = (TXT_WriteData4C22.Text == null ? "" : TXT_WriteData4C22.Text);
                uint int_TXT = 0;

                if (!string.IsNullOrEmpty(TXT_WriteData4C22.Text))
                {
                    try
                    {
                        switch (str_ConvID_previous)
                        {
                            case "DEC":
                                int_TXT = Convert.ToUInt32(TXT_WriteData4C22.Text);
                                break;

                            case "OCT":
                                int_TXT = Convert.ToUInt32(TXT_WriteData4C22.Text, 8);
                                break;

                            case "HEX":
                            default:
                                int_TXT = Convert.ToUInt32(TXT_WriteData4C22.Text, 16);
                                break;
                        }
                    }
                    catch (OverflowException)
                    {
                        int_TXT = uint.MaxValue;
                    }
                    catch (FormatException)
                    {
                        int_TXT = 0;
                    }
                }

                if (str_Conv == "DEC")
                {
                    str_TXT = Convert.ToString(int_TXT);
                    TXT_WriteData4C22.MaxLength = 10;
                }
                else if (str_Conv == "OCT")
                {
                    // Cast to long because Convert.ToString has no unsigned overload that takes a
                    // base. The long keeps values above int.MaxValue positive.
                    str_TXT = Convert.ToString((long)int_TXT, 8);
                    TXT_WriteData4C22.MaxLength = 11;
                }
                else
                {
                    // X2 pads only to two digits: 5 gives '05' and 0x1234 gives '1234'. The send
                    // path pads to eight digits later.
                    str_TXT = int_TXT.ToString("X2");
                    TXT_WriteData4C22.MaxLength = 8;
                }
                TXT_WriteData4C22.Text = str_TXT;

                // Stored last so the next change parses the digits now shown.
                str_ConvID_previous = str_Conv;
            }
        }
        /// <summary>
        /// Checks the write data length against the byte count. While the code 22 row is shown, the
        /// check is handed to TXT_WriteData_Change4C22 instead.
        /// </summary>
        private void TXT_WriteData_Change(object sender, TextChangedEventArgs e)
        {
            var CommandContent = (PGItem)CMB_Command.SelectedItem;
            if (STK_WriteData4C22.Visibility == Visibility.Visible)
            {
                TXT_WriteData_Change4C22(null, e);
                return;
            }
            // With either the byte-count row or the write row hidden there is nothing to compare,
            // so the data counts as valid.
            if (STK_BytesCount.Visibility == Visibility.Collapsed || STK_WriteData.Visibility == Visibility.Collapsed)
                IsWriteDataValid = true;
            else
            {
                string writedataconv = CMB_ConvWriteData.SelectedValue?.ToString() ?? "";
                string bytecountconv = CMB_ConvBytesCount.SelectedValue?.ToString() ?? "";
                int n = 0;
                int stndWrtDtlngth = 0; //基準文字数を保存
                // n is how many characters one byte takes in the write radix. An unknown radix
                // gives 0, so only an empty box matches.
                switch (writedataconv) //それぞれの進数で数える単位を変更
                {
                    case "HEX":
                        // Uppercasing rewrites Text, which raises this handler again. The saved
                        // caret position is put back so typing continues where it was.
                        int selectionStart = TXT_WriteData.SelectionStart;
                        string currentText = TXT_WriteData.Text; 
                        string newText = currentText.ToUpper(); 
                        if (currentText != newText)
                        {
                            TXT_WriteData.Text = newText; 
                            TXT_WriteData.SelectionStart = selectionStart; 
                        }
                        n = 2;
                        break;
                    case "DEC":
                        n = 3;
                        break;
                    case "OCT":
                        n = 3;
                        break;
                    case "BIN":
                        n = 8;
                        break;
                    case "ANK":
                        n = 1;
                        break;
                    default:
                        n = 0;
                        break;
                }
                // Clear commands 30 and 35 send a single fill byte, so exactly n characters are
                // required whatever the byte count: two under HEX, eight under BIN.
                if (CommandContent.Code == "30" || CommandContent.Code == "35")
                {
                    stndWrtDtlngth = 1;
                    stndWrtDtlngth *= n;
                }
                else if (TXT_BytesCount.Text.Length > 0) //TXT_BytesCountのテキストをバイト数形式に合わせて文字列数にしてstndWrtDtlngthに保存
                {
                    // Otherwise the required length is the byte count times n. A HEX count of '10'
                    // (16 bytes) needs 32 HEX characters or 48 DEC characters. An empty count
                    // leaves the requirement at 0.
                    switch (bytecountconv)
                    {
                        case "HEX":
                            stndWrtDtlngth = Convert.ToInt32(TXT_BytesCount.Text, 16);
                            stndWrtDtlngth *= n;
                            break;
                        case "DEC":
                            stndWrtDtlngth= Convert.ToInt32(TXT_BytesCount.Text, 10);
                            stndWrtDtlngth *= n;
                            break;
                        case "OCT":
                            stndWrtDtlngth = Convert.ToInt32(TXT_BytesCount.Text, 8);
                            stndWrtDtlngth *= n;
                            break;
                        case "BIN":
                            stndWrtDtlngth = Convert.ToInt32(TXT_BytesCount.Text, 2);
                            stndWrtDtlngth *= n;
                            break;
                    }
                }
                // Only an exact length match is valid, so data that is too short and data that is
                // too long are both flagged.
                if (TXT_WriteData.Text.Length == stndWrtDtlngth) //文字列の長さが基準と合っていればそのままTrue
                {
                    IsWriteDataValid = true;
                }
                else
                {
                    IsWriteDataValid = false;
                }
                // Any □ left over from ANK conversion marks a byte that cannot be sent as typed,
                // so the data is invalid regardless of its length.
                if (TXT_WriteData.Text.Contains("□") == true) //変換できない文字(□)があれば無効
                {
                    IsWriteDataValid = false;
                }
            }
            // Border and button state follow the result.
            TXT_BorderChange(TXT_WriteData, IsWriteDataValid);
        }

        //*****************************************************************
        // メソッド名：TXT_WriteData_Change4C22
        // 概要：IDコード書込データ文字列変更時
        //*****************************************************************
        private void TXT_WriteData_Change4C22(object sender, TextChangedEventArgs e)
        {
            if (STK_WriteData4C22.Visibility != Visibility.Visible)
            {
                IsWriteDataValid = true;
            }
            else
            {
                // Valid only for a value from 1 to 4294967295. A value of 0 fails, an empty box
                // fails through one of the caught exceptions, and more than 32 bits raises
                // OverflowException. An unknown radix gives 0 and so fails.
                string str_Conv = CMB_ConvWriteData4C22.SelectedValue?.ToString() ?? "";
                try
                {
                    uint int_TXT = 0;
                    switch (str_Conv)
                    {
                        case "HEX":
                            // Same uppercase rewrite with caret restore as the main write box.
                            int selectionStart = TXT_WriteData4C22.SelectionStart;
                            string currentText = TXT_WriteData4C22.Text;
                            string newText = currentText.ToUpper();
                            if (currentText != newText)
                            {
                                TXT_WriteData4C22.Text = newText;
                                TXT_WriteData4C22.SelectionStart = selectionStart;
                            }
                            int_TXT = Convert.ToUInt32(TXT_WriteData4C22.Text, 16);
                            break;
                        case "DEC":
                            int_TXT = Convert.ToUInt32(TXT_WriteData4C22.Text, 10);
                            break;
                        case "OCT":
                            int_TXT = Convert.ToUInt32(TXT_WriteData4C22.Text, 8);
                            break;
                        default:
                            int_TXT = 0;
                            break;
                    }

                    if (int_TXT > 0 && int_TXT <= UInt32.MaxValue)
                    {
                        IsWriteDataValid = true;
                    }
                    else
                    {
                        IsWriteDataValid = false;
                    }
                }
                catch (OverflowException)
                {
                    IsWriteDataValid = false;
                }
                catch (FormatException)
                {
                    IsWriteDataValid = false;
                }
                catch (ArgumentOutOfRangeException)
                {
                    // 空欄の16進変換
                    IsWriteDataValid = false;
                }
            }
            TXT_BorderChange(TXT_WriteData4C22, IsWriteDataValid);
        }

        //書込みデータ
        //テキストボックスを離した時
        private void TXT_WriteData_Leave(object sender, EventArgs e)
        {
            // Pads the write data to whole groups for the current radix and records each byte's
            // value in WriteData_preValue for later radix changes. HEX 'abc' is uppercased and
            // padded to 'AB0C', then stored as 0xAB and 0x0C. Each Text assignment raises
            // TXT_WriteData_Change.
            string writeconv = (CMB_ConvWriteData.SelectedValue == null ? "" : CMB_ConvWriteData.SelectedValue.ToString());
            switch(writeconv)
            {
                case "HEX":
                    TXT_WriteData.Text = TXT_WriteData.Text.ToUpper(); //大文字にする
                    TXT_WriteData.Text = ConvertWriteDataToRightData(TXT_WriteData.Text, "HEX");
                    WriteData_preValue = new int[TXT_WriteData.Text.Length / 2];

                    for (int i = 0; i < TXT_WriteData.Text.Length / 2; i++)
                    {
                        WriteData_preValue[i] = Convert.ToInt32(TXT_WriteData.Text.Substring(i * 2, 2), 16);
                    }
                    break;

                case "DEC":
                    // DEC groups above 255 are clamped: '3001' becomes '255001' and is stored as
                    // 255 and 1.
                    TXT_WriteData.Text = ConvertWriteDataToRightData(TXT_WriteData.Text, "DEC");
                    WriteData_preValue = new int[TXT_WriteData.Text.Length / 3];

                    for (int i = 0; i < (TXT_WriteData.Text.Length) / 3; i++)
                    {
                        WriteData_preValue[i] = Convert.ToInt32(TXT_WriteData.Text.Substring(i * 3, 3), 10);
                    }
                    break;
                case "OCT":
                    // OCT uses the same three-digit groups with clamping, so '777' becomes '377'.
                    TXT_WriteData.Text = ConvertWriteDataToRightData(TXT_WriteData.Text, "OCT");
                    WriteData_preValue = new int[TXT_WriteData.Text.Length / 3];

                    for (int i = 0; i < (TXT_WriteData.Text.Length) / 3; i++)
                    {
                        WriteData_preValue[i] = Convert.ToInt32(TXT_WriteData.Text.Substring(i * 3, 3), 8);
                    }
                    break;
                case "BIN":
                    // BIN pads a trailing partial group on the left: '101' becomes '00000101',
                    // stored as 5.
                    TXT_WriteData.Text = ConvertWriteDataToRightData(TXT_WriteData.Text, "BIN");
                    WriteData_preValue = new int[TXT_WriteData.Text.Length / 8];

                    for (int i = 0; i < (TXT_WriteData.Text.Length) / 8; i++)
                    {
                        WriteData_preValue[i] = Convert.ToInt32(TXT_WriteData.Text.Substring(i * 8, 8), 2);
                    }
                    break;
                // ANK text is left as typed and WriteData_preValue is kept, so the values behind □
                // markers survive.
                case "ANK":
                    break;
            }
        }

        #endregion

        //*****************************************************************
        // メソッド名：CB_AllArea_Click 全領域
        // 概要：アドレス・バイト数
        //*****************************************************************
        private void CB_AllArea_Click(object sender, RoutedEventArgs e)
        {
            // Checking all-area disables the address and byte-count inputs and their radix combos.
            // Codes 50, 52 and 60 then send eight '*' instead of those values. The validity flags
            // of those boxes are not changed here.
            if (CB_AllArea.IsChecked == true)
            {
                TXT_Address.IsEnabled = false;
                TXT_BytesCount.IsEnabled = false;
                CMB_ConvAddress.IsEnabled = false;
                CMB_ConvBytesCount.IsEnabled = false;
            }
            else
            {
                TXT_Address.IsEnabled = true;
                TXT_BytesCount.IsEnabled = true;
                CMB_ConvAddress.IsEnabled = true;
                CMB_ConvBytesCount.IsEnabled = true;
            }
        }

        #endregion

        #region PG 送信/リセット処理

        //送信ボタン
        private async void BTN_Send_Click(object sender, RoutedEventArgs e)
        {
            // Disables the other tabs and every control for the exchange but leaves Clear enabled,
            // so a long or continuous exchange can be stopped. Afterwards All_EnabledChange(true)
            // recomputes antenna and button state from the current flags.
            SysPm.log.WriteLine("E,Click PG Send button.");

            Tab_EnabledChange(false);
            All_EnabledChange(false);
            BTN_Clear.IsEnabled = true;
            await Task.Delay(100);
            await AsyncBTN_Send_Click();

            All_EnabledChange(true);
            
            Tab_EnabledChange(true);
        }
        
        //送信ボタン
        private async Task AsyncBTN_Send_Click()
        {
            string str_SendCommand = null;
            string str_Command = null;
            int int_Address = 0;
            string str_Address;
            int int_BytesCount = 0;
            string str_BytesCount;
            int int_SendAddress = 0;
            string str_SendAddress;
            string str_WriteData = "";
            string str_SumCheck = null;
            string str_Page;
            // Antenna digit taken from the antenna combo.
            string str_ANT = string.Format("{0:0}", CMB_Antenna.SelectedValue);
            string str_StationNo = "0";



            // The header is '::', the station as one hex digit, the antenna digit and '?'; station
            // 1 on antenna 0 gives '::10?'. NFKC normalisation turns any full-width characters
            // into half-width ones.
            str_StationNo = SysPm.rap.wStationNo.ToString("X1");

            //アドレス指定番号の編集
            str_SendCommand = "::" +
                str_StationNo.Normalize(NormalizationForm.FormKC) +
                str_ANT +
                "?";
            string str_tmpCommand = null;
            PGItem SelectedItem = CMB_Command.SelectedItem as PGItem;
            if (SelectedItem != null)
            {
                str_tmpCommand = SelectedItem.Code;
            }

            // The command code follows the header. With no selection, nothing is appended.
            str_SendCommand += str_tmpCommand;

            int axis_Zokusei_tag = 0;
            if (i_zokusei_tag > 0) //自動応答
            {
                axis_Zokusei_tag = 1;
            }
            if (i_zokusei_tag == 2)
            {
                // Set only here and never cleared on this path, so continuous mode stays on until
                // Clear, a closed port or the attribute check below ends it.
                b_Continue = true;
            }
            // The attribute digit is 3 when the tag value is above 0, plus the ID value: tag 2
            // with ID 1 gives '4', and tag 0 with ID 0 gives '0'.
            str_Command = string.Format("{0:0}", ((axis_Zokusei_tag * 3) + i_zokusei_ID));

            //SendCommand
            b_Sending = true;

            // All_EnabledChange sets this button from the command's IsEnabled_Zokusei even while
            // disabling, so this tests whether the command takes attributes at all. Commands that
            // do not never run continuously.
            if (!BTN_Zokusei.IsEnabled)
            {
                b_Continue = false;
            }

            // Address, byte count and transfer address are each parsed in their radix and written
            // as four uppercase hex digits: DEC '7551' gives '1D7F' and OCT '20' gives '0010'.
            // Empty or unparsable text gives '0000'. When no radix is selected, the box is read as
            // decimal.
            if (TXT_Address.Text.Length > 0)
            {
                //4桁に変更
                try
                {
                    string str_Conv = (CMB_ConvAddress.SelectedValue == null ? "" : CMB_ConvAddress.SelectedValue.ToString());
                    switch (str_Conv)
                    {
                        case "HEX":
                            int_Address = Convert.ToInt32(TXT_Address.Text, 16);
                            str_Address = int_Address.ToString("X04");
                            break;

                        case "DEC":
                            int_Address = Convert.ToInt32(TXT_Address.Text, 10);
                            str_Address = int_Address.ToString("X04");
                            break;

                        case "OCT":
                            int_Address = Convert.ToInt32(TXT_Address.Text, 8);
                            str_Address = int_Address.ToString("X04");
                            break;
                        default:
                            int_Address = Convert.ToInt32(TXT_Address.Text, 10);
                            str_Address = int_Address.ToString("X04");
                            break;
                    }

                }
                catch
                {
                    str_Address = "0000";
                }
            }
            else
            {
                str_Address = "0000";
            }

            // Same four-digit conversion for the byte count: DEC '512' gives '0200'.
            if (TXT_BytesCount.Text.Length > 0)
            {
                //4桁に変更
                try
                {
                    string str_Conv = (CMB_ConvBytesCount.SelectedValue == null ? "" : CMB_ConvBytesCount.SelectedValue.ToString());
                    switch (str_Conv)
                    {
                        case "HEX":
                            int_BytesCount = Convert.ToInt32(TXT_BytesCount.Text, 16);
                            str_BytesCount = int_BytesCount.ToString("X04");
                            break;

                        case "DEC":
                            int_BytesCount = Convert.ToInt32(TXT_BytesCount.Text, 10);
                            str_BytesCount = int_BytesCount.ToString("X04");
                            break;

                        case "OCT":
                            int_BytesCount = Convert.ToInt32(TXT_BytesCount.Text, 8);
                            str_BytesCount = int_BytesCount.ToString("X04");
                            break;
                        default:
                            int_BytesCount = Convert.ToInt32(TXT_BytesCount.Text, 10);
                            str_BytesCount = int_BytesCount.ToString("X04");
                            break;
                    }

                }
                catch
                {
                    str_BytesCount = "0000";
                }
            }
            else
            {
                str_BytesCount = "0000";
            }

            // Same four-digit conversion for the transfer address, with '0000' for empty or
            // unparsable text.
            if (TXT_SendAddress.Text.Length > 0)
            {
                //4桁に変更
                try
                {
                    string str_Conv = (CMB_ConvSendAddress.SelectedValue == null ? "" : CMB_ConvSendAddress.SelectedValue.ToString());
                    switch(str_Conv)
                    {
                        case "HEX":
                            int_SendAddress = Convert.ToInt32(TXT_SendAddress.Text, 16);
                            str_SendAddress = int_SendAddress.ToString("X04");
                           break;

                        case "DEC":
                            int_SendAddress = Convert.ToInt32(TXT_SendAddress.Text, 10);
                            str_SendAddress = int_SendAddress.ToString("X04");
                            break;

                        case "OCT":
                            int_SendAddress = Convert.ToInt32(TXT_SendAddress.Text, 8);
                            str_SendAddress = int_SendAddress.ToString("X04");
                            break;
                        default:
                            int_SendAddress = Convert.ToInt32(TXT_SendAddress.Text, 10);
                            str_SendAddress = int_SendAddress.ToString("X04");
                            break;

                    }
                }
                catch
                {
                    str_SendAddress = "0000";
                }
            }
            else
            {
                str_SendAddress = "0000";
            }

            // Code 22 writes an ID instead of data. DEC and OCT values become eight hex digits,
            // while HEX text is only uppercased and padded to eight when appended. Empty or
            // unparsable text gives 00000000, and an unknown radix gives an empty string.
            if (str_tmpCommand == "22")
            {
                str_WriteData = TXT_WriteData4C22.Text;
                string str_Conv = CMB_ConvWriteData4C22.SelectedValue?.ToString() ?? "";

                if (TXT_WriteData4C22.Text.Length > 0)
                {
                    try
                    {
                        if (str_Conv == "HEX")
                        {
                            str_WriteData = str_WriteData.ToUpper();
                        }
                        else if (str_Conv == "DEC")
                        {
                            str_WriteData = Convert.ToUInt32(str_WriteData).ToString("X8");
                        }
                        else if (str_Conv == "OCT")
                        {
                            str_WriteData = Convert.ToUInt32(str_WriteData, 8).ToString("X8");
                        }
                        else
                        {
                            str_WriteData = "";
                        }
                    }
                    catch
                    {
                        str_WriteData = "00000000";
                    }
                }
                else
                {
                    str_WriteData = "00000000";
                }
            }
            else
            {
                // Other commands turn the write data into hex pairs. ConvertWriteData pads and
                // converts the numeric radices, and ANK is converted here byte by byte through
                // Shift_JIS, so 'AB' gives '4142'. A failure or an empty box gives '00', and an
                // unknown radix gives an empty string.
                str_WriteData = TXT_WriteData.Text;
                string conv_WriteData = CMB_ConvWriteData.SelectedValue?.ToString() ?? "";

                if (TXT_WriteData.Text.Length > 0)
                {
                    try
                    {
                        string ConvText = "";
                        switch (conv_WriteData)
                        {
                            case "HEX":
                                str_WriteData = ConvertWriteData(str_WriteData, "HEX");
                                break;
                            case "DEC":
                                str_WriteData = ConvertWriteData(str_WriteData, "DEC");
                                break;
                            case "OCT":
                                str_WriteData = ConvertWriteData(str_WriteData, "OCT");
                                break;
                            case "BIN":
                                str_WriteData = ConvertWriteData(str_WriteData, "BIN");
                                break;
                            case "ANK":
                                ConvText = str_WriteData;
                                str_WriteData = "";
                                byte[] bytes = encoding.GetBytes(ConvText);
                                for (int i = 0; i < bytes.Length; i++)
                                {
                                    str_WriteData += bytes[i].ToString("X2");
                                }

                                break;

                            default:
                                ConvText = str_WriteData;
                                str_WriteData = "";
                                break;
                        }
                    }
                    catch
                    {
                        str_WriteData = "00";
                    }
                }
                else
                {
                    str_WriteData = "00";
                }
            }
            //PS_USB接続時でも送信可能なコマンドか
            bool flg = false;


            //コマンドにより送信データを結合して送信コマンドを作成する
            switch (str_tmpCommand)
            {
                // Most tag commands append '**', the attribute digit, their four-digit fields,
                // 'H', the ID code when an ID is selected, and then any write data. Code 10 at
                // address 0x0010 for 4 bytes, with station 1, antenna 0 and attribute 0, gives
                // '::10?10**000100004H' before the sum check.
                case "10":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                // No address fields, so the attribute digit is followed directly by 'H'.
                case "12":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                // The transfer address follows the byte count.
                case "13":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += str_SendAddress;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "14":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += str_SendAddress;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                // No '**' marker and no attribute digit. flg marks it as sendable on a PS USB
                // link.
                case "15":
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += "H";
                    flg = true;
                    break;

                case "1C":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    
                    // The page comes from the page combo and is padded to four digits, so page 3
                    // sends '0003'. No ID code is appended.
                    str_Page = string.Format("{0:0}", CMB_Page.SelectedValue);

                    str_Page = str_Page.PadLeft(4, '0');

                    str_SendCommand += str_Page;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += "H";
                    break;
                case "20":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    // Write data is cut or zero-padded to exactly two hex digits per byte. With 3
                    // bytes, '4142' is sent as '414200'; with 1 byte, as '41'.
                    if (int_BytesCount * 2 < str_WriteData.Length)
                    {
                        str_SendCommand += str_WriteData.Substring(0, int_BytesCount * 2);
                    }
                    else
                    {
                        while (int_BytesCount * 2 > str_WriteData.Length)
                        {
                            str_WriteData = str_WriteData + "00";
                        }
                        str_SendCommand += str_WriteData;
                    }
                    break;

                case "22":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }

                    // Left-padded to eight and then cut to eight: 'ABC' sends '00000ABC' and an
                    // empty string sends '00000000'.
                    str_SendCommand += str_WriteData.PadLeft(8, '0').Substring(0,8);
                    break;

                case "23":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += str_SendAddress;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "24":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += str_SendAddress;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;
                case "25":
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += "H";
                    if (int_BytesCount * 2 < str_WriteData.Length)
                    {
                        str_SendCommand += str_WriteData.Substring(0, int_BytesCount * 2);
                    }
                    else
                    {
                        while (int_BytesCount * 2 > str_WriteData.Length)
                        {
                            str_WriteData = str_WriteData + "00";
                        }
                        str_SendCommand += str_WriteData;
                    }
                    flg = true;
                    break;

                case "2C":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_Page = string.Format("{0:0}", CMB_Page.SelectedValue);

                    str_Page = str_Page.PadLeft(4, '0');

                    str_SendCommand += str_Page;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += "H";
                    if (int_BytesCount * 2 < str_WriteData.Length)
                    {
                        str_SendCommand += str_WriteData.Substring(0, int_BytesCount * 2);
                    }
                    else
                    {
                        while (int_BytesCount * 2 > str_WriteData.Length)
                        {
                            str_WriteData = str_WriteData + "00";
                        }
                        str_SendCommand += str_WriteData;
                    }
                    break;

                case "30":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }

                    // Only the first two hex digits, one byte, are sent as the fill value.
                    str_SendCommand += str_WriteData.Substring(0, 2);

                    break;

                case "31":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "35":
                    // No '**' marker or attribute digit, one fill byte, and sendable on PS USB.
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += "H";

                    str_SendCommand += str_WriteData.Substring(0, 2);

                    flg = true;
                    break;

                case "36":
                    // Header and code only, sendable on PS USB.
                    flg = true;
                    break;
                case "37":
                    //選択されているINITターゲットの対象値をstr_SendCommandに入れる
                    string str_InitTarget = string.Format("{0:0}", CMB_InitTarget.SelectedValue);
                    // The init target value is appended with no 'H' and no other fields.
                    str_SendCommand += str_InitTarget;
                    flg = true;
                    break;

                case "40":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += str_SendAddress;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "41":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += str_Address;
                    str_SendCommand += str_BytesCount;
                    str_SendCommand += str_SendAddress;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "50":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;

                    // With all-area checked, eight '*' stand in for address and byte count.
                    if (CB_AllArea.IsChecked == true)
                    {
                        str_SendCommand += "********";
                    }
                    else
                    {
                        str_SendCommand += str_Address;
                        str_SendCommand += str_BytesCount;
                    }

                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "51":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "52":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    if (CB_AllArea.IsChecked == true)
                    {
                        str_SendCommand += "********";
                    }
                    else
                    {
                        str_SendCommand += str_Address;
                        str_SendCommand += str_BytesCount;
                    }

                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "53":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "55":
                    // Header and code only, sendable on PS USB.
                    flg = true;
                    break;

                case "60":
                    str_SendCommand += "*";
                    str_SendCommand += "*";

                    str_SendCommand += str_Command;
                    if (CB_AllArea.IsChecked == true)
                    {
                        str_SendCommand += "********";
                    }
                    else
                    {
                        str_SendCommand += str_Address;
                        str_SendCommand += str_BytesCount;
                    }

                    str_SendCommand += "H";

                    if (i_zokusei_ID > 0)
                    {
                        str_SendCommand += str_zokusei_IDcode;
                    }
                    break;

                case "71":
                    flg = true;
                    break;


            }

            //チェックサム算出
            str_SumCheck = Communication.CalculateSumCheck(str_SendCommand, 3, str_SendCommand.Length);
            // Communication.CalculateSumCheck is given the frame together with 3 and the frame
            // length. Its result and a carriage return end the frame.
            str_SendCommand = str_SendCommand + str_SumCheck + "\r";

            //PS_USB接続時は送信可能なコマンドのみ送信する
            if (SysPm.rap.rbPS == EmPS.PS_USB && flg == false)
            {
                // On a PS USB link only commands that set flg are sent. For the others an error is
                // shown and nothing is transmitted.
                cMessageBox.Show(Properties.Resources.ErrorMess_PS_USB);
            }
            else
            {
                await Access_Controller(str_SendCommand);
            }
            // Cleared on every path, including the refusal above, so Clear can send its own frame
            // afterwards.
            b_Sending = false;
        }

        //Clearボタン
        private async void BTN_clear_Click(object sender, RoutedEventArgs e)
        {
            // Stops any running exchange and sends a code 70 frame, or leaves that sending to the
            // exchange that is already running.
            SysPm.log.WriteLine("E,Click PG Reset button.");

            Tab_EnabledChange(false);
            All_EnabledChange(false);

            await Task.Delay(100);
            // Raising the reset flag ends the polling wait in a running Access_Controller, and
            // clearing b_Continue stops repetition. If a send is in progress, this handler sends
            // nothing and the running loop sends the code 70 frame itself.
            b_ResetButtonPusshed = true;
            b_Continue = false;
            if (!b_Sending)
            {
                //送信コマンド（送信電文）の文字列作成
                string str_ANT = string.Format("{0:0}", CMB_Antenna.SelectedValue);
                string str_StationNo = "0";
                str_StationNo = SysPm.rap.wStationNo.ToString("X1");

                string str_SendCommand = "::" + 
                    str_StationNo.Normalize(NormalizationForm.FormKC) + 
                    str_ANT + 
                    "?";
                // A code 70 frame has no fields: station 1 on antenna 0 gives '::10?70' plus the
                // sum check.
                str_SendCommand += "70";

                string str_SumCheck = Communication.CalculateSumCheck(str_SendCommand, 3, str_SendCommand.Length);
                str_SendCommand = str_SendCommand + str_SumCheck + "\r";

                await Access_Controller(str_SendCommand);
                // Cleared after the exchange so a later send is not cut short.
                b_ResetButtonPusshed = false;
            }

            All_EnabledChange(true);
            Tab_EnabledChange(true);

        }

        //コマンドの送受信
        private async Task Access_Controller(string str_SendCommand)
        {
            string str_response = ""; //送受信メソッドから帰ってきたデータを格納する
            string str_Station_Num = "0"; //局番
            str_Station_Num = SysPm.rap.wStationNo.ToString("X1");
            bool b_continueus = false;
            // Each pass shows the frame and sends it. While b_Sending is still set, it polls every
            // 50 ms for one more frame until one arrives, the port closes or Clear raises the
            // reset flag.
            while (true)
            {
                TXT_SendCommand.Text = str_SendCommand.Replace("\r", "");
                TXT_ReceiveResponse.Text = "";
                if (b_Continue)
                {
                    TXT_Result.Text = "無制限通信待機中";
                }
                else
                {
                    TXT_Result.Text = "受信待機中";
                }
                TXT_Data.Text = "";
                str_response = await Access_Controller_Sub(str_SendCommand);

                // b_Sending is still set only when Access_Controller_Sub returned without a '%'
                // reply. The follow-up frame that arrives replaces the first reply for display.
                if (b_Sending)
                {
                    do
                    {
                        if (!Communication.IS_Comm_Opened())
                        {
                            b_Continue = false;
                            b_continueus = false;
                            break;
                        }
                        if (Communication.IsQueueData(1))
                        {
                            // Waits up to 10000 for the queued frame, logs it without its last
                            // character and uses it as the reply to display.
                            byte[] bytebuf = await Communication.RecieveWait30D(10000);
                            str_response = encoding.GetString(bytebuf);
                            string temp = SysPm.NowIF.ToString();
                            SysPm.log.WriteLine("R," + temp + " : " + str_response.Substring(0, str_response.Length - 1));

                            break;
                        }
                        await Task.Delay(50);
                    } while (!b_ResetButtonPusshed);

                    // A Clear during the wait marks the exchange to close with a code 70 frame
                    // below.
                    if (b_ResetButtonPusshed) //Clearボタンの指令を受けたらb_continueus = true
                    {
                        b_continueus = true;
                    }
                    b_ResetButtonPusshed = false;
                }

                //応答コマンドにより、画面へ表示する文字列作成。
                DisplayResult(str_response);

                // Offset 4 holds the reply type. A '#' reply pauses 300 ms before going on. A '%'
                // reply sends a code 70 frame built from the first four characters of the sent
                // frame ('::', station and antenna) without showing it.
                if (str_response.Length > 4)
                {
                    if (str_response[4] == '#')
                    {
                        await Task.Delay(300);
                    }
                    if (str_response[4] == '%')
                    {
                        //送信コマンドをリセットコマンドに変える
                        string str_Reset = str_SendCommand.Substring(0, 4) + "?70";
                        string str_SumChk = Communication.CalculateSumCheck(str_Reset, 3, str_Reset.Length);
                        str_Reset = str_Reset + str_SumChk + "\r";

                        //レスポンスエラー時はRS485を有効化するためリセットコマンド送信する。
                        await Task.Delay(10);
                        await Communication.Comm_Access_Contoroller(encoding.GetBytes(str_Reset), 3000, false); //通信制御メソッド（有線）
                    }
                }

                // Without continuous mode, the loop leaves after one pass unless b_continueus is
                // set, by a Clear during the wait or by an earlier continuous pass; in that case a
                // code 70 frame is sent and shown, and the loop ends. In continuous mode the frame
                // is sent again after 50 ms.
                if(!b_Continue)
                {
                    if(!b_continueus)
                    {
                        break;
                    }
                    await Task.Delay(5);
                    // The code 70 frame reads the antenna combo again and uses the station
                    // captured at the start.
                    string str_ANT2 = string.Format("{0:0}", CMB_Antenna.SelectedValue);
                    string str_ResetCommand = "::" + str_Station_Num.Normalize(NormalizationForm.FormKC) + str_ANT2 + "?70";
                    string str_SumChk_to_display = Communication.CalculateSumCheck(str_ResetCommand, 3, str_ResetCommand.Length);
                    str_ResetCommand = str_ResetCommand + str_SumChk_to_display + "\r";
                    TXT_SendCommand.Text = str_ResetCommand.Replace("\r", "");
                    TXT_ReceiveResponse.Text = "";
                    TXT_Result.Text = "受信待機中";
                    TXT_Data.Text = "";
                    // b_Sending is cleared first, so Access_Controller_Sub does not return the
                    // first reply to this frame but waits for later frames as described there.
                    b_Sending = false;
                    str_response = await Access_Controller_Sub(str_ResetCommand);
                    DisplayResult(str_response);
                    break ;
                }
                await Task.Delay(50);
                b_continueus = true;
            }
        }


        //送信した後の応答コマンド
        private static async Task<string> Access_Controller_Sub(string str_SendCommand)
        {
            // Clears the receive queue, sends the frame with a 3000 timeout argument and returns
            // the reply text, or an empty string when nothing comes back. A reply of 5 characters
            // or fewer is returned as is.
            string str_response = "";

            //キューのクリア
            Communication.ClearQueue30D();

            //送信
            Byte[] bytebuf = await Communication.Comm_Access_Contoroller(Encoding.GetEncoding("shift_jis").GetBytes(str_SendCommand), 3000, true);

            if (bytebuf != null)
            {
                //制御先からの応答を受け取る
                str_response = Encoding.GetEncoding("shift_jis").GetString(bytebuf);
                if (str_response.Length > 5)
                {
                    // For a reply that is not '$', a '%' error clears b_Sending and is returned at
                    // once. Any other type waits up to 260000 for one more frame, which is only
                    // logged.
                    if (str_response.Substring(4, 1) != "$")
                    {
                        if (str_response.Substring(4, 1) == "%")
                        {
                            b_Sending = false;
                            return str_response;
                        }
                        bytebuf = await Communication.RecieveWait30D(260000);

                        if (bytebuf != null)
                        {
                            string str_Received = Encoding.GetEncoding("shift_jis").GetString(bytebuf);
                            string temp = SysPm.NowIF.ToString();
                            SysPm.log.WriteLine("R," + temp + " : " + str_Received.Substring(0, str_Received.Length - 1));
                        }
                    }
                    // While b_Sending is set, the first reply is returned. Otherwise another frame
                    // is awaited and returned in its place when one arrives.
                    if(b_Sending)
                    {
                        return str_response;
                    }
                }
                else
                {
                    return str_response;
                }
                bytebuf = await Communication.RecieveWait30D(260000);

                //制御先からの応答を受け取る
                if (bytebuf != null)
                {
                    str_response = Encoding.GetEncoding("shift_jis").GetString(bytebuf);
                    string temp = SysPm.NowIF.ToString();
                    SysPm.log.WriteLine("R," + temp + " : " + str_response.Substring(0, str_response.Length - 1));
                }


            }

            return str_response;
        }

        //画面に表示する文字列を作成
        void DisplayResult(string str_response)
        {
            // Shows the raw reply, then acts on the type at offset 4. '#' extracts and converts
            // the data part, '%' appends the error text for the two-digit code at offset 7, and
            // '$' clears the data and raw text. Replies of 6 characters or fewer show the timeout
            // text. Any exception is logged, and the display keeps whatever was set before it.
            try
            {

                TXT_ReceiveResponse.Text = str_response.Replace("\r", "");
            
            //応答電文を解析し表示する。
            if (str_response.Length > 6)
            {
                // The two-character reply code at offset 5 decides where the data part starts and
                // sets dataPos, the position after which characters count as trailing status.
                string str_Ansower = str_response.Substring(5, 2);
                string str_resData="";
                int dataPos = 999;
                int bytecount = 0;
                string ResDataConv = "HEX";

                //正常応答のデータ部を判定
                if(str_response.Substring(4,1) == "#")
                {
                    switch (str_Ansower)
                    {
                        //0x10コマンドの応答であれば、データ部の開始位置は19、電文終端より3文字前までがデータ部。
                        case "10":
                            // Code 10: data starts at 19 and runs to 3 characters before the end.
                            // dataPos is 22 plus twice the byte count, read as four hex digits at
                            // offset 14, so a count of 0004 gives dataPos 30.
                            if (str_response.Length > 22)
                            {
                                str_resData = str_response.Substring(19, str_response.Length - 19 - 3);
                            }

                            //応答電文のMC読出しバイト数(Hex)を10進数に変換
                            bytecount = (Convert.ToInt32(str_response.Substring(14, 4), 16));

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 22 + bytecount * 2;
                            ResDataConv = "HEX";
                            break;

                        case "12":
                            //0x12の応答であれば、データ部の開始位置は11、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 14)
                            {
                                str_resData = str_response.Substring(11, str_response.Length - 11 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 22;
                            ResDataConv = "HEX";
                            break;

                        case "13":
                            //0x13の応答であれば、データ部の開始位置は23、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 26)
                            {
                                str_resData = str_response.Substring(23, str_response.Length - 23 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 26;
                            ResDataConv = "HEX";
                            break;

                        case "14":
                            //0x14の応答であれば、データ部の開始位置は23、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 26)
                            {
                                str_resData = str_response.Substring(23, str_response.Length - 23 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 26;
                            ResDataConv = "HEX";
                            break;

                        // Code 15 follows the same pattern, with data from 16, the count at offset
                        // 11, and dataPos 19 plus twice the count.
                        case "15":
                            //0x15の応答であれば、データ部の開始位置は16、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 19)
                            {
                                str_resData = str_response.Substring(16, str_response.Length - 16 - 3);
                            }

                            //応答電文のMC読出しバイト数(Hex)を10進数に変換
                            bytecount = (Convert.ToInt32(str_response.Substring(11, 4), 16));

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 19 + bytecount * 2;
                            ResDataConv = "HEX";
                            break;

                        case "1C":
                            //0x1Cの応答であれば、データ部の開始位置は19、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 22)
                            {
                                str_resData = str_response.Substring(19, str_response.Length - 19 - 3);
                            }

                            // dataPos equals the reply length, so no tail is ever treated as
                            // trailing status for this code.
                            dataPos = str_response.Length;
                            ResDataConv = "HEX";
                            break;

                        case "20":
                            //0x20の応答であれば、データ部の開始位置は19、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 22)
                            {
                                str_resData = str_response.Substring(19, str_response.Length - 19 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 22;
                            ResDataConv = "HEX";
                            break;

                        case "22":
                            //0x22の応答であれば、データ部の開始位置は11、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 14)
                            {
                                str_resData = str_response.Substring(11, str_response.Length - 11 - 3);
                            }
                            
                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 14;
                            ResDataConv = "HEX";
                            break;
                        case "23":
                            //0x23の応答であれば、データ部の開始位置は23、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 26)
                            {
                                str_resData = str_response.Substring(23, str_response.Length - 23 - 3);
                            }
                            
                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 26;
                            ResDataConv = "HEX";
                            break;

                        case "24":
                            //0x24の応答であれば、データ部の開始位置は23、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 26)
                            {
                                str_resData = str_response.Substring(23, str_response.Length - 23 - 3);
                            }
                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 26;
                            ResDataConv = "HEX";
                            break;

                        case "25": //アドレス+バイト数＋データ
                            //0x25の応答であれば、データ部の開始位置は16、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 19)
                            {
                                str_resData = str_response.Substring(16, str_response.Length - 16 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 19;
                            ResDataConv = "HEX";
                            break;

                        case "2C":
                            //0x2Cの応答であれば、データ部の開始位置は21、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 24)
                            {
                                str_resData = str_response.Substring(21, str_response.Length - 21 - 3);
                            }

                            // Code 2C: data from 21, dataPos 24.
                            dataPos = 24;
                            ResDataConv = "HEX";
                            break;

                        case "30":
                            //0x30の応答であれば、データ部の開始位置は19、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 22)
                            {
                                str_resData = str_response.Substring(19, str_response.Length - 19 - 3);
                            }
                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 22;
                            ResDataConv = "HEX";
                            break;

                        case "31":
                            //0x31の応答であれば、データ部の開始位置は11、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 14)
                            {
                                str_resData = str_response.Substring(11, str_response.Length - 11 - 3);
                            }
                            
                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 14;
                            ResDataConv = "HEX";
                            break;

                        case "35":
                            //0x35の応答であれば、データ部の開始位置は16、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 19)
                            {
                                str_resData = str_response.Substring(16, str_response.Length - 16 - 3);
                            }
                           
                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 19;
                            ResDataConv = "HEX";
                            break;

                        // Codes 36, 37, 55 and 70 carry no data, so only the result text is shown
                        // for them.
                        case "36":
                            //0x36の応答にはデータ部なし
                            str_resData = "";

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 10;
                            ResDataConv = "HEX";
                            break;

                        case "37":
                            //0x37の応答にはデータ部なし
                            str_resData = "";

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 10;
                            ResDataConv = "HEX";
                            break;

                        case "40":
                            //0x40の応答であれば、データ部の開始位置は23、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 26)
                            {
                                str_resData = str_response.Substring(23, str_response.Length - 23 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 26;
                            ResDataConv = "HEX";
                            break;

                        case "41":
                            //0x41の応答であれば、データ部の開始位置は23、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 26)
                            {
                                str_resData = str_response.Substring(23, str_response.Length - 23 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 26;
                            ResDataConv = "HEX";
                            break;

                        // Code 50: data from 19 like code 52, but dataPos is 24 instead of 22.
                        case "50":
                            //0x50の応答であれば、データ部の開始位置は19、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 22)
                            {
                                str_resData = str_response.Substring(19, str_response.Length - 19 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 24;
                            ResDataConv = "HEX";
                            break;

                        case "51":
                            //0x51の応答であれば、データ部の開始位置は11、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 14)
                            {
                                str_resData = str_response.Substring(11, str_response.Length - 11 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 14;
                            ResDataConv = "HEX";
                            break;

                        case "52":
                            //0x52の応答であれば、データ部の開始位置は19、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 22)
                            {
                                str_resData = str_response.Substring(19, str_response.Length - 19 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 22;
                            ResDataConv = "HEX";
                            break;

                        case "53":
                            //0x53の応答であれば、データ部の開始位置は11、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 14)
                            {
                                str_resData = str_response.Substring(11, str_response.Length - 11 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 16;
                            ResDataConv = "HEX";
                            break;

                        case "55":
                            //0x55の応答にはデータ部なし
                            str_resData = "";

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 10;
                            ResDataConv = "HEX";
                            break;

                        case "60":
                            //0x60の応答であれば、データ部の開始位置は19、電文終端より3文字前までがデータ部。
                            if (str_response.Length > 22)
                            {
                                str_resData = str_response.Substring(19, str_response.Length - 19 - 3);
                            }

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 22;
                            ResDataConv = "HEX";
                            break;

                        case "70":
                            //0x70の応答にはデータ部なし
                            str_resData = "";

                            //データ部の、表示可能な有効データの最後の位置を取得
                            dataPos = 10;
                            ResDataConv = "HEX";
                            break;

                    }
                }
                //応答結果を判定結果として取得
                string str_Result_conv = "";

                //#応答正常
                if(str_response.Substring(4,1) == "#")
                {
                    // Emptied on every '#' reply, so a reply without data leaves nothing for a
                    // later display-radix change.
                    str_LastReadData = "";
                    str_Result_conv = Properties.Resources.CommRessOK;
                    // Characters past dataPos are trailing status. The tail taken from dataPos−3,
                    // with length (length − dataPos), adds a note when it starts with 'W', and
                    // that many characters are cut from the end of the data. Code 10 with 4 bytes
                    // and a 35-character reply: dataPos is 30, the data is 13 characters from 19,
                    // the tail is 5 characters from 27, and the data is trimmed to 8.
                    if (dataPos < str_response.Length)
                    {
                        string tmpstr = str_response.Substring(dataPos-3, str_response.Length - dataPos);
                        if (tmpstr.Length > 0)
                        {
                            if (tmpstr.Substring(0, 1) == "W")
                            {
                                str_Result_conv += Properties.Resources.CommRessPSDown;
                            }
                            if (str_resData.Length > tmpstr.Length) //Dataが存在する場合
                            {
                                str_resData = str_resData.Substring(0, str_resData.Length - tmpstr.Length); //Dataの最後のW分の文字列を削除
                            }
                        }
                    }
                    
                    //TXT_Dataに、応答電文のデータ部を表示する。
                    if (str_resData.Length > 0)
                    {
                            int int_DataHEX = 0;
                            string str_Conv_todisplay = "";
                            string str_DataHEX;
                            string convresult = "HEX";
                            // Raw data is stored before conversion so
                            // CMB_ConvData_SelectionChanged can redraw it.
                            str_LastReadData = str_resData;
                            str_LastForm = ResDataConv;

                            // ResDataConv is HEX for every reply code, so each pass reads two hex
                            // digits as one byte and appends it in the display radix.
                            for (int byte_counter = 0; byte_counter < str_resData.Length; str_Conv_todisplay += str_DataHEX, byte_counter++)
                            {
                                if(ResDataConv == "ANK")
                                {
                                    str_DataHEX = str_resData.Substring(byte_counter, 1);
                                    int_DataHEX = str_DataHEX[0];
                                }
                                else
                                {
                                    str_DataHEX = str_resData.Substring(byte_counter, 2);
                                    byte_counter++;
                                    switch (ResDataConv)
                                    {
                                        case "HEX":
                                            int_DataHEX = Convert.ToInt32(str_DataHEX, 16);
                                            break;
                                        case "OCT":
                                            int_DataHEX = Convert.ToInt32(str_DataHEX, 8);
                                            break;
                                        case "BIN":
                                            int_DataHEX = Convert.ToInt32(str_DataHEX, 2);
                                            break;
                                        case "DEC":
                                            int_DataHEX = Convert.ToInt32(str_DataHEX, 10);
                                            break;
                                    }
                                }
                            convresult = (CMB_ConvertData.SelectedValue == null ? "" : CMB_ConvertData.SelectedValue.ToString());
                            // Under ANK display, any byte below 32 or above 223 replaces the whole
                            // output with a notice and stops the loop.
                            if (convresult == "ANK")
                            {
                                if (int_DataHEX < 32 || int_DataHEX > 223)
                                {
                                    str_Conv_todisplay = Properties.Resources.CommRessIncludeUnvisibleCharactor;
                                    break;
                                }
                            }
                            switch (convresult)
                            {
                                case "HEX":
                                    // Widths per radix: 0x41 shows as '41' in HEX, '101' in OCT,
                                    // '01000001' in BIN, '065' in DEC and 'A' in ANK.
                                    str_DataHEX = int_DataHEX.ToString("X02");
                                    break;

                                case "OCT":
                                    str_DataHEX = Convert.ToString(int_DataHEX, 8);
                                    str_DataHEX = str_DataHEX.PadLeft(3, '0');
                                    break;

                                case "BIN":
                                    str_DataHEX = Convert.ToString(int_DataHEX, 2);
                                    str_DataHEX = str_DataHEX.PadLeft(8, '0');
                                    break;

                                case "DEC":
                                    str_DataHEX = Convert.ToString(int_DataHEX, 10);
                                    str_DataHEX = str_DataHEX.PadLeft(3, '0');
                                    break;
                                case "ANK":
                                        str_DataHEX = int_DataHEX.ToString("X2");
                                        int ary_count = str_DataHEX.Length / 2;
                                        var ary_Send = new byte[ary_count];
                                        for (int k = 0; k < ary_count; k++)
                                        {
                                            ary_Send[k] = Convert.ToByte(str_DataHEX.Substring(k * 2, 2), 16);
                                        }
                                        str_DataHEX = encoding.GetString(ary_Send);
                                    break;
                                default:
                                    str_DataHEX = "";
                                    break;
                            }
                        }
                        str_resData = str_Conv_todisplay;

                        TXT_Data.Text = str_resData;
                    }
                    else
                    {
                        TXT_Data.Text = "";
                    }
                }

                //異常応答　エラー情報を表示する。
                if(str_response.Substring(4,1) == "%")
                {
                    string str_ErrorCode;
                    str_Result_conv = Properties.Resources.CommRessNG;

                    // The error code is the two characters at offset 7.
                    // Communication.ErrCode2ErrString supplies the text appended to the result.
                    str_ErrorCode = str_response.Substring(7, 2);

                    //エラーコードから、エラー要因を文字列で取得し連結する。
                    str_Result_conv += Communication.ErrCode2ErrString(str_ErrorCode);
                }

                //連続読み出し中応答　画面に表示するデータを全てクリアする。
                if(str_response.Substring(4,1) == "$")
                {
                    TXT_Data.Text = "";
                    TXT_ReceiveResponse.Text = "";
                }

                //画面にresultを表示
                TXT_Result.Text = str_Result_conv;
              }
            else
            {
                    // Six characters or fewer shows the timeout text; this includes the empty
                    // string returned when nothing arrived.
                    TXT_Result.Text = Properties.Resources.CommRessNGTimeOut;
                }
            }
            catch (Exception exe)
            {
                // Errors are logged with their stack trace and are not shown to the user.
                SysPm.log.WriteLine("ER, Exception " + exe.Message);
                SysPm.log.WriteLine("ER, " + exe.StackTrace);
            }
        }
            

        //画面表示を変換
        private void CMB_ConvData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Redraws the stored reply data in the newly chosen radix without contacting the
            // controller. str_LastForm is HEX, so each step reads two hex digits, and the same ANK
            // visibility rule as in DisplayResult applies.
            var com = CMB_ConvertData.SelectedValue == null ? "" : CMB_ConvertData.SelectedValue.ToString();

            string data_str = str_LastReadData;
            string str_Conv_todisplay = "";

            if (data_str.Length > 0)
            {

                int int_DataHEX;
                string str_Data_HEX;

                for (int byte_counter = 0; byte_counter < data_str.Length; byte_counter++, str_Conv_todisplay += str_Data_HEX)
                {
                    int_DataHEX = 0;
                    if (str_LastForm == "ANK")
                    {
                        int_DataHEX = data_str[byte_counter];
                    }
                    if (str_LastForm == "HEX")
                    {
                        int_DataHEX = Convert.ToInt32(data_str.Substring(byte_counter, 2), 16);
                        byte_counter++;
                    }
                    if (str_LastForm == "DEC")
                    {
                        int_DataHEX = Convert.ToInt32(data_str.Substring(byte_counter, 2), 10);
                        byte_counter++;
                    }
                    if (str_LastForm == "OCT")
                    {
                        int_DataHEX = Convert.ToInt32(data_str.Substring(byte_counter, 2), 8);
                        byte_counter++;
                    }
                    if (str_LastForm == "BIN")
                    {
                        int_DataHEX = Convert.ToInt32(data_str.Substring(byte_counter, 2), 2);
                        byte_counter++;
                    }

                    if (com == "ANK")
                    {
                        if (int_DataHEX < 32 || int_DataHEX > 223)
                        {
                            str_Conv_todisplay = Properties.Resources.CommRessIncludeUnvisibleCharactor;
                            break;
                        }
                    }
                    switch (com)
                    {
                        case "HEX":
                            str_Data_HEX = int_DataHEX.ToString("X02");
                            break;

                        case "OCT":
                            str_Data_HEX = Convert.ToString(int_DataHEX, 8);
                            str_Data_HEX = str_Data_HEX.PadLeft(3, '0');
                            break;

                        case "BIN":
                            str_Data_HEX = Convert.ToString(int_DataHEX, 2);
                            str_Data_HEX = str_Data_HEX.PadLeft(8, '0');
                            break;

                        case "DEC":
                            str_Data_HEX = Convert.ToString(int_DataHEX, 10);
                            str_Data_HEX = str_Data_HEX.PadLeft(3, '0');
                            break;

                        case "ANK":
                            str_Data_HEX = int_DataHEX.ToString("X2");
                            int ary_count = str_Data_HEX.Length / 2;
                            var ary_Send = new byte[ary_count];
                            for (int k = 0; k < ary_count; k++)
                            {
                                ary_Send[k] = Convert.ToByte(str_Data_HEX.Substring(k * 2, 2), 16);
                            }
                            str_Data_HEX = encoding.GetString(ary_Send);
                            break;

                        default:
                            str_Data_HEX = "";
                            break;
                    }
                }
                data_str = str_Conv_todisplay;
                TXT_Data.Text = data_str;
            }
            str_ConvData_before = com;
        }

        //Data変換
        private string ConvertWriteData(string str_SorceData, string str_ConvMode)
        {
            // Pads the text into whole groups, then turns each group into two hex digits; HEX is
            // returned with padding only. OCT '101102' and BIN '0100000101000010' both give
            // '4142'. ANK and any other mode return an empty string, and the send path converts
            // ANK itself.
            string str_ConvData = "";
            int data;
            string str_AfterConv = ConvertWriteDataToRightData(str_SorceData, str_ConvMode);
            switch (str_ConvMode)
            {
                case "HEX":
                    str_ConvData = str_AfterConv;
                    break;

                case "DEC":
                    for (int byte_counter = 0; byte_counter < str_AfterConv.Length; byte_counter += 3)
                    {
                        data = Convert.ToInt32(str_AfterConv.Substring(byte_counter, 3), 10);
                        str_ConvData += data.ToString("X02");
                    }
                    break;

                case "OCT":
                    for (int byte_counter = 0; byte_counter < str_AfterConv.Length; byte_counter += 3)
                    {
                        data = Convert.ToInt32(str_AfterConv.Substring(byte_counter, 3), 8);
                        str_ConvData += data.ToString("X02");
                    }
                    break;

                case "BIN":
                    for (int byte_counter = 0; byte_counter < str_AfterConv.Length; byte_counter += 8)
                    {
                        data = Convert.ToInt32(str_AfterConv.Substring(byte_counter, 8), 2);
                        str_ConvData += data.ToString("X02");
                    }
                    break;
            }

            return (str_ConvData);

        }

        //BytesカウントとWrite入力チェック変換
        private string ConvertWriteDataToRightData(string str_SorceData, string str_ConvMode)
        {
            // Splits the text into whole groups for the radix, clamps DEC, OCT and BIN groups
            // above 255 to 255, and left-pads a trailing partial group with zeros. Partial groups
            // are not clamped.
            string str_ConvData = "";
            string str_Data;
            int str_Length = str_SorceData.Length;
            int Complete = 0; //あまりなしで書込み完了
            int remind = 0; //変換するときにあまりを出す

            //送信用変数
            int DecimalToDec = 0;

            //初期化
            if (str_SorceData == null)
            {
                str_SorceData = "0";
                str_Length = 1;
            }

            switch (str_ConvMode)
            {
                case "HEX":
                    // HEX copies the pairs and pads a trailing single digit: 'ABC' becomes 'AB0C'.
                    Complete = ((str_Length / 2) * 2);
                    remind = (str_Length % 2);
                    for (int byte_counter = 0; byte_counter < Complete; byte_counter += 2)
                    {
                        str_Data = str_SorceData.Substring(byte_counter, 2);
                        str_ConvData = str_ConvData + str_Data;
                    }
                    if (remind > 0)
                    {
                        str_Data = "0" + str_SorceData.Substring((str_SorceData.Length - remind), remind);
                        str_ConvData = str_ConvData + str_Data;
                    }
                    break;
                case "DEC":
                    // DEC: '300' is clamped to '255' and a trailing '1' becomes '001', so '3001'
                    // gives '255001'. Whole groups are written back with D3.
                    Complete = ((str_Length / 3) * 3);
                    remind = (str_Length % 3);
                    for (int byte_counter = 0; byte_counter < Complete; byte_counter += 3)
                    {
                        str_Data = str_SorceData.Substring(byte_counter, 3);
                        DecimalToDec = Convert.ToInt32(str_Data, 10);
                        if(DecimalToDec > 255)
                        {
                            DecimalToDec = 255;
                        }
                        str_ConvData = str_ConvData + DecimalToDec.ToString("D3");
                    }
                    if (remind > 0)
                    {
                        if (remind == 1)
                        {
                            str_Data = "00" + str_SorceData.Substring((str_SorceData.Length - remind), remind);
                        }
                        else
                        {
                            str_Data = "0" + str_SorceData.Substring((str_SorceData.Length - remind), remind);
                        }
                        str_ConvData = str_ConvData + str_Data;
                    }
                    break;

                case "OCT":
                    // OCT: '777' is 511, clamped to 255 and written back as '377'. A trailing '7'
                    // becomes '007'.
                    Complete = ((str_Length / 3) * 3);
                    remind = (str_Length % 3);
                    for (int byte_counter = 0; byte_counter < Complete; byte_counter += 3)
                    {
                        str_Data = str_SorceData.Substring(byte_counter, 3);
                        DecimalToDec = Convert.ToInt32(str_Data, 8);
                        if(DecimalToDec > 255)
                        {
                            DecimalToDec = 255;
                        }
                        str_ConvData = str_ConvData + Convert.ToString(DecimalToDec, 8).PadLeft(3, '0');

                    }
                    if (remind > 0)
                    {
                        if (remind == 1)
                        {
                            str_Data = "00" + str_SorceData.Substring((str_SorceData.Length - remind), remind);
                        }
                        else
                        {
                            str_Data = "0" + str_SorceData.Substring((str_SorceData.Length - remind), remind);
                        }
                        str_ConvData = str_ConvData + str_Data;
                    }
                    break;

                case "BIN":
                    // BIN works in eight-digit groups, and a trailing partial group is padded on
                    // the left to eight digits.
                    Complete = ((str_Length / 8) * 8);
                    remind = (str_Length % 8);
                    for (int byte_counter = 0; byte_counter < Complete; byte_counter += 8)
                    {

                        str_Data = str_SorceData.Substring(byte_counter, 8);
                        DecimalToDec = Convert.ToInt32(str_Data, 2);
                        if(DecimalToDec > 255)
                        {
                            DecimalToDec = 255;
                        }
                        str_ConvData = str_ConvData + Convert.ToString(DecimalToDec, 2).PadLeft(8, '0');
                    }
                    if (remind > 0)
                    {
                        string str_Work = "";
                        for (int i = 0; i < 8 - remind; i++)
                        {
                            str_Work += "0";
                        }

                        str_Work += str_SorceData.Substring((str_SorceData.Length - remind), remind);
                        str_ConvData = str_ConvData + str_Work;
                    }
                    break;
            }

            return (str_ConvData);
        }


        #endregion

        //画面制御：送信処理完了時,クリア処理終了時
        private void All_EnabledChange(bool b_enable)
        {
            // Returns at once if any of these controls is still null, as happens while
            // InitializeComponent has not yet connected every named element.
            if (CMB_Command == null || CMB_Antenna == null || TXT_Address == null
                 || CMB_ConvAddress == null || TXT_BytesCount == null || CMB_ConvBytesCount == null)
            {
                return;
            }
            CMB_Page.IsEnabled = b_enable;
            CMB_Command.IsEnabled = b_enable;
            CMB_Antenna.IsEnabled = b_enable;
            TXT_Address.IsEnabled = b_enable;
            CMB_ConvAddress.IsEnabled = b_enable;
            TXT_BytesCount.IsEnabled = b_enable;
            CMB_ConvBytesCount.IsEnabled = b_enable;

            var CommandContent = (PGItem)CMB_Command.SelectedItem;

            // The attribute button follows the command's setting whether enabling or disabling.
            BTN_Zokusei.IsEnabled = CommandContent.IsEnabled_Zokusei;
            BTN_Clear.IsEnabled = b_enable;
            BTN_Send.IsEnabled = b_enable;

            // Availability is recomputed only when enabling. When disabling, the flags keep their
            // values.
            if (b_enable)
            {
                // In compatibility mode, only the compatibility interface that matches the
                // current link (or USB) can use the panel.
                if (SysPm.rap.wOpeMode == EmOpeMode.CompatibilityMode)
                {
                    IsCompatibilityModeEnabled = false;

                    if (SysPm.NowIF == EmConnect.USB)
                    {

                        IsCompatibilityModeEnabled = true;
                    }
                    else
                    {
                        if ((SysPm.rap.wCMPTIF == EmCMPTIF.RS422) && (SysPm.NowIF == EmConnect.RS422))
                        {

                            IsCompatibilityModeEnabled = true;
                        }
                        if ((SysPm.rap.wCMPTIF == EmCMPTIF.RS232C) && (SysPm.NowIF == EmConnect.RS232C))
                        {
                            IsCompatibilityModeEnabled = true;
                        }
                    }
                }
                else
                {
                    IsCompatibilityModeEnabled = true;
                }

                // The rule check gives the starting value, and the UHF and dual-microwave rules
                // below can only turn it false.
                IsAntennaAvailable = rule.Validate("PG", CMB_Antenna.SelectedValue.ToString());

                EmANTCN? wModeANTCN = null;
                EmAntMode? wMode = null;
                // Antennas '0' and '1' map to their connector and mode settings. Any other value
                // leaves both null, and the UHF rule does not apply.
                switch (CMB_Antenna.SelectedValue as string)
                {
                    case "0":
                        wModeANTCN = SysPm.rap.rbANTCN0;
                        wMode = SysPm.rap.wAnt0Mode;
                        break;

                    case "1":
                        wModeANTCN = SysPm.rap.rbANTCN1;
                        wMode = SysPm.rap.wAnt1Mode;
                        break;
                }

                // On a UHF connector, or in combined microwave/UHF mode, commands without
                // b_UHFAvailable are blocked.
                if (wModeANTCN == EmANTCN.UHF || wMode == EmAntMode.MicrowaveUHFCombinedCommunication)
                {
                    if (!CommandContent.b_UHFAvailable)
                    {
                        IsAntennaAvailable = false;
                    }
                }

                // Commands marked b_2MicroAntennasExec need both connectors set to microwave,
                // whichever antenna is selected.
                if (CommandContent.b_2MicroAntennasExec)
                {
                    if ((SysPm.rap.rbANTCN0 != EmANTCN.MicroWave) || (SysPm.rap.rbANTCN1 != EmANTCN.MicroWave))
                    {
                        IsAntennaAvailable = false;
                    
                    }
                }
            }

            //有効化時は入力状態からボタンの有効／無効を再判定する
            if (b_enable && BTN_Send.IsEnabled)
            {
                // BTN_IsEnableChange runs only after Send was just enabled, so the validity flags
                // can turn it back off. When disabling, both buttons simply stay off.
                BTN_IsEnableChange();
            }
        }

        //画面制御：送信処理開始時/Clear処理開始時
        private void Tab_EnabledChange(bool b_enable)
        {
            // Disables or re-enables the main menu's other tabs and its connect button, so the
            // user cannot switch pages or connections during an exchange.
            SysPm.mainWin.page_MainMenu.Tab_AntennaSettings.IsEnabled = b_enable;
            SysPm.mainWin.page_MainMenu.Tab_ShowStatus.IsEnabled = b_enable;
            SysPm.mainWin.page_MainMenu.Tab_HostCommSettings.IsEnabled = b_enable;
            SysPm.mainWin.page_MainMenu.Tab_Log.IsEnabled = b_enable;
            SysPm.mainWin.page_MainMenu.Tab_Others.IsEnabled = b_enable;
            SysPm.mainWin.page_MainMenu.Tab_OtherSettings.IsEnabled = b_enable;
            SysPm.mainWin.page_MainMenu.tabservice.IsEnabled = b_enable;
            SysPm.mainWin.page_MainMenu.BTN_ShowConnectMenu.IsEnabled = b_enable;
        }

        //ドキュメントから引用
        private void ViewAddressDetil(int i_Address)
        {
            // Names the area an address belongs to. The text starts as the undefined label in red
            // and turns black when any span matches; the spans do not overlap, so at most one of
            // them sets the text. Nothing happens while the label is null.
            string txt = "未定義アドレス";
            if (LBL_AddressDetail != null)
            {
                LBL_AddressDetail.Foreground = new SolidColorBrush(Colors.Red);
                //タグ領域
                if (i_Address >= 0x0000 && i_Address <= 0x1D7F)
                {
                    txt = "タグ データ領域";
                }
                if (i_Address >= 0x8000 && i_Address <= 0x803F)
                {
                    txt = "タグ フリー領域";
                }
                if (i_Address >= 0x8040 && i_Address <= 0x8043)
                {
                    txt = "タグ IDコード";
                }
                if (i_Address == 0x8044)
                {
                    txt = "タグ IDプレート製造月";
                }
                if (i_Address == 0x8045)
                {
                    txt = "タグ IDプレート製造年";
                }
                if (i_Address >= 0x8046 && i_Address <= 0x8049)
                {
                    txt = "タグ 通信動作回数";
                }
                if (i_Address >= 0x804A && i_Address <= 0x804D)
                {
                    txt = "タグ アクティブ積算時間1";
                }
                if (i_Address >= 0x804E && i_Address <= 0x8051)
                {
                    txt = "タグ アクティブ積算時間2";
                }
                if (i_Address >= 0x8052 && i_Address <= 0x8053)
                {
                    txt = "タグ 受信禁止時間";
                }
                if (i_Address == 0x8054)
                {
                    txt = "タグ 動作表示灯点灯設定時間";
                }
                if (i_Address == 0x8055)
                {
                    txt = "タグ システム領域プロテクト";
                }
                if (i_Address >= 0x8056 && i_Address <= 0x8057)
                {
                    txt = "タグ プロテクト1アドレス";
                }
                if (i_Address >= 0x8058 && i_Address <= 0x8059)
                {
                    txt = "タグ プロテクト1バイト数";
                }
                if (i_Address >= 0x805A && i_Address <= 0x805B)
                {
                    txt = "タグ プロテクト2アドレス";
                }
                if (i_Address >= 0x805C && i_Address <= 0x805D)
                {
                    txt = "タグ プロテクト2バイト数";
                }
                if (i_Address >= 0x805E && i_Address <= 0x805F)
                {
                    txt = "タグ プロテクト3アドレス";
                }
                if (i_Address >= 0x8060 && i_Address <= 0x8061)
                {
                    txt = "タグ プロテクト3バイト数";
                }
                if (i_Address >= 0x8062 && i_Address <= 0x8063)
                {
                    txt = "タグ プロテクト4アドレス";
                }
                if (i_Address >= 0x8064 && i_Address <= 0x8065)
                {
                    txt = "タグ プロテクト4バイト数";
                }
                if (i_Address >= 0x8066 && i_Address <= 0x8067)
                {
                    txt = "タグ プロテクト5アドレス";
                }
                if (i_Address >= 0x8068 && i_Address <= 0x8069)
                {
                    txt = "タグ プロテクト5バイト数";
                }
                if (i_Address >= 0x806A && i_Address <= 0x806B)
                {
                    txt = "タグ プロテクト6アドレス";
                }
                if (i_Address >= 0x806C && i_Address <= 0x806D)
                {
                    txt = "タグ プロテクト6バイト数";
                }
                if (i_Address >= 0x806E && i_Address <= 0x806F)
                {
                    txt = "タグ プロテクト7アドレス";
                }
                if (i_Address >= 0x8070 && i_Address <= 0x8071)
                {
                    txt = "タグ プロテクト7バイト数";
                }
                if (i_Address >= 0x8072 && i_Address <= 0x8073)
                {
                    txt = "タグ プロテクト8アドレス";
                }
                if (i_Address >= 0x8074 && i_Address <= 0x8075)
                {
                    txt = "タグ プロテクト8バイト数";
                }
                if (i_Address >= 0x8076 && i_Address <= 0x8077)
                {
                    txt = "タグ プロテクト9アドレス";
                }
                if (i_Address >= 0x8078 && i_Address <= 0x8079)
                {
                    txt = "タグ プロテクト9バイト数";
                }
                if (i_Address >= 0x807A && i_Address <= 0x807B)
                {
                    txt = "タグ プロテクトAアドレス";
                }
                if (i_Address >= 0x807C && i_Address <= 0x807D)
                {
                    txt = "タグ プロテクトAバイト数";
                }


                //RFID制御 領域
                if (i_Address == 0x9000)
                {
                    txt = "通信制限時間";
                }
                if (i_Address == 0x9002)
                {
                    txt = "点灯フェーズ";
                }
                if (i_Address == 0x9003)
                {
                    txt = "点灯設定時間";
                }
                if (i_Address == 0x9010)
                {
                    txt = "TRG入力「ON」時動作";
                }
                if (i_Address >= 0x9011 && i_Address <= 0x909C)
                {
                    txt = "通信動作の内容";
                }
                if (i_Address >= 0x90A0 && i_Address <= 0x90A3)
                {
                    txt = "通信時間履歴 動作回数";
                }
                if (i_Address >= 0x90A4 && i_Address <= 0x90A7)
                {
                    txt = "通信時間履歴 現在値";
                }
                if (i_Address >= 0x90A8 && i_Address <= 0x90AB)
                {
                    txt = "通信時間履歴 平均値";
                }
                if (i_Address >= 0x90AC && i_Address <= 0x90AF)
                {
                    txt = "通信時間履歴 最大値";
                }
                if (i_Address >= 0x90B0 && i_Address <= 0x90B3)
                {
                    txt = "通信時間履歴 最少値";
                }
                if (i_Address >= 0x90C0 && i_Address <= 0x90C3)
                {
                    txt = "リトライ回数履歴 動作回数";
                }
                if (i_Address >= 0x90C4 && i_Address <= 0x90C5)
                {
                    txt = "リトライ回数履歴 現在値";
                }
                if (i_Address >= 0x90C6 && i_Address <= 0x90C7)
                {
                    txt = "リトライ回数履歴 平均値";
                }
                if (i_Address >= 0x90C8 && i_Address <= 0x90C9)
                {
                    txt = "リトライ回数履歴 最大値";
                }
                if (i_Address >= 0x90CA && i_Address <= 0x90CB)
                {
                    txt = "リトライ回数履歴 最少値";
                }
                if (i_Address >= 0x9100 && i_Address <= 0x9101)
                {
                    txt = "異常履歴 履歴登録ポインタ";
                }
                // Records of 32 bytes start at 0x9102: the record number is offset / 32 and the
                // field is offset % 32. 0x9128 is offset 38, so it is record 001, field 6, the
                // error code. Field 31 adds no field name.
                if (i_Address >= 0x9102 && i_Address <= 0x9D81)
                {
                    int fct_tmp = i_Address - 0x9102;
                    int addct = fct_tmp / 32;
                    int subct = fct_tmp % 32;

                    txt = "異常履歴 " + addct.ToString("D03") + " ";

                    if (subct == 0)
                    {
                        txt += "登録時刻 秒";
                    }
                    if (subct == 1)
                    {
                        txt += "登録時刻 分";
                    }
                    if (subct == 2)
                    {
                        txt += "登録時刻 時";
                    }
                    if (subct == 3)
                    {
                        txt += "登録時刻 日";
                    }
                    if (subct == 4)
                    {
                        txt += "登録時刻 月";
                    }
                    if (subct == 5)
                    {
                        txt += "登録時刻 年";
                    }
                    if (subct == 6)
                    {
                        txt += "エラーコード";
                    }
                    if (subct >= 0x07 && subct <= 0x0C)
                    {
                        txt += "エラー付属情報";
                    }
                    if (subct == 13)
                    {
                        txt += "通信コード";
                    }
                    if (subct == 14)
                    {
                        txt += "属性";
                    }
                    if (subct >= 15 && subct <= 18)
                    {
                        txt += "IDコード";
                    }
                    if (subct >= 19 && subct <= 20)
                    {
                        txt += "先頭アドレス";
                    }
                    if (subct >= 21 && subct <= 22)
                    {
                        txt += "バイト数";
                    }
                    if (subct >= 23 && subct <= 24)
                    {
                        txt += "転送先頭アドレス";
                    }
                    if (subct == 25)
                    {
                        txt += "タグなしエラー";
                    }
                    if (subct == 26)
                    {
                        txt += "調歩同期エラー";
                    }
                    if (subct == 27)
                    {
                        txt += "受信タイムアウト";
                    }
                    if (subct == 28)
                    {
                        txt += "バイトカウンタエラー";
                    }
                    if (subct == 29)
                    {
                        txt += "サムチェックエラー";
                    }
                    if (subct == 30)
                    {
                        txt += "文法エラー";
                    }
                }
                if (i_Address == 0x9E0C)
                {
                    txt = "通信動作繰り返し回数";
                }
                if (i_Address == 0x9E0D)
                {
                    txt = "通信動作正常実行回数";
                }
                if (i_Address == 0xA000)
                {
                    txt = "時計の現在時刻 秒";
                }
                if (i_Address == 0xA001)
                {
                    txt = "時計の現在時刻 分";
                }
                if (i_Address == 0xA002)
                {
                    txt = "時計の現在時刻 時";
                }
                if (i_Address == 0xA003)
                {
                    txt = "時計の現在日付 日";
                }
                if (i_Address == 0xA004)
                {
                    txt = "時計の現在日付 月";
                }
                if (i_Address == 0xA005)
                {
                    txt = "時計の現在日付 年";
                }
                if (i_Address == 0xA006)
                {
                    txt = "時計の現在日付 曜日";
                }
                if (i_Address == 0xA008)
                {
                    txt = "通信起動方式";
                }
                if (i_Address == 0xA009)
                {
                    txt = "応答時間";
                }
                if (i_Address == 0xA00A)
                {
                    txt = "レスポンス返送方式";
                }
                if (i_Address == 0xA00B)
                {
                    txt = "アンテナスキャン最終局";
                }
                if (i_Address == 0xA00D)
                {
                    txt = "短縮コマンド通信回数付加";
                }
                if (i_Address == 0xA00E)
                {
                    txt = "短縮コマンド全データ付加";
                }

                // Compared with the starting label to decide the colour.
                if (txt != "未定義アドレス")
                {
                    LBL_AddressDetail.Foreground = new SolidColorBrush(Colors.Black);
                }
                LBL_AddressDetail.Content = txt;
            }
        }

        /// <summary>
        /// Parses the address in its radix and returns whether the selected command's AddressRange
        /// holds it; a hidden row returns true. Bad text throws, and TXT_Address_Change catches it.
        /// </summary>
        private bool AddressValidation()
        {
            var CurrentPGItem = (PGItem)CMB_Command.SelectedItem;

            if (STK_Address.Visibility == Visibility.Visible)
            {
                if (TXT_Address.Text == null)
                {
                    return false;
                }

                int Address;

                switch (CMB_ConvAddress.SelectedValue.ToString())
                {
                    case "DEC":
                        Address = Convert.ToInt32(TXT_Address.Text, 10);
                        break;
                    case "OCT":
                        Address = Convert.ToInt32(TXT_Address.Text, 8);
                        break;
                    case "HEX":
                    default:
                        Address = Convert.ToInt32(TXT_Address.Text, 16);
                        break;
                }

                return CurrentPGItem.AddressRange.Contains(Address);
            }

            return true;
        }

        /// <summary>
        /// Checks the byte-count limits and, when an address row is shown, that the last byte also
        /// lies in a range. Command 10 at 0x1D7F with 2 bytes ends at 0x1D80 (7552), outside
        /// 0–7551, so the error label shows and the result is false.
        /// </summary>
        private bool BytesValidation()
        {
            int Address = 0;
            int BytesCount = 0;
            bool flg = true;
            var CurrentPGItem = (PGItem)CMB_Command.SelectedItem;

            if (STK_BytesCount.Visibility == Visibility.Visible)
            {
                string str_Conv = CMB_ConvBytesCount.SelectedValue.ToString();


                switch (str_Conv)
                {
                    case "DEC":
                        BytesCount = Convert.ToInt32(TXT_BytesCount.Text, 10);
                        break;
                    case "OCT":
                        BytesCount = Convert.ToInt32(TXT_BytesCount.Text, 8);  //プラス・符号なし・八進数32bit
                        break;
                    case "HEX":
                    default:
                        BytesCount = Convert.ToInt32(TXT_BytesCount.Text, 16);
                        break;
                }

                if (STK_Address.Visibility == Visibility.Visible)
                {
                    if (TXT_Address.Text == null || TXT_BytesCount.Text == null)
                    {
                        return false;
                    }

                    str_Conv = CMB_ConvAddress.SelectedValue.ToString();
                    switch (str_Conv)
                    {
                        case "DEC":
                            Address = Convert.ToInt32(TXT_Address.Text, 10);
                            break;
                        case "OCT":
                            Address = Convert.ToInt32(TXT_Address.Text, 8);  //プラス・符号なし・八進数32bit
                            break;
                        case "HEX":
                        default:
                            Address = Convert.ToInt32(TXT_Address.Text, 16);
                            break;
                    }

                    // flg is assigned inside the condition. A count of 0 tests the start address
                    // itself.
                    if(!(flg = CurrentPGItem.AddressRange.Contains(Address + (BytesCount > 0 ? BytesCount - 1 : 0)))) //アドレスの最終地点のバイト数を確認
                    {
                        LBL_BytescountError.Visibility = Visibility.Visible;              
                    }
                    else { LBL_BytescountError.Visibility = Visibility.Hidden; }

                }
                // The range result and MinBytesCount to MaxBytesCount must both hold. Without a
                // shown address row, flg stays true and only the limits count.
                return (flg && (BytesCount >= CurrentPGItem.MinBytesCount) && (BytesCount <= CurrentPGItem.MaxBytesCount));
            }
            return true;
        }

        //for PG
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Picks the filter from the target box's radix combo, using HEX when none matches, and
            // cancels the paste when SysPm.IsPasteValid rejects the text. Pastes without text pass
            // through unchecked.
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                string clipboardTextSource = e.DataObject.GetData(DataFormats.Text) as string;
                EmPasteFilter Base = EmPasteFilter.HEX;
                if(sender == TXT_Address)
                {
                    string str_Conv = CMB_ConvAddress.SelectedValue.ToString();
                    switch(str_Conv)
                    {
                        case "HEX":
                            Base = EmPasteFilter.HEX;
                            break;
                        case "DEC":
                            Base = EmPasteFilter.DEC;
                            break;
                        case "OCT":                                
                            Base = EmPasteFilter.OCT;
                            break;
                        }
                }
                if(sender == TXT_BytesCount)
                {
                    string str_Conv = CMB_ConvBytesCount.SelectedValue.ToString();
                    switch(str_Conv)
                    {
                        case "HEX":
                            Base = EmPasteFilter.HEX;
                            break;
                        case "DEC":
                            Base = EmPasteFilter.DEC;
                            break;
                        case "OCT":
                            Base = EmPasteFilter.OCT;
                            break;
                    }
                }

                if(sender == TXT_SendAddress)
                {
                    string str_Conv = CMB_ConvSendAddress.SelectedValue.ToString();
                    switch(str_Conv)
                    {
                        case "HEX":
                            Base = EmPasteFilter.HEX;
                            break;
                        case "DEC":
                            Base = EmPasteFilter.DEC;
                            break;
                        case "OCT":
                            Base = EmPasteFilter.OCT;
                            break;
                    }
                }
                if(sender == TXT_WriteData)
                {
                    string str_Conv = CMB_ConvWriteData.SelectedValue.ToString();
                    switch(str_Conv)
                    {
                        case "HEX":
                            Base = EmPasteFilter.HEX;
                            break;
                        case "DEC":
                            Base = EmPasteFilter.DEC;
                            break;
                        case "OCT":
                            Base = EmPasteFilter.OCT;
                            break;
                        case "BIN":
                            Base = EmPasteFilter.BIN;
                            break;
                        case "ANK":
                            Base = EmPasteFilter.ANK;
                            break;
                    }
                }

                // The local enum is cast to SysPm.EmPasteFilter by numeric value, so matching
                // members must share the same numbers.
                if (!SysPm.IsPasteValid(clipboardTextSource, (SysPm.EmPasteFilter)Base))
                {
                    e.CancelCommand();
                }
            }


        }

        //基本的なエラー検知変更はここでできます
        private void TXT_BorderChange(TextBox textBox, bool flg)
        {
            // While connected, a valid box clears its local border so the style's border returns,
            // and an invalid box gets a red border. Each validator reaches the buttons through the
            // BTN_IsEnableChange call here. While disconnected, neither the border nor the buttons
            // change.
            Color red = (Color)ColorConverter.ConvertFromString("#FF0000");
            if (SysPm.bConnected)
            {
                //異常値ならボーダーを赤にする
                if (flg == true)
                {
                    textBox.ClearValue(BorderBrushProperty);
                }
                else
                {
                    textBox.BorderBrush = new SolidColorBrush(red);
                }

                BTN_IsEnableChange();
            }
        }

        //送信とリセット
        private void BTN_IsEnableChange()
        {
            // Send and Clear are both enabled only when all four field flags hold and either the
            // command needs no antenna or both antenna availability and compatibility mode allow
            // it. Otherwise both are disabled.
            if (IsAddressValid && IsBytesCountValid && IsSendAddressValid && IsWriteDataValid)
            {

                //アンテナ不要のコマンドは常に有効
                if (b_NoAntenaExec)
                {
                    BTN_Send.IsEnabled = true;
                    BTN_Clear.IsEnabled = true;
                }

                else if (IsAntennaAvailable && IsCompatibilityModeEnabled)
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

}
