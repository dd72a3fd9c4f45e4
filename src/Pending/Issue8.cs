// Smallest compiling form until the works issue lands.
using System.Windows.Controls;

namespace ralrinia.Views
{
    public class Works : UserControl { public void GoBack(object o, object e) { } public void SelecteWorks() { } }
}
