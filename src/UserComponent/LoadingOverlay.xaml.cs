/*
 * Loading overlay control. Its constructor takes the caption and writes it into the line text
 * block after InitializeComponent.
 */
using System.Windows.Controls;

namespace ralrinia.UserComponent
{
    /// <summary>
    /// 加载遮罩，各加载浮层共用此外观
    /// </summary>
    public partial class LoadingOverlay : UserControl
    {
        /// <param name="line">显示的说明，如“合成中”</param>
        public LoadingOverlay(string line)
        {
            InitializeComponent();
            this.line.Text = line;
        }
    }
}
