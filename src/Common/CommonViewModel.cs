/*
 * A view model with no members of its own; it inherits property-change notification from
 * ViewModelBase.
 */
namespace ralrinia.Common
{
    public class CommonViewModel : ViewModelBase
    {
    }
}
