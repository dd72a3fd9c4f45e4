/*
 * Builds a four-column benefits table in code. Each row string is split on '|', and every piece
 * becomes a TextBlock placed at its row and column in the table grid. The first row is bold and
 * serves as the header.
 */
using System.Windows;
using System.Windows.Controls;

namespace ralrinia.UserComponent
{
    /// <summary>
    /// 会员权益：与配音页、多人配音页的会员检查一致
    /// </summary>
    public partial class RightsPopup : UserControl
    {
        /// <summary>
        /// Each row needs exactly four cells separated by '|', to match the four columns added in
        /// the constructor.
        /// </summary>
        private static readonly string[] rows =
        {
            "权益|未登录/普通用户|VIP|SVIP",
            "单次配音字数|5000 字|5000 字|10000 字",
            "多人配音总字数|5000 字|5000 字|10000 字",
            "SVIP专属主播|—|—|✓",
            "情感主播|—|—|✓",
            "会员功能|—|✓|✓",
            "字符不足时购买字符包|—|✓|✓"
        };

        public RightsPopup()
        {
            InitializeComponent();
            for (int c = 0; c < 4; c++)
            {
                // Auto width sizes each column to its widest cell.
                table.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
            for (int r = 0; r < rows.Length; r++)
            {
                // A new RowDefinition defaults to star height, so the rows share any extra height
                // evenly.
                table.RowDefinitions.Add(new RowDefinition());
                string[] cells = rows[r].Split('|');
                for (int c = 0; c < cells.Length; c++)
                {
                    // The right margin of 24 spaces the columns apart, and 4 above and below
                    // separates the rows.
                    TextBlock cell = new TextBlock { Text = cells[c], Margin = new Thickness(0, 4, 24, 4) };
                    if (r == 0)
                    {
                        cell.FontWeight = FontWeights.Bold;
                    }
                    Grid.SetRow(cell, r);
                    Grid.SetColumn(cell, c);
                    table.Children.Add(cell);
                }
            }
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.CloseRightsPopup();
        }
    }
}
