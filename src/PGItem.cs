using System.Collections.Generic;
using System.Windows;
using DS60MUComm;

namespace DS60MUApp
{
    /// <summary>
    /// One function row. It holds which input fields are shown, the allowed address intervals, the
    /// count limits, and how the function is run.
    /// </summary>
    public class PGItem
    {
        /// <summary>
        /// UHF通信パラメータのメモリの文字列
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 機能名称と説明文
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 開始アドレスの表示/非表示
        /// </summary>
        public Visibility Visibility_Address { get; set; }
        /// <summary>
        /// ページの表示/非表示
        /// </summary>
        public Visibility Visibility_Page { get; set; }
        /// <summary>
        /// 送信時開始アドレスの表示/非表示
        /// </summary>
        public Visibility Visibility_SendAddress { get; set; }
        /// <summary>
        /// 枚数指定の表示/非表示
        /// </summary>
        public Visibility Visibility_BytesCount { get; set; }
        /// <summary>
        /// 書込データの表示/非表示
        /// </summary>
        public Visibility Visibility_WriteData { get; set; }
        /// <summary>
        /// 初期化対象の表示/非表示
        /// </summary>
        public Visibility Visibility_InitTarget { get; set; }
        /// <summary>
        /// ALL領域の表示/非表示
        /// </summary>
        public Visibility Visibility_AllArea { get; set; }
        public Visibility Visibility_NULL { get; set; }
        /// <summary>
        /// コマンドパラメータの表示/非表示
        /// </summary>
        public Visibility Visibility_GRPBOX_CommandParameters { get; set; }
        /// <summary>
        /// 属性（一覧表の右端列）のチェックボックスの編集可能/不可
        /// </summary>
        public bool IsEnabled_Zokusei { get; set; }
        /// <summary>
        /// 開始アドレス
        /// </summary>
        public int? Address { get; set; }
        /// <summary>
        /// アクセス可能アドレス範囲
        /// </summary>
        public IntervalManager AddressRange { get; set; } = new IntervalManager();
        /// <summary>
        /// Write-only, for object initializers. Each (start, end) pair is added to AddressRange as
        /// given. A null list is ignored, and nothing already added is ever cleared.
        /// </summary>
        public List<(int, int)> AddressRanges { 
            set {
                if (value != null)
                {
                    foreach (var entry in value)
                    {
                        AddressRange.AddInterval(entry.Item1, entry.Item2);
                    }
                }
            }
        }
        /// <summary>
        /// 枚数指定の最小値
        /// </summary>
        public int MinBytesCount { get; set; }
        /// <summary>
        /// 枚数指定の最大値
        /// </summary>
        public int MaxBytesCount { get; set; }
        /// <summary>
        /// この機能が使用可能かどうか
        /// </summary>
        public bool b_UHFAvailable { get; set; }
        /// <summary>
        /// 送信データ(コマンドの続く文字列)の表示/非表示
        /// </summary>
        public Visibility Visibility_CommandParameters { get; set; }

        /// <summary>
        /// アンテナ指定なしで実行するかのフラグ
        /// </summary>
        public bool b_NoAntenaExec { get; set; }
        public bool b_OnlyIDCodeNothing { get; set; }
        public bool b_2MicroAntennasExec { get; set; }
    }
}
