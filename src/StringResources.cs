/*
 * Fixed display strings for the PG screen. Each property is a read-only instance getter returning
 * a Japanese literal, so an instance is needed to read them, and the text stays the same whatever
 * the current UI culture.
 */
namespace DS60MUApp
{
    // PG画面(UserControl_PG.xaml)の表示文字列
    public class StringResources
    {
        public string LBL_Command { get { return "コマンド"; } }
        public string LBL_AntenaNumber { get { return "アンテナ番号"; } }
        public string LBL_Station { get { return "局番"; } }
        public string LBL_Address { get { return "アドレス"; } }
        public string LBL_Page { get { return "ページ"; } }
        public string LBL_BytesCount { get { return "バイト数"; } }
        public string ERR_Bytecount { get { return "バイト数が不正です。"; } }
        public string LBL_SendAddress { get { return "送信アドレス"; } }
        public string LBL_WriteData { get { return "書込みデータ"; } }
        /// <summary>
        /// Same text as LBL_WriteData, but a separate property, so changing one leaves the other as
        /// it is.
        /// </summary>
        public string LBL_WriteData4C22 { get { return "書込みデータ"; } }
        public string LBL_InitTarget { get { return "初期化対象"; } }
        public string CB_AllArea { get { return "全領域"; } }
        public string LBL_NULL { get { return ""; } }
        public string BTN_Zokusei { get { return "属性設定"; } }
        public string BTN_Clear { get { return "リセット"; } }
        public string BTN_Send { get { return "送信"; } }
        public string LBL_SendCommand { get { return "送信コマンド"; } }
        public string LBL_ReceiveResponse { get { return "受信レスポンス"; } }
        public string LBL_Result { get { return "結果"; } }
        public string LBL_DetailData_Ver107 { get { return "詳細データ"; } }
    }
}
