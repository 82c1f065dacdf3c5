/*
 * Measures how wide a TextBlock's current text renders, in device-independent units. It lays the
 * text out with the block's font settings, size, flow direction and DPI; a null Text measures as
 * empty.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DS60MUApp
{
    // TextBlockの文字列の表示幅を求める
    public static class TextBlockWidthHelper
    {
        public static double GetTextWidth(TextBlock textBlock)
        {
            var formattedText = new FormattedText(
                textBlock.Text ?? "",
                CultureInfo.CurrentCulture,
                textBlock.FlowDirection,
                new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                textBlock.FontSize,
                Brushes.Black,
                VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);
            // Width leaves out trailing whitespace; WidthIncludingTrailingWhitespace would count
            // it.
            return formattedText.Width;
        }
    }
}
