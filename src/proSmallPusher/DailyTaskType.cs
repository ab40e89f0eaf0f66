namespace proSmallPusher
{
    /// <summary>
    /// The twelve daily tasks, in the order of PanelTask's list. The value is the task's index into
    /// data.tasks, data.taskSld and HB_DataManager.taskTargets.
    /// </summary>
    public enum DailyTaskType
    {
        OnlineMinutes,//累计在线5分钟
        OpenRedEnvelope,//累计开启5个红包
        PassLevel,//累计通关5关
        PushBoxIntoHole,//累计将箱子推进洞30个
        AddGrid,//提现界面加格子一次
        OnlineEnvelope,//领取5次在线红包
        Sign,//进行一次签到
        FreeBoxOpen,//开启5次普通宝箱
        OpenRedBox,//开启1次现金宝箱
        BoxWithdraw,//宝箱功能提现一次
        Withdraw,//提现功能中提现一次
        TripleRedEnvelope,//三倍领取红包3次
    }

    public static class DailyTaskTypeExtension
    {
        /// <summary>
        /// The task's index, as HB_DataManager.UpdateDailyTaskData takes it.
        /// </summary>
        public static int ToInt(this DailyTaskType type)
        {
            return (int)type;
        }
    }
}
