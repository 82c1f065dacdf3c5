namespace DS60MUApp
{
    /// <summary>
    /// Frame-building constants: "::" header, "?" command specifier, "*" for no register or protect
    /// code. Ranges are inclusive: antenna 0 to 1, station 0 to 15 (one hex digit), register 1 to
    /// 8, protect code 1 to 10.
    /// </summary>
    class Def
    {
        /// <summary>
        /// ヘッダ文字列 ：：
        /// </summary>
        public const string Header = "::";

        /// <summary>
        /// コマンド指定子列 ？
        /// </summary>
        public const string CommandSpecifier = "?";

        /// <summary>
        /// 登録不可
        /// </summary>
        public const string Regist_Not = "*";

        /// <summary>
        /// 保護不可
        /// </summary>
        public const string Protect_Not = "*";

        /// <summary>
        /// ＳＣ不要
        /// </summary>
        public const string SumCheck_Not = "@@";

        /// <summary>
        /// アンテナ番号最小値
        /// </summary>
        public const int Ant_Min = 0;

        /// <summary>
        /// アンテナ番号最大値
        /// </summary>
        public const int Ant_Max = 1;

        /// <summary>
        /// 局番最小値
        /// </summary>
        public const int Sta_Min = 0;

        /// <summary>
        /// 局番最大値
        /// </summary>
        public const int Sta_Max = 15;

        /// <summary>
        /// レジスタ番号最小値
        /// </summary>
        public const int Regist_Min = 1;

        /// <summary>
        /// レジスタ番号最大値
        /// </summary>
        public const int Regist_Max = 8;

        /// <summary>
        /// 保護コード最小値
        /// </summary>
        public const int Protect_Min = 1;

        /// <summary>
        /// 保護コード最大値
        /// </summary>
        public const int Protect_Max = 10;

        /// <summary>
        /// 16進データ指定文字
        /// </summary>
        public const string DCD_HEX = "H";

        /// <summary>
        /// JIS文字データ指定文字
        /// </summary>
        public const string DCD_JIS = "J";

    }

    /// <summary>
    /// アンテナポート番号
    /// </summary>
    static class IntDefine
    {
        public const int ANT_PORT_0 = 0;
        public const int ANT_PORT_1 = 1;
    }
}
