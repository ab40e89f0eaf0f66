using System.Collections.Generic;

namespace proSmallPusher
{
    /// <summary>
    /// Ad placements, by where the game opens them. The value is the index into Const.AdList.
    /// </summary>
    public enum AD
    {
        Banner = 0,//面板打开时的横幅
        Interstitial = 1,//关闭红包第二次时的插屏
        RewardVideo = 2,//宝箱、加格子、任务的激励视频
        RewardEnvelope = 3,//签到、红包、新手的激励视频
        Out_End = 4,//关卡结束的插屏
    }

    /// <summary>
    /// Fixed values shared by the panels. AdList holds one placement id per AD member, in the
    /// same order, so AdList[(int)AD.X] is the id of X.
    /// </summary>
    public class Const : Singleton<Const>
    {
        public List<string> AdList = new List<string>()
        {
            "banner",
            "interstitial_close",
            "reward_video",
            "reward_envelope",
            "interstitial_level_end",
        };

        protected override void Init()
        {
        }

        protected override void UnInit()
        {
        }
    }
}
