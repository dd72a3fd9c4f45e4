// Smallest compiling form until the synthesis result issue lands.
using System.Windows.Controls;

namespace ralrinia.Views
{
    public class Synth : UserControl { }
}

namespace ralrinia.UserComponent
{
    public class ReportPopup : UserControl { }
    public class LoadingLogin : UserControl { }
    public class LoadingSynth : UserControl { }
    public class LoadingMP4 : UserControl { }
    public class LoadingUpload : UserControl { }
    public class LoadingSave : UserControl { }
}

namespace ralrinia.UserComponent.ToolsComponent
{
    public class Loading : UserControl { }
}
