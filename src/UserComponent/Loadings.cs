// MainWindow 的各加载浮层：同一外观，说明不同
namespace ralrinia.UserComponent
{
    /// <summary>
    /// Each subclass adds only a parameterless constructor that fixes the caption passed to
    /// LoadingOverlay. This gives MainWindow a distinct type for each overlay while all of them
    /// share the same look.
    /// </summary>
    public class LoadingLogin : LoadingOverlay { public LoadingLogin() : base("登录中") { } }

    public class LoadingSynth : LoadingOverlay { public LoadingSynth() : base("合成中") { } }

    public class LoadingMP4 : LoadingOverlay { public LoadingMP4() : base("视频生成中") { } }

    public class LoadingUpload : LoadingOverlay { public LoadingUpload() : base("上传中") { } }

    public class LoadingSave : LoadingOverlay { public LoadingSave() : base("保存中") { } }
}

namespace ralrinia.UserComponent.ToolsComponent
{
    /// <summary>
    /// 小工具处理中
    /// </summary>
    public class Loading : LoadingOverlay { public Loading() : base("处理中") { } }
}
