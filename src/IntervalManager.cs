/*
 * Keeps a list of inclusive integer ranges and answers whether a value falls inside any of them.
 * Ranges are stored as given, so overlaps and duplicates are kept and nothing checks that min is
 * not above max.
 */
using System.Collections.Generic;
using System.Linq;

namespace DS60MUApp
{
    //範囲等を登録するクラス
    public class IntervalManager
    {
        private List<(int min, int max)> intervals = new List<(int min, int max)>();
        //範囲を追加する
        public void AddInterval(int min, int max)
        {
            intervals.Add((min, max));
        }

        //範囲を削除
        public bool RemoveInterval(int min, int max)
        {
            // Removes only the first pair equal to (min, max) and returns false when no pair
            // matches.
            return intervals.Remove((min, max));
        }

        //指定値がどこかしらの範囲に含まれているかを調べる
        public bool Contains(int value)
        {
            // Both ends count. With (1, 5) registered, 5 gives true and 6 gives false. An empty
            // list never matches, and neither does a pair whose min exceeds its max.
            return intervals.Any(range => value >= range.min && value <= range.max);
        }

        // 登録しているすべての範囲を取得
        public List<(int min, int max)> GetIntervals()
        {
            // Returns the internal list itself, so a caller that edits it changes this manager's
            // ranges.
            return intervals;
        }

        // すべての範囲をクリアする
        public void Clear()
        {
            intervals.Clear();
        }
    }
}
