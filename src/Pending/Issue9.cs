// Smallest compiling form until the audio tools issue lands.
using System.Windows.Controls;

namespace ralrinia.Views
{
    public class CutAudio : UserControl { public void Playing(object o, object e) { } }
    public class Splicing : UserControl { }
}

namespace ralrinia.UserComponent.ToolsComponent
{
    public class Extract : UserControl { }
    public class Volume : UserControl { }
    public class Format : UserControl { }
    public class AddBgm : UserControl { }
    public class ExtractAudio : UserControl { }
    public class Shorten : UserControl { }
    public class Md5 : UserControl { }
    public class Watermarkc : UserControl { }
}
