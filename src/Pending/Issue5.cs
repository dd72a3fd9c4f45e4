// Smallest compiling form until the pickers issue lands.
using System.Windows.Controls;

namespace ralrinia.Views
{
    public class DubbingAnchor : UserControl { }
    public class BackgroundMusic : UserControl { }
    public class SampleTemplate : UserControl { }
}

namespace ralrinia.UserComponent
{
    public class Copywriting : UserControl { public Grid copywritingTop = new Grid(); }
}
