/*
 * Daily task list where row i is bound to data.tasks[i], data.taskSld[i] and
 * HB_DataManager.taskTargets[i]. A task state of 1 shows the claim button and 2 shows the
 * completed image; other states show progress only. __UpdateInfo redraws every row and runs once
 * per second after _OnInit registers it with MainManager, until _RemoveAtAll unregisters it.
 * Claiming needs a rewarded video. On reward the state becomes 2 and, while data.currentMoneyIndex
 * is below 11, a red-envelope panel opens.
 */
using DG.Tweening;
using lygame;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace proSmallPusher
{
    public class PanelTask : BasePanel
    {
        private Transform content;
        private Button _btnTest;
        private Button btnClose;

        private List<Button> m_btnGet;
        private List<Image> m_imgSld;
        private List<GameObject> m_objComplete;
        private List<Text> m_txtTask;
        /// <summary>
        /// Task descriptions in row order. Entry i labels row taskItem{i}.
        /// </summary>
        private List<string> m_taskInfo;

        private HB_JsonData data;
        private float __money;

        public PanelTask()
        {
            #region 数据初始化
            List<string> taskInfo = new List<string>();
            taskInfo.Add("累计在线5分钟");
            taskInfo.Add("累计开启5个红包");
            taskInfo.Add("累计通关5关");
            taskInfo.Add("累计将箱子推进洞30个");
            taskInfo.Add("提现界面加格子一次");
            taskInfo.Add("领取5次在线红包");
            taskInfo.Add("进行一次签到");
            taskInfo.Add("开启5次普通宝箱");
            taskInfo.Add("开启1次现金宝箱");
            taskInfo.Add("宝箱功能提现一次");
            taskInfo.Add("提现功能中提现一次");
            taskInfo.Add("三倍领取红包3次");
            this.m_taskInfo = taskInfo;
            #endregion
            ABpath("Panel/PanelTask");
        }

        protected override void _OnInit()
        {
            data = HB_DataManager.Instance.data;
            content = m_myTran.Find("Bg/ScrollView/Viewport/Content");
            m_btnGet = new List<Button>();
            m_imgSld = new List<Image>();
            m_objComplete = new List<GameObject>();
            m_txtTask = new List<Text>();
            btnClose = m_myTran.Find("Bg/btnClose").GetComponent<Button>();
            // The number of rows is the child count of content. Every per-task list and array
            // indexed here needs at least that many entries.
            for (int i = 0; i < content.childCount; i++)
            {
                var tmpBtn = content.Find("taskItem" + i + "/btn/btnGet").GetComponent<Button>();
                tmpBtn.gameObject.SetActive(data.tasks[i] == 1);
                m_btnGet.Add(tmpBtn);

                var tmpTaskInfo = content.Find("taskItem" + i + "/taskTxt").GetComponent<Text>();
                tmpTaskInfo.text = m_taskInfo[i];


                var tmpRealSld = content.Find("taskItem" + i + "/Slider/Fill").GetComponent<Image>();
                // Multiplying by 1.0f makes the division floating-point even for integer values.
                // For example, progress 3 with target 5 gives a fill of 0.6.
                tmpRealSld.fillAmount = data.taskSld[i] * 1.0f / HB_DataManager.Instance.taskTargets[i];
                m_imgSld.Add(tmpRealSld);

                var tmpComplete = content.Find("taskItem" + i + "/btn/obtainedImg").gameObject;
                m_objComplete.Add(tmpComplete);

                var tmpTxt = content.Find("taskItem" + i + "/Slider/text").GetComponent<Text>();
                m_txtTask.Add(tmpTxt);
            }
            __UpdateInfo();

            // Keeps progress live while the panel is open.
            MainManager.Instance.RegisterOneSecond(__UpdateInfo);
        }
        protected override void _AddEvent()
        {
            base._AddEvent();
            btnClose.onClick.AddListener(__BackHome);
            // One listener per row with a fixed index, so the list needs at least twelve rows.
            m_btnGet[0].onClick.AddListener(() => { __BtnLingQu(0); });
            m_btnGet[1].onClick.AddListener(() => { __BtnLingQu(1); });
            m_btnGet[2].onClick.AddListener(() => { __BtnLingQu(2); });
            m_btnGet[3].onClick.AddListener(() => { __BtnLingQu(3); });
            m_btnGet[4].onClick.AddListener(() => { __BtnLingQu(4); });
            m_btnGet[5].onClick.AddListener(() => { __BtnLingQu(5); });
            m_btnGet[6].onClick.AddListener(() => { __BtnLingQu(6); });
            m_btnGet[7].onClick.AddListener(() => { __BtnLingQu(7); });
            m_btnGet[8].onClick.AddListener(() => { __BtnLingQu(8); });
            m_btnGet[9].onClick.AddListener(() => { __BtnLingQu(9); });
            m_btnGet[10].onClick.AddListener(() => { __BtnLingQu(10); });
            m_btnGet[11].onClick.AddListener(() => { __BtnLingQu(11); });




        }
        #region 触发事件函数

        #region 退出处理函数
        private void __BackHome()
        {
            ToolsManager.Instance.PlayAudio(0);
            // Task progress is checked again before the panel hides.
            UIManager.Instance.CheckTaskSchedule();
            UIManager.Instance.HidePanel<PanelTask>();
        }
        #endregion
        #region 领取任务奖励
        private void __BtnLingQu(int index)
        {
            ToolsManager.Instance.PlayAudio(0);
            // Only a task in state 1 (claimable) opens the ad. Other states ignore the click.
            if (data.tasks[index] == 1)
            {
                OpenAdResultCallback onOpen = delegate (bool isSucces)
                {
                    if (!isSucces)
                    {
                        LyGames.showToast("暂无视频广告，请稍后再试");
                    }
                };
                OnAdClosedCallback onClose = delegate (bool isReward)
                {
                    if (isReward)
                    {
                        if (data.currentMoneyIndex < 11)
                        {
                            UIManager.Instance.ShowPanel<PanelRedEnvelope>(panelLevel.Normal);
                            var money = HB_DataManager.Instance.GetRedEnvelopeAmount();
                            UIManager.Instance.GetMoney(money, false);
                        }
                        // The state becomes 2 only after a rewarded ad, so a failed or skipped ad
                        // leaves the task claimable.
                        data.tasks[index] = 2;
                        m_btnGet[index].gameObject.SetActive(false);
                        HB_DataManager.Instance.SaveByJson();
                        HB_DataManager.Instance.UpdateVedioData();
                        __UpdateInfo();
                    }
                };
                // Uses the RewardVideo ad slot rather than the RewardEnvelope slot.
                LyAds.openAd(Const.Instance.AdList[(int)AD.RewardVideo], onOpen, onClose);
            }
        }

        #endregion

        #region 更新任务状态
        private void __UpdateInfo()
        {
            for (int i = 0; i < content.childCount; i++)
            {
                m_btnGet[i].gameObject.SetActive(data.tasks[i] == 1);
                #region 完成的界面设置
                m_objComplete[i].SetActive(data.tasks[i] == 2);
                #endregion
                #region  设置进度条
                if (data.tasks[i] == 2)
                {
                    // A claimed task shows its full target, such as "5/5", whatever progress is
                    // stored.
                    m_txtTask[i].text = HB_DataManager.Instance.taskTargets[i] + "/" + HB_DataManager.Instance.taskTargets[i];
                }
                else
                {
                    m_txtTask[i].text = data.taskSld[i] + "/" + HB_DataManager.Instance.taskTargets[i];
                }
                // The fill uses the raw progress value, even for claimed tasks.
                m_imgSld[i].fillAmount = data.taskSld[i] * 1.0f / HB_DataManager.Instance.taskTargets[i];
                #endregion
            }
            // This runs on every refresh, so it runs once per second while the panel is open.
            UIManager.Instance.CheckTaskSchedule();

        }
        #endregion
        #endregion
        protected override void _RemoveAtAll()
        {
            // Removes the per-second callback so it stops touching this panel's controls after
            // removal.
            MainManager.Instance.UnregisterOneSecond(__UpdateInfo);
        }
    }
}
