/// <summary>
/// Each member's comment names what that task type counts.
/// </summary>
public enum WithdrawTaskDateType
{
    playerLv,//玩家等级
    loginDays,//连续登录天数
    vedioCount,//看视屏次数
    PushBoxIntoHole,//推箱子入库次数 
    OnlineRedEnvelope,//在线领取次数 
    boxLottery,//宝箱抽奖
}
