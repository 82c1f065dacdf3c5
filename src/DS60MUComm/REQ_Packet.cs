/*
 * Fixed strings of the device's text command protocol: the terminator, the read (RDC) and write
 * (WRC) request prefixes, the setting keys, and the value words each key takes, plus a timeout
 * enum. Everything is const, so C# copies each value into every place that uses it. RSP_03 is
 * built entirely from REQ_03 constants, so a value written with a WRCval word and read back
 * compares equal to the matching RDCval. RSP_08 spells its words out as literals.
 */
namespace DS60MUComm.REQ_Packet
{
    // 内部コマンド 共通部
    public static class REQ_00
    {
        public const string Rem_CR = "\r";                  //終端
        /// <summary>
        /// Both prefixes are 11 characters long and differ only in their last three, the command
        /// name RDC or WRC.
        /// </summary>
        public const string PrefixRDC = "PCcccc0SRDC";      //設定読込み要求
        public const string PrefixWRC = "PCcccc0SWRC";      //設定書込み要求
    }

    // アンテナ基本設定 キーと値（書込み）
    public static class REQ_03
    {
        //キー
        public const string RDC_OPEMO = "operation_mode";           //基本動作
        /// <summary>
        /// Per-antenna keys come in pairs whose names differ only in the trailing digit, 0 or 1.
        /// operation_mode, comm_start, resp_send and compati_if carry no digit.
        /// </summary>
        public const string RDC_CANT0 = "connect_ant0";             //アンテナ0 接続
        public const string RDC_EXTPS0 = "use_ext_power_supply0";   //アンテナ0 外部電源
        public const string RDC_AMODE0 = "ant_mode0";               //アンテナ0 モード
        public const string RDC_OUIF0 = "occupy_uhf_if0";           //アンテナ0 UHF専用IF
        public const string RDC_CANT1 = "connect_ant1";             //アンテナ1 接続
        public const string RDC_EXTPS1 = "use_ext_power_supply1";   //アンテナ1 外部電源
        public const string RDC_AMODE1 = "ant_mode1";               //アンテナ1 モード
        public const string RDC_OUIF1 = "occupy_uhf_if1";           //アンテナ1 UHF専用IF
        public const string RDC_STRAT = "comm_start";               //コマンド実行方式
        public const string RDC_RSPSEND = "resp_send";              //レスポンス送信方式
        public const string RDC_CMPTIF = "compati_if";              //コンパチモードインタフェース
        /// <summary>
        /// The WRC_ keys are aliases of the RDC_ keys, so a setting is written under exactly the
        /// key it is read from. Renaming an RDC_ key renames the write key as well.
        /// </summary>
        public const string WRC_OPEMO = RDC_OPEMO;
        public const string WRC_CANT0 = RDC_CANT0;
        public const string WRC_EXTPS0 = RDC_EXTPS0;
        public const string WRC_AMODE0 = RDC_AMODE0;
        public const string WRC_OUIF0 = RDC_OUIF0;
        public const string WRC_CANT1 = RDC_CANT1;
        public const string WRC_EXTPS1 = RDC_EXTPS1;
        public const string WRC_AMODE1 = RDC_AMODE1;
        public const string WRC_OUIF1 = RDC_OUIF1;
        public const string WRC_STRAT = RDC_STRAT;
        public const string WRC_RSPSEND = RDC_RSPSEND;
        public const string WRC_CMPTIF = RDC_CMPTIF;
        //値
        public const string WRCval_1_1 = "OPE_MODE_STANDARD";        //標準モード
        public const string WRCval_1_2 = "OPE_MODE_COMPATI";         //互換モード
        /// <summary>
        /// Groups 2 to 5 hold the words for the per-antenna keys, and the same words are valid for
        /// antenna 0 and antenna 1.
        /// </summary>
        public const string WRCval_2_1 = "CONNECT_ANT_NONE";         //未接続
        public const string WRCval_2_2 = "CONNECT_ANT_MICRO";        //アンテナ（マイクロ波）
        public const string WRCval_2_3 = "CONNECT_ANT_UHF";          //リーダー（UHF）
        public const string WRCval_3_1 = "EXT_POWER_ENABLE";         //外部電源あり
        public const string WRCval_3_2 = "EXT_POWER_DISABLE";        //外部電源なし
        public const string WRCval_4_1 = "ANT_MODE_MICRO";           //マイクロ波通信
        public const string WRCval_4_2 = "ANT_MODE_UHF_CONV";        //UHF変換通信
        public const string WRCval_4_3 = "ANT_MODE_UHF_DIRECT";      //UHF直接
        public const string WRCval_4_4 = "ANT_MODE_COMBINED";        //マイクロ波+UHF併用
        public const string WRCval_5_1 = "UHF_IF_RS232C";            //RS232C
        public const string WRCval_5_2 = "UHF_IF_RS422";             //RS422/485
        public const string WRCval_5_3 = "UHF_IF_ETHER_PORT0";       //EtherNetポート0
        public const string WRCval_5_4 = "UHF_IF_ETHER_PORT1";       //EtherNetポート1
        public const string WRCval_6_1 = "COMM_START_ON_DEMAND";     //都度実行
        public const string WRCval_6_2 = "COMM_START_RESIDENCE";     //コマンド常駐
        public const string WRCval_6_3 = "COMM_START_REGISTRATION";  //コマンド登録
        public const string WRCval_6_4 = "COMM_START_ANT_SCAN";      //アンテナスキャン
        public const string WRCval_7_1 = "RESP_SEND_AUTO";           //オートレスポンス
        public const string WRCval_7_2 = "RESP_SEND_ON_REQUEST";     //レスポンス要求
        public const string WRCval_8_1 = "COMPATI_IF_RS232C";        //RS232C
        public const string WRCval_8_2 = "COMPATI_IF_RS422";         //RS422/485
    }

    // アンテナ基本設定 キーと値（読込み応答）
    public static class RSP_03
    {
        /// <summary>
        /// The reply keys alias the request keys, so a read reply is matched against the very
        /// strings that are sent.
        /// </summary>
        public const string RDC_OPEMO = REQ_03.RDC_OPEMO;
        public const string RDC_CANT0 = REQ_03.RDC_CANT0;
        public const string RDC_EXTPS0 = REQ_03.RDC_EXTPS0;
        public const string RDC_AMODE0 = REQ_03.RDC_AMODE0;
        public const string RDC_OUIF0 = REQ_03.RDC_OUIF0;
        public const string RDC_CANT1 = REQ_03.RDC_CANT1;
        public const string RDC_EXTPS1 = REQ_03.RDC_EXTPS1;
        public const string RDC_AMODE1 = REQ_03.RDC_AMODE1;
        public const string RDC_OUIF1 = REQ_03.RDC_OUIF1;
        public const string RDC_STRAT = REQ_03.RDC_STRAT;
        public const string RDC_RSPSEND = REQ_03.RDC_RSPSEND;
        public const string RDC_CMPTIF = REQ_03.RDC_CMPTIF;
        /// <summary>
        /// Each RDCval_g_m equals WRCval_g_m. g numbers the setting in key order (1 operation_mode,
        /// 2 connect_ant, 3 use_ext_power_supply, 4 ant_mode, 5 occupy_uhf_if, 6 comm_start, 7
        /// resp_send, 8 compati_if), and m numbers its option.
        /// </summary>
        public const string RDCval_1_1 = REQ_03.WRCval_1_1;
        public const string RDCval_1_2 = REQ_03.WRCval_1_2;
        public const string RDCval_2_1 = REQ_03.WRCval_2_1;
        public const string RDCval_2_2 = REQ_03.WRCval_2_2;
        public const string RDCval_2_3 = REQ_03.WRCval_2_3;
        public const string RDCval_3_1 = REQ_03.WRCval_3_1;
        public const string RDCval_3_2 = REQ_03.WRCval_3_2;
        public const string RDCval_4_1 = REQ_03.WRCval_4_1;
        public const string RDCval_4_2 = REQ_03.WRCval_4_2;
        public const string RDCval_4_3 = REQ_03.WRCval_4_3;
        public const string RDCval_4_4 = REQ_03.WRCval_4_4;
        public const string RDCval_5_1 = REQ_03.WRCval_5_1;
        public const string RDCval_5_2 = REQ_03.WRCval_5_2;
        public const string RDCval_5_3 = REQ_03.WRCval_5_3;
        public const string RDCval_5_4 = REQ_03.WRCval_5_4;
        public const string RDCval_6_1 = REQ_03.WRCval_6_1;
        public const string RDCval_6_2 = REQ_03.WRCval_6_2;
        public const string RDCval_6_3 = REQ_03.WRCval_6_3;
        public const string RDCval_6_4 = REQ_03.WRCval_6_4;
        public const string RDCval_7_1 = REQ_03.WRCval_7_1;
        public const string RDCval_7_2 = REQ_03.WRCval_7_2;
        public const string RDCval_8_1 = REQ_03.WRCval_8_1;
        public const string RDCval_8_2 = REQ_03.WRCval_8_2;
    }

    // UHF通信ポート設定 値（読込み応答）
    public static class RSP_08
    {
        /// <summary>
        /// UHF port value words, numbered group_option as in REQ_03: 1 data bits, 2 parity, 3 stop
        /// bits, 5 baud rate, 6 line mode, 7 terminator, 8 response send.
        /// </summary>
        public const string RDCval_1_1 = "DATA_BIT_7";
        public const string RDCval_1_2 = "DATA_BIT_8";
        public const string RDCval_2_1 = "PARITY_NONE";
        public const string RDCval_2_2 = "PARITY_ODD";
        public const string RDCval_2_3 = "PARITY_EVEN";
        public const string RDCval_3_1 = "STOP_BIT_1";
        public const string RDCval_3_2 = "STOP_BIT_2";
        public const string RDCval_5_1 = "BPS_9600";
        public const string RDCval_5_2 = "BPS_19200";
        public const string RDCval_5_3 = "BPS_38400";
        public const string RDCval_5_4 = "BPS_57600";
        public const string RDCval_5_5 = "BPS_115200";
        public const string RDCval_5_6 = "BPS_230400";
        public const string RDCval_5_7 = "BPS_460800";
        public const string RDCval_5_8 = "BPS_921600";
        public const string RDCval_6_1 = "LINE_MODE_2";
        public const string RDCval_6_2 = "LINE_MODE_4";
        public const string RDCval_7_1 = "TERMINATOR_ENABLE";
        public const string RDCval_7_2 = "TERMINATOR_DISABLE";
        /// <summary>
        /// These match REQ_03.WRCval_7_1 and WRCval_7_2 but are separate literals, not aliases, so
        /// a change to one set does not carry over to the other.
        /// </summary>
        public const string RDCval_8_1 = "RESP_SEND_AUTO";
        public const string RDCval_8_2 = "RESP_SEND_ON_REQUEST";
    }

    // 待ち時間
    public static class DataSet
    {
        /// <summary>
        /// Members are milliseconds, so (int)EmTimerInfo.Timeout_3sec gives 3000 for an API that
        /// takes a millisecond count.
        /// </summary>
        public enum EmTimerInfo
        {
            Timeout_3sec = 3000,    //3秒 (ms)
        }
    }
}
