// Smallest compiling form until the sign-in and membership issue lands.
using System.Windows.Controls;

namespace ralrinia.Views
{
    public class LoginView : UserControl { public void Clear_wxLoginQrcode() { } public void Timer_Stop() { } }
    public class VipView : UserControl { public void ShowSvip(object o, object e) { } public void ShowCharacterPack(object o, object e) { } public void OrderFinish() { } }
    public class UserInfoView : UserControl
    {
        public void RadioButton1_Checked(object o, object e) { }
        public void RadioButton2_Checked(object o, object e) { }
        public void RadioButton4_Checked(object o, object e) { }
        public void FlushUserInfo() { }
    }
}

namespace ralrinia.UserComponent
{
    public class PayRQCodePopup : UserControl { public TextBlock dscText = new TextBlock(); public Image erImage = new Image(); public ProgressBar qrLoading = new ProgressBar(); }
    public class RightsPopup : UserControl { }
    public class Update_Mandatory : UserControl { }
}
