using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using proSmallPusher;
using UnityEngine;

/// <summary>
/// Keeps the player's red envelope data (HB_JsonData) as JSON in the save folder, and the rules
/// that move it on: a new day, daily tasks, watched videos, withdraw tasks and envelope amounts.
/// Dates are ints written as yyyyMMdd, e.g. 20240131.
/// </summary>
public class HB_DataManager : Singleton<HB_DataManager>
{
    public HB_JsonData data;

    /// <summary>
    /// Progress each daily task needs, in PanelTask's order (DailyTaskType), from its texts.
    /// </summary>
    public int[] taskTargets = new int[] { 5, 5, 5, 30, 1, 5, 1, 5, 1, 1, 1, 3 };

    // Targets of the withdraw items 5 to 10, one entry per item; the list read is the one for the
    // kind that data.withdrawTaskIndex names for the item. lvTarget is PanelWithdraw's
    // passLvTarget[5..10].
    public List<int> lvTarget = new List<int>() { 90, 110, 130, 150, 170, 190 };
    public List<int> loadTarget = new List<int>() { 2, 3, 4, 5, 6, 7 };
    public List<int> vedioTarget = new List<int>() { 30, 40, 50, 60, 70, 80 };
    public List<int> pushBoxTarget = new List<int>() { 50, 60, 70, 80, 90, 100 };
    public List<int> onlineRedEnvelopeTarget = new List<int>() { 10, 12, 14, 16, 18, 20 };
    public List<int> boxTarget = new List<int>() { 5, 6, 7, 8, 9, 10 };

    protected override void Init()
    {
        string path = __SavePath();
        if (File.Exists(path))
        {
            data = JsonMapper.ToObject<HB_JsonData>(File.ReadAllText(path));
        }
        // No file yet, or an empty one.
        if (data == null)
        {
            data = new HB_JsonData();
        }
        __NewDayCheck();
    }

    protected override void UnInit()
    {
    }

    public void SaveByJson()
    {
        File.WriteAllText(__SavePath(), JsonMapper.ToJson(data));
    }

    /// <summary>
    /// True when date is today.
    /// </summary>
    public bool JudgeTime(int date)
    {
        return date == __Today();
    }

    /// <summary>
    /// Stores today in the date field of kind: 1 the daily login date, 2 the sign date.
    /// </summary>
    public void UpdateTime(int kind)
    {
        switch (kind)
        {
            case 1:
                data.dayLoadDate = __Today();
                break;
            case 2:
                data.signDate = __Today();
                break;
        }
    }

    /// <summary>
    /// One more step of daily task i (DailyTaskType). It becomes claimable (1) when the progress
    /// reaches taskTargets[i]; a claimable or claimed task does not count on.
    /// </summary>
    public void UpdateDailyTaskData(int i)
    {
        if (data.tasks[i] == 0)
        {
            data.taskSld[i]++;
            if (data.taskSld[i] >= taskTargets[i])
            {
                data.tasks[i] = 1;
            }
        }
        SaveByJson();
        UIManager.Instance.CheckTaskSchedule();
    }

    /// <summary>
    /// Counts one watched video: today's count that PanelBoxTip shows, and the counts that
    /// PanelWithdraw's conditions read.
    /// </summary>
    public void UpdateVedioData()
    {
        data.vedioCountForAddBox++;
        // Every withdraw item's count runs from the first video on, not only once the item
        // before it is unlocked, so a player who unlocks an item may already have its videos.
        data.vedioCountBySecond3++;
        data.vedioCountByThird3++;
        data.vedioCountByFirst5++;
        data.vedioCountBySecond5++;
        data.vedioCountAfter50++;
        // Saves as well.
        UpdateWithdrawTaskDate(WithdrawTaskDateType.vedioCount);
    }

    /// <summary>
    /// UpdateWithdrawTaskDate(type, lv) at the saved level.
    /// </summary>
    public void UpdateWithdrawTaskDate(WithdrawTaskDateType type)
    {
        UpdateWithdrawTaskDate(type, PlayerPrefs.GetInt("CurLevel"));
    }

    /// <summary>
    /// Counts one of type for every withdraw item 5..10 that now asks for it, and moves an item on
    /// to the next kind when its target is reached.
    /// </summary>
    public void UpdateWithdrawTaskDate(WithdrawTaskDateType type, int lv)
    {
        for (int i = 0; i < data.withdrawTaskSchedule.Count; i++)
        {
            if ((int)type == data.withdrawTaskIndex[i])
            {
                data.withdrawTaskSchedule[i]+=1;
            }
            switch (data.withdrawTaskIndex[i])
            {
                case (int)WithdrawTaskDateType.playerLv:
                    if (lv>= Singleton<HB_DataManager>.Instance.lvTarget[i])
                    {
                        data.withdrawTaskIndex[i] += 1;
                        data.withdrawTaskSchedule[i] = 0;
                    }
                    break;
                case (int)WithdrawTaskDateType.loginDays:
                    if (data.withdrawTaskSchedule[i]>= Singleton<HB_DataManager>.Instance.loadTarget[i])
                    {
                        data.withdrawTaskIndex[i] += 1;
                        data.withdrawTaskSchedule[i] = 0;
                    }
                    break;
                case (int)WithdrawTaskDateType.vedioCount:
                    if (data.vedioCountAfter50>= Singleton<HB_DataManager>.Instance.vedioTarget[i])
                    {
                        data.withdrawTaskIndex[i] += 1;
                        data.withdrawTaskSchedule[i] = 0;
                    }
                    break;
                case (int)WithdrawTaskDateType.PushBoxIntoHole:
                    if (data.withdrawTaskSchedule[i]>= Singleton<HB_DataManager>.Instance.pushBoxTarget[i])
                    {
                        data.withdrawTaskIndex[i] += 1;
                        data.withdrawTaskSchedule[i] = 0;
                    }
                    break;
                case (int)WithdrawTaskDateType.OnlineRedEnvelope:
                    if (data.withdrawTaskSchedule[i]>= Singleton<HB_DataManager>.Instance.onlineRedEnvelopeTarget[i])
                    {
                        data.withdrawTaskIndex[i] += 1;
                        data.withdrawTaskSchedule[i] = 0;
                    }
                    break;
                case (int)WithdrawTaskDateType.boxLottery:
                    if (data.withdrawTaskSchedule[i]>= Singleton<HB_DataManager>.Instance.boxTarget[i])
                    {
                        data.withdrawTaskIndex[i] = 3;
                        data.withdrawTaskSchedule[i] = 0;
                    }
                    break;
            }
        }
        Singleton<HB_DataManager>.Instance.SaveByJson();
    }

    // An envelope gives a share of what is left to 100%: 10% of it at money index 0, 5% at 1,
    // 10% / (index + 1) in general, rounded to cents and at least 0.01; the triple path gives
    // twice that. Neither gives more than what is left, so the envelopes slow down towards 100%.
    public float GetRedEnvelopeAmount()
    {
        return __EnvelopeAmount(1);
    }

    public float GetTripleAmount()
    {
        return __EnvelopeAmount(2);
    }

    private float __EnvelopeAmount(int times)
    {
        double left = Math.Max(0, 100 - data.TotleRedMoney);
        double amount = Math.Round(times * 10.0 / (data.currentMoneyIndex + 1) * left / 100, 2);
        double share = Math.Min(Math.Max(amount, 0.01), left);
        // The total is a double: a float short of the share would leave it a hair under 100.
        float result = (float)share;
        return result < share ? MathF.BitIncrement(result) : result;
    }

    /// <summary>
    /// On the first load of a day: the login counts, and today's allowances and daily tasks start
    /// again. The days after the first one also count for the withdraw conditions that ask for
    /// more login days.
    /// </summary>
    private void __NewDayCheck()
    {
        int today = __Today();
        if (data.dayLoadDate == today)
        {
            return;
        }
        bool isFirstDay = data.firstLoadDate == 0;
        if (isFirstDay)
        {
            data.firstLoadDate = today;
        }
        data.loadDayCount++;
        data.dayBoxCount = 5;
        data.AddGridChance = 5;
        data.vedioCountForAddBox = 0;
        Array.Clear(data.taskSld, 0, data.taskSld.Length);
        Array.Clear(data.tasks, 0, data.tasks.Length);
        UpdateTime(1);
        if (!isFirstDay)
        {
            data.loadDateByThird3++;
            data.loadDateByFirst5++;
            data.loadDateBySecond5++;
            UpdateWithdrawTaskDate(WithdrawTaskDateType.loginDays);
        }
        SaveByJson();
    }

    private int __Today()
    {
        DateTime now = DateTime.Now;
        return now.Year * 10000 + now.Month * 100 + now.Day;
    }

    private string __SavePath()
    {
        return Application.persistentDataPath + "/HB_JsonData.json";
    }
}
