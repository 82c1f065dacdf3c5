/*
 * Holds one row of data-grid values: the constructor copies eight positional arguments into
 * settable properties. Counter is kept as an integer and every other field as a string.
 */
namespace DS60MUApp
{
    public class DataGridItems
    {
        /// <summary>
        /// Arguments map in order: item_cnt to Cnt, then items0 through items6 to Type, DateTime,
        /// Level, Counter, Content, InOut and InterFace.
        /// </summary>
        public DataGridItems(string item_cnt,string items0, string items1, string items2, int items3, string items4, string items5, string items6)
        {
            Cnt = item_cnt;
            Type = items0;
            DateTime = items1;
            Level = items2;
            Counter = items3;
            Content = items4;
            InOut = items5;
            InterFace = items6;
        }
        public string Cnt { get; set; }
        public string Type { get; set; }
        public string DateTime { get; set; }
        public string Level { get; set; }
        public int Counter { get; set; }
        public string Content { get; set; }
        public string InOut { get; set; }
        public string InterFace { get; set; }
    }
}
