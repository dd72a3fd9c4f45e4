/*
 * Static slots that pass data between pages. A receiving page assigns Get, and a sender calls
 * Get?.Invoke with the value. Each slot holds whatever was last assigned, so assigning with =
 * replaces an earlier subscriber, while += would chain them. A slot stays null until something
 * subscribes, and the null-conditional invoke then does nothing.
 */
using System;
using ralrinia.Models;

namespace ralrinia.Common
{
    //页面间传递数据：订阅 Get，调用方 Invoke

    /// <summary>
    /// 试听播放结束："0" 正常结束，"1" 出错停止
    /// </summary>
    public static class Delegate_PlayStopped
    {
        public static Action<string> Get;
    }

    /// <summary>
    /// 对话配音播放结束
    /// </summary>
    public static class Delegate_DialoguePlayStopped
    {
        public static Action<string> Get;
    }

    public static class Delegate_DubbingAnchor
    {
        public static Action<DubbingAnchorModel> Get;
    }

    public static class Delegate_DubbingAnchorSample
    {
        public static Action<DubbingAnchorSampleModel> Get;
    }

    /// <summary>
    /// 选择背景音乐（选择框调用此项）
    /// </summary>
    public static class Delegate_BackgroundMusic
    {
        public static Action<BackgroundMusicModel> Get;
    }

    public static class Delegate_BackgroundMusic_
    {
        public static Action<BackgroundMusicModel> Get;
    }

    /// <summary>
    /// 把文案交给配音工作台
    /// </summary>
    public static class Delegate_Text
    {
        public static Action<string> Get;
    }

    public static class Delegate_Anchor
    {
        public static Action<Edit_Anchor> Get;
    }

    /// <summary>
    /// 合成结果，显示合成页前设置
    /// </summary>
    public static class Delegate_TransferData
    {
        /// <summary>
        /// This is a value, not a callback. Readers get whatever was last stored, or null if
        /// nothing was stored.
        /// </summary>
        public static TransferData Send;
    }
}
