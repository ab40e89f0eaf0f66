/*
 * Serializable record of one player's red-packet balance, sign-in and login tracking, task
 * progress and withdrawal flags, with defaults set by the field initialisers. OnExist reads it
 * once through HB_DataManager, keeps the reference, and changes freeCountByBox and
 * onLineTimeByFreeHB directly on it, calling SaveByJson after each change to onLineTimeByFreeHB.
 */
using System;
using System.Collections.Generic;
using WeChatNetwork;

/// <summary>
/// 玩家红包数据
/// </summary>
[Serializable]
public class HB_JsonData
{
    public int userID;
    public bool isOpenRedPacket = false; //是否打开过红包
    public int closePageCount = 0; //关闭打开红包页面的次数
    public double TotleRedMoney = 0; //玩家获得的总的红包余额

    public int openHBCount; //开红包总次数 用于服务器记录

    public int NeedSignIndex = 1; //需要签到的索引 1-8 每天签到一次
    public int signCount; //总共签到次数
    public int signDate; //签到日期

    public int firstLoadDate; //第一次登录游戏
    public int dayLoadDate; //每日登录
    public int loadDayCount; //每日登录次数

    public bool isSignFirst = true;
    public bool isNewUser = true;
    public bool isFirstLoad = true;

    /// <summary>
    /// Both arrays have 12 slots, so valid task indexes are 0 to 11.
    /// </summary>
    public int[] taskSld = new int[12]; //读取每个任务的进度
    public int[] tasks = new int[12]; //读取每个任务是否完成

    public int vedioCountForAddBox;
    public int vedioCountAfter50 = 0;

    #region 奖励任务
    public int currentMoneyIndex;
    //3的
    public bool isFirst3Withdraw;
    public bool isSecond3Withdraw;
    public bool isThird3Withdraw;
    //5的
    public bool isFirst5Withdraw;
    public bool isSecond5Withdraw;

    public int vedioCountBySecond3 = 0;
    public int vedioCountByThird3 = 0;
    public int vedioCountByFirst5 = 0;
    public int vedioCountBySecond5 = 0;

    public int loadDateBySecond3 = 0; //上次领取第二次可领三元提现的日期
    public int loadDateByThird3 = 0;  //领取第二次可领三元提现的日期
    public int loadDateByFirst5 = 0;
    public int loadDateBySecond5 = 0;

    /// <summary>
    /// Both lists start with six zero entries, so indexes 0 to 5 exist before anything is added.
    /// </summary>
    public List<int> withdrawTaskIndex = new List<int>() { 0, 0, 0, 0, 0, 0}; //体现红包 4个任务重复观看次数任务
    public List<int> withdrawTaskSchedule = new List<int>() { 0, 0, 0, 0, 0, 0 }; //体现红包 4个任务进度

    public double cashCountByAddGrid;
    public int gridSchedule; // 首次添加四宫格的进度
    public int AddGridChance = 5; //添加四宫格机会
    public int freeCountByAddGrid = 3;
    public int cashIndex;
    public double cashCountByBox;
    /// <summary>
    /// OnExist adds one every fourth counted minute, and counts only while this is below 5, so its
    /// timer never pushes it past 5.
    /// </summary>
    public int freeCountByBox;
    public int dayBoxCount = 5;


    public int gameFlyHb;
    /// <summary>
    /// Starts at 30 and is lowered by one each second by OnExist until it reaches 0, then stays
    /// there.
    /// </summary>
    public int onLineTimeByFreeHB = 30;

    #endregion

    #region 体现次数
    public int withdrawCount;
    #endregion
}
