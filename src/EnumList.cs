/*
 * Holds the shared enums for the app: command result codes, connection types, serial and network
 * settings, antenna and operation modes, status-lamp states, dialog button sets and log-tab
 * actions. Members without an explicit value take their position as their number, counting from 0.
 * So inserting a member in the middle of such an enum renumbers every member after it wherever the
 * number itself is used. Several enums set values on purpose so that the number equals a real
 * quantity: baud rate, port number, data bits and wire count.
 */
namespace DS60MUApp
{
    //実行結果
    public enum Em_status
    {
        /// <summary>
        /// Being first, OK has the value 0, so a default Em_status is OK.
        /// </summary>
        OK,
        ERR,
        TIMEOUT,
        EXCEPTION,
    }
    // 接続方式
    public enum EmConnect
    {
        None,
        USB,
        RS232C,
        RS422,
        IPv4,
        IPv6,
        Unknown
    }
    // ボーレート
    public enum EmBaudRate
    {
        /// <summary>
        /// Each value is the rate itself, so (int)EmBaudRate.BaudRate9600 gives 9600 with no lookup
        /// table.
        /// </summary>
        BaudRate300 = 300,
        BaudRate600 = 600,
        BaudRate1200 = 1200,
        BaudRate2400 = 2400,
        BaudRate4800 = 4800,
        BaudRate9600 = 9600,
        BaudRate19200 = 19200,
        BaudRate38400 = 38400,
        BaudRate57600 = 57600,
        BaudRate115200 = 115200,
        BaudRate230400 = 230400,
        BaudRate460800 = 460800,
        BaudRate921600 = 921600,
    };
    //EtherNetポート
    public enum EmEthernetPort
    {
        /// <summary>
        /// Each value is the port number itself, e.g. (int)EmEthernetPort.Port2021 is 2021.
        /// </summary>
        Port2020 = 2020,
        Port2021 = 2021,
    }
    //UHF方式／マイクロ波方式　2023.06.12 upd
    public enum EmAntenna
    {
        NotConnected,           //未接続
        RFIDAntennaMicroWave,   //RFID用アンテナ（マイクロ波）
        RFIDReaderUHF,          //RFIDリーダー（UHF）
    }
    // 運用モード　2023.06.13 add
    public enum EmOpeMode
    {
        CompatibilityMode,  //互換モード
        StandardMode,       //標準モード
    }
    //電源供給方式　2023.06.13 add
    public enum EmPS
    {
        PS_24V,  //電源コネクタから供給
        PS_USB,  //USBケーブルから供給
    }
    //抵抗終端切替　2023.06.13 add
    public enum EmTerminationResistance
    {
        NotTerminated,  //抵抗なし(なし)
        Terminated,     //抵抗あり(あり)
    }
    public enum EmCMPTIF
    {
        /// <summary>
        /// RS232C is 0 and RS422 is 1; the RS422 entry covers the RS422/485 interface.
        /// </summary>
        RS232C, //RS-232C
        RS422,  //RS422/485
    }
    //アンテナ通常性能/高速性能切替
    public enum EmReadSpeedMode
    {
        StandardReadMode,   //標準読取モード(標準読取モード（DSモード）)
        HighSpeedReadMode,  //高速読取モード(連続読取モード)
    }
    public enum EmAntUHFDirectCommDedicatedIF
    {
        RS232C,         //RS232C（標準）(標準)
        RS422,          //RS232C <--> RS422/485変換ケーブル
        EthernetPort0,  //EtherNetポート0（標準）
        EthernetPort1,  //EtherNetポート1
    }
    public enum EmAntMode
    {
        MicrowaveCommunication,              //マイクロ波通信
        UHFConversionCommunication,          //UHF変換通信
        UHFDirectCommunication,              //UHF直接
        MicrowaveUHFCombinedCommunication,   //マイクロ波+UHF併用
    }
    // 動作設定 RESET・ワークエリア設定　情報種別　2023.06.12 add
    public enum EmRDC
    {
        /// <summary>
        /// Values run 0 to 9 in order, e.g. ALL is 7. They do not match EmWRC, where the same names
        /// carry other numbers.
        /// </summary>
        BASE,       //基本設定　情報
        UHF,        //UHF設定　情報
        COMPATI,    //互換設定　情報
        RS232C,     //外部IF(RS232C)設定　情報
        RS422,      //外部IF(RS422/485)設定　情報
        ETHER,      //外部IF(EtherNet)設定　情報
        OTHER,      //その他設定　情報
        ALL,        //全て　(BASE & UHF & OTHER
        SER,        //シリアルNo設定
        DEFAULT,    //ファクトリーデフォルト
    }
    // 動作設定 DATE出力　情報種別　2023.06.12 add
    public enum EmWRC
    {
        /// <summary>
        /// Values run 0 to 15, e.g. ALL is 12 here but 7 in EmRDC, so the two enums cannot be
        /// converted into each other by number.
        /// </summary>
        BASE,       //基本設定情報
        UHF0,       //UHF設定情報0
        UHF1,       //UHF設定情報1
        UHF01,      //UHF設定情報0＆1
        COMPATI,    //互換設定情報
        RS232C,     //外部IF(RS232C)設定情報
        RS422,      //外部IF(RS422/485)設定情報
        ETHER,      //外部IF(EtherNet)設定情報
        PASS,       //パスワード設定情報
        CTMOUT,     //制御設定1(タイムアウト)情報
        TRGRUN,     //制御設定2(トリガRUN)情報
        OTHER,      //その他設定情報
        ALL,        //全て　(BASE & UHF & OTHER
        DATE,       //最終更新日
        SER,        //シリアルNo設定
        DEFAULT,    //ファクトリーデフォルト
    }
    public enum EmRUN
    {
        /// <summary>
        /// LightBlink follows LightON = 1 and so becomes 2. LightOFF is listed last but is set to
        /// 0, so a default EmRUN reads as LightOFF.
        /// </summary>
        LightON = 1,
        LightBlink,
        LightOFF = 0,
    }
    public enum EmER
    {
        LightON = 1,
        LightBlink,
        /// <summary>
        /// Counting on from LightON = 1, LightBlink is 2 and LowPower is 3.
        /// </summary>
        LowPower,
        LightOFF = 0,
    }
    public enum EmAT0
    {
        /// <summary>
        /// Red is 1, then Orange 2, BlinkOrange 3, Green 4, BlinkGreen 5, with LightOFF at 0.
        /// </summary>
        LightONRed = 1,
        LightONOrange,
        LightBlinkOrange,
        LightONGreen,
        LightBlinkGreen,
        LightOFF = 0,
    }
    public enum EmAT1
    {
        /// <summary>
        /// Numbered exactly as EmAT0, so the same integer means the same lamp state on either lamp.
        /// </summary>
        LightONRed = 1,
        LightONOrange,
        LightBlinkOrange,
        LightONGreen,
        LightBlinkGreen,
        LightOFF = 0,
    }
    public enum EmBAT
    {
        /// <summary>
        /// Normal is 0, so a default EmBAT is Normal, and Low is 1.
        /// </summary>
        Normal = 0,
        Low,
    }
    //コマンド実行方式
    public enum EmComMeth
    {
        OnDemandExecutionMethod,
        CommandResidence,
        CommandRegistration,
        AntennaScan,
    }
    //応答方式
    public enum EmResponseMethod
    {
        AutoResponseMethod,
        ResponseRequestMethod,
    }
    //LINKランプ（EtherNet判定）　2023.06.13 add
    public enum EmETHL
    {
        LinkUp,         //リンクアップ時
        LinkDown,       //リンクダウン時
    }
    // ビット種別
    public enum EmDataBits
    {
        /// <summary>
        /// The value is the number of data bits, e.g. (int)EmDataBits.DataBits7 is 7.
        /// </summary>
        DataBits7=7,
        DataBits8=8,
    };
    public enum EmAction
    {
        A0,
        A1,
        A2,
        A3,
        A4,
        A5,
        A6,
        A7,
    };
    //メニュータブタイプ
    public enum EmTabType
    {
        ANT,
        HOST,
        ETC,
    }
    //メッセージボックス　ボタン
    public enum cMessageBoxButton
    {
        OK,
        OKCancel,
        /// <summary>
        /// OK is 0 and OKCancel 1, and no member takes 2. The numbering then goes on from 3, so
        /// CloseCancel is 7, Cancel 8 and None 9.
        /// </summary>
        YesNoCancel =3,
        YesNo =4,
        RebootYesNoCancel = 5,
        RebootCloseYesNoCancel,
        CloseCancel,
        Cancel,
        None
    }
    // RS422/485 線式
    public enum Em422Wires
    {
        /// <summary>
        /// The value is the wire count, 2 or 4.
        /// </summary>
        TwoWire = 2,
        FourWire = 4,
    }
    // アンテナ接続
    public enum EmANTCN
    {
        /// <summary>
        /// Explicit values 0, 1 and 2 in the same order as EmAntenna's implicit ones.
        /// </summary>
        NoConnection = 0,
        MicroWave = 1,
        UHF = 2,
    }
    public enum EmFlagTarget
    {
        A,
        B,
        A_B,
    }
    public enum EmOM
    {
        Time,
        Cycle,
    }
    // 貼り付け時の入力フィルタ
    public enum EmPasteFilter
    {
        HEX,
        DEC,
        OCT,
        BIN,
        ANK,
    }
    public enum EmQValue
    {
        /// <summary>
        /// Q00 through Q0F take 0 through 15, so each name's hex suffix equals its value, e.g. Q0A
        /// is 10.
        /// </summary>
        Q00,
        Q01,
        Q02,
        Q03,
        Q04,
        Q05,
        Q06,
        Q07,
        Q08,
        Q09,
        Q0A,
        Q0B,
        Q0C,
        Q0D,
        Q0E,
        Q0F,
    }
    public enum EmQueryAdjust
    {
        Static,
        Dynamic,
    }
    public enum EmSEL
    {
        AllTag00,
        AllTag01,
        NotSelectedTag,
        InSelectedTag,
    }
    public enum EmSesFlag
    {
        /// <summary>
        /// S0 to S3 are 0 to 3, the same numbers EmTarget gives S0 to S3.
        /// </summary>
        S0,
        S1,
        S2,
        S3,
    }
    public enum EmTarget
    {
        S0,
        S1,
        S2,
        S3,
        /// <summary>
        /// SL comes after the four sessions, so it is 4.
        /// </summary>
        SL,
    }
    // 処理結果（Com_*の戻り値 0:正常）
    public enum EmReturn
    {
        /// <summary>
        /// Success is 0, matching a Com_* return of 0 for a normal finish.
        /// </summary>
        Success = 0,
        ERR = 1,
    }
    // ログタブの処理モード
    public enum Emmode_Log_Proc
    {
        /// <summary>
        /// Explicit values 0 to 2 fix each log-tab action's number against reordering.
        /// </summary>
        ClearData = 0,      //ログクリア
        ReadLogData = 1,    //ログ読込み
        debug = 2,          //デバッグ（IOLD）
    }
}    // namespace
