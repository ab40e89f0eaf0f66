/*
 * Drives the in-game HUD. On init it looks up its buttons, texts and the finger-guide transform by
 * child path and shows a banner ad, then refreshes the level label, the sign-in and box badges,
 * the task badge and the online red-envelope countdown. All badge logic reads one shared
 * HB_JsonData object from HB_DataManager, so code that changes that data then calls the public
 * Update/Check wrappers to redraw. Button handlers open other panels through UIManager, and most
 * of them act only while MainManager reports GameState.Runtime. Sound settings are kept in
 * PlayerPrefs as the strings "true"/"false" and shown on buttons that have two children.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace proSmallPusher {
    public class PanelGame : BasePanel {
        /// <summary>
        /// Set in _OnInit to the panel/bg/img child. Unlike the other references, it is public.
        /// </summary>
        public Transform hbImg;
        /// <summary>
        /// Shared save data, fetched once in _OnInit. Every badge and money refresh reads it, so it
        /// must be set before any of the public Update/Check wrappers run.
        /// </summary>
        HB_JsonData data;
        // 面板节
        private GameObject m_panel;                             // 主UI面板

        // 上层
        private GameObject m_pageSet;
        private Button m_btnMusic;                              // 音乐按钮
        private Button m_btnEffect;                             // 音效按钮
        private Button m_btnWithdraw;                           // 提现按钮
        private Button m_btnSetting;                            // 设置按钮
        private Button m_btnTask;                               // 任务按钮
        private Button m_btnReset;                              // 重置按钮
        private Button m_btnSign;                               // 签到按钮
        private Button m_btnBox;                                // 宝箱按钮
        private Button m_btnOnlineHB;                           // 在线红包按钮
        private Text m_txtTotleMoney;                           // 当前现金txt
        private Text m_txtLevel;                                // 当前关卡txt
        private Transform m_tranHand;                           // 手指引导

        /// <summary>
        /// One red-dot badge for each of the first four children of "btns", in hierarchy order. As
        /// the checks below use them, index 0 is sign-in, 1 is box, 2 is the online red envelope
        /// and 3 is task.
        /// </summary>
        private List<GameObject> m_imgRedPoints;                // 图标红点列表
        /// <summary>
        /// Animators taken from the same four "btns" children, with the same index mapping as
        /// m_imgRedPoints. Enabling one plays that button's attention animation.
        /// </summary>
        private List<Animator> m_animaBtns;                     // 按钮动画列表
        // 下层
        private Button m_btnPrivacy;                            // 隐私政策按钮
        private Text m_txtOnLine;                               // 在线红包倒计时
        private Image m_imgOnLine;                              // 在线红包倒计时图片
        /// <summary>
        /// These flags hold the results of the last refresh. m_isCanGetHB also decides whether the
        /// online red-envelope button is enabled.
        /// </summary>
        private bool m_isCanSign;                               // 是否可签到
        private bool m_isCanOpenBox;                            // 是否可以打开宝箱
        private bool m_isCanGetHB;                              // 是否可以领取在线红包
        private bool m_isFinishTask;                            // 是否有完成任务


        // 检查任务进度
        public void CheckTaskSchedule()
        {
            __CheckTaskSchedule();
        }
        // 更新红包数
        public void UpdateMoneyTxt()
        {
            __UpdateMoneyTxt();
        }
        //显示手指引导
        public void ShowHand(Transform tran)
        {
            __ShowHand(tran);
        }
        // 隐藏手指引导
        public void HideHand()
        {
            __HideHand();
        }
        // 更新关卡等级
        public void UpdateGameLevel()
        {
            __UpdateGameLevel();
        }
        // 检查在线红包
        public void CheckOnlineRedEnvelope()
        {
            // Call after data.onLineTimeByFreeHB changes so the button, fill ring, label and badge
            // follow the new value.
            __CheckOnlineRedEnvelope();
        }
        // 更新按钮信息
        public void UpdateBtnsInfo()
        {
            __UpdateBtnsInfo();
        }

        public PanelGame() : base()
        {
            // Passes the panel's asset path to the base class through ABpath.
            ABpath("Panel/PanelGame");
        }
        protected override void _OnInit()
        {
            // Every later check reads this reference rather than a copy, so changes other code
            // makes to the data show up on the next refresh.
            data = Singleton<HB_DataManager>.Instance.data;
            m_imgRedPoints = new List<GameObject>();
            m_animaBtns = new List<Animator>();

            m_panel = m_myGo.transform.Find("panel").gameObject;
            m_btnWithdraw = m_myGo.transform.Find("panel/bg/withdrawBtn").GetComponent<Button>();
            m_btnSetting = m_myGo.transform.Find("panel/btnSetting").GetComponent<Button>();
            m_btnSign = m_myGo.transform.Find("btns/btnSign").GetComponent<Button>();
            m_btnTask = m_myGo.transform.Find("btns/btnTask").GetComponent<Button>();
            m_btnOnlineHB = m_myGo.transform.Find("btns/btnHB").GetComponent<Button>();
            m_btnBox = m_myGo.transform.Find("btns/btnBox").GetComponent<Button>();
            m_btnReset = m_myGo.transform.Find("panel/btnReset").GetComponent<Button>();
            m_txtTotleMoney = m_myGo.transform.Find("panel/bg/txtMoney").GetComponent<Text>();
            m_txtLevel = m_myGo.transform.Find("panel/Level/Text").GetComponent<Text>();
            m_tranHand = m_myGo.transform.Find("Hand").transform;
            m_txtOnLine = m_myTran.Find("btns/btnHB/Text").GetComponent<Text>();
            m_imgOnLine = m_myTran.Find("btns/btnHB/bg/img").GetComponent<Image>();
            m_pageSet = m_myGo.transform.Find("panel/setPage").gameObject;
            m_btnMusic = m_myGo.transform.Find("panel/setPage/musicBtn").GetComponent<Button>();
            m_btnEffect = m_myGo.transform.Find("panel/setPage/effectBtn").GetComponent<Button>();
            m_btnPrivacy = m_myGo.transform.Find("btns/privacy/BtnPrivacy").GetComponent<Button>();
            hbImg = m_myGo.transform.Find("panel/bg/img");
            // Both lists assume "btns" has at least four children and that each one has a
            // "pointImg" child and an Animator. Otherwise Find or GetChild fails here.
            for (int i = 0; i < 4; i++)
            {
                GameObject img = m_myTran.Find("btns").GetChild(i).Find("pointImg").gameObject;
                m_imgRedPoints.Add(img);
                Animator anima = m_myGo.transform.Find("btns").GetChild(i).GetComponent<Animator>();
                m_animaBtns.Add(anima);
            }
            // Opens the banner ad whose entry in Const's ad list sits at the AD.Banner index.
            lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[(int)AD.Banner]);

            // Added at runtime, so the prefab itself does not need a FitSafeArea component.
            m_panel.AddComponent<FitSafeArea>();
            // Two decimals plus a percent sign: for example, 12.5 becomes "12.50%". This is the
            // same format __UpdateMoneyTxt uses.
            m_txtTotleMoney.text = data.TotleRedMoney.ToString("0.00") + "%";
            // The finger guide stays hidden until ShowHand positions it.
            m_tranHand.gameObject.SetActive(false);
            // Deferred by 0.1 seconds, so the beginner guidance starts only after the rest of
            // _OnInit, including the refreshes below, has finished.
            ToolsManager.Instance.DelayCall(0.1F, () =>
            {
                MainManager.Instance.BeginnerGuidance();
            });
            __UpdateGameLevel();
            __UpdateBtnsInfo();
            __CheckTaskSchedule();
            __CheckOnlineRedEnvelope();
        }
        // 更新游戏关卡
        private void __UpdateGameLevel()
        {
            // Unity's bool conversion skips the update if the text component is missing or
            // destroyed.
            if (m_txtLevel)
            {
                // "CurLevel" is shown one-based. If the key is missing, GetInt returns 0 and the
                // label shows "1". A stored 4 shows "5".
                m_txtLevel.text = (PlayerPrefs.GetInt("CurLevel") + 1).ToString();
            }
        }
        protected override void _AddEvent()
        {
            // Base wiring runs first. The listeners below rely on the buttons that _OnInit found.
            base._AddEvent();
            m_btnWithdraw.onClick.AddListener(__OpenPanelWithdraw);
            m_btnTask.onClick.AddListener(__OpenPanelTask);
            m_btnSetting.onClick.AddListener(__OnSetting);
            m_btnReset.onClick.AddListener(__OnReset);
            m_btnBox.onClick.AddListener(__OpenPanelBox);
            m_btnSign.onClick.AddListener(__OpenPanelSign);
            m_btnOnlineHB.onClick.AddListener(__GetOnlineRedEnvelope);
            m_btnMusic.onClick.AddListener(__MusicCol);
            m_btnEffect.onClick.AddListener(__SFXCol);
            m_btnPrivacy.onClick.AddListener(__OpenPrivacyPolicy);
        }

        // 更新金额文本
        private void __UpdateMoneyTxt()
        {
            m_txtTotleMoney.text = data.TotleRedMoney.ToString("0.00") + "%";
        }
        // 检查任务完成度
        private void __CheckTaskSchedule()
        {
            // The flag is cleared before the scan, so an empty tasks array leaves no badge.
            m_isFinishTask = false;
            for (int i = 0; i < data.tasks.Length; i++)
            {
                // A task state equal to 1 counts as finished and ready. The first match is enough.
                if (data.tasks[i] == 1)
                {
                    m_isFinishTask = true;
                    break;
                }
            }
            // The badge is toggled only when its state changes. The task animator at index 3 is
            // assigned every time.
            if (m_imgRedPoints[3].activeSelf != m_isFinishTask)
            {
                m_imgRedPoints[3].SetActive(m_isFinishTask);
            }
            m_animaBtns[3].enabled = m_isFinishTask;
        }
        // 更新图标信息
        private void __UpdateBtnsInfo()
        {
            // The sign-in badge is shown when JudgeTime on the last sign date returns false.
            m_isCanSign = !Singleton<HB_DataManager>.Instance.JudgeTime(data.signDate);
            if (m_imgRedPoints[0].activeSelf != m_isCanSign)
            {
                m_imgRedPoints[0].SetActive(m_isCanSign);
            }
            if (m_animaBtns[0].enabled != m_isCanSign)
            {
                m_animaBtns[0].enabled = m_isCanSign;
            }
            // The box badge is shown only while the daily box count is positive. Zero or a
            // negative count hides it.
            m_isCanOpenBox = data.dayBoxCount > 0;
            if (m_imgRedPoints[1].activeSelf != m_isCanOpenBox)
            {
                m_imgRedPoints[1].SetActive(m_isCanOpenBox);
            }
            if (m_animaBtns[1].enabled != m_isCanOpenBox)
            {
                m_animaBtns[1].enabled = m_isCanOpenBox;
            }
        }
        // 提现面板
        private void __OpenPanelWithdraw()
        {
            // Clicks outside GameState.Runtime are ignored, with no sound and no panel.
            if (MainManager.Instance.MapState == GameState.Runtime)
            {
                ToolsManager.Instance.PlayAudio(0);
                UIManager.Instance.ShowPanel<PanelWithdraw>(panelLevel.Normal);
            }
        }
        // 任务面板
        private void __OpenPanelTask()
        {
            if (MainManager.Instance.MapState == GameState.Runtime)
            {
                ToolsManager.Instance.PlayAudio(0);
                UIManager.Instance.ShowPanel<PanelTask>(panelLevel.Normal);
            }
        }
        // 设置面板
        private void __OnSetting()
        {
            if (MainManager.Instance.MapState == GameState.Runtime)
            {
                ToolsManager.Instance.PlayAudio(0);
                // Each press flips the settings page between shown and hidden.
                if (m_pageSet.gameObject.activeSelf)
                {
                    m_pageSet.gameObject.SetActive(false);
                }
                else
                {
                    m_pageSet.gameObject.SetActive(true);
                }
                // The defaults are written only when "BGSoundSwitch" is missing. An existing music
                // key with a missing effect key gets no effect default here.
                if (!PlayerPrefs.HasKey("BGSoundSwitch"))
                {
                    PlayerPrefs.SetString("BGSoundSwitch", "true");
                    PlayerPrefs.SetString("FMouseSwitch", "true");
                }
                // On each toggle button, child 0 shows the "true" state and child 1 shows the
                // "false" state. The string comparisons decide which child is visible.
                m_btnMusic.transform.GetChild(0).gameObject.SetActive(PlayerPrefs.GetString("BGSoundSwitch") == "true");
                m_btnMusic.transform.GetChild(1).gameObject.SetActive(PlayerPrefs.GetString("BGSoundSwitch") == "false");
                m_btnEffect.transform.GetChild(0).gameObject.SetActive(PlayerPrefs.GetString("FMouseSwitch") == "true");
                m_btnEffect.transform.GetChild(1).gameObject.SetActive(PlayerPrefs.GetString("FMouseSwitch") == "false");
            }
        }
        //打开红包面板
        private void __OpenPanelBox()
        {
            if (MainManager.Instance.MapState == GameState.Runtime)
            {
                ToolsManager.Instance.PlayAudio(0);
                UIManager.Instance.ShowPanel<PanelRedBox>(panelLevel.Normal);
            }
        }
        //打开签到面板
        private void __OpenPanelSign()
        {
            if (MainManager.Instance.MapState == GameState.Runtime)
            {
                ToolsManager.Instance.PlayAudio(0);
                UIManager.Instance.ShowPanel<PanelSign>(panelLevel.Normal);
            }
        }
        //打开隐私政策
        private void __OpenPrivacyPolicy()
        {
            ToolsManager.Instance.PlayAudio(0);
            lygame.LyGames.openPrivacyPolicy();
        }
        // 领取在线红包
        private void __GetOnlineRedEnvelope()
        {
            if (MainManager.Instance.MapState == GameState.Runtime)
            {
                ToolsManager.Instance.PlayAudio(0);

                // This repeats the countdown check, because the button is also disabled while the
                // countdown is positive. A positive value means only the click sound plays.
                if (data.onLineTimeByFreeHB <= 0)
                {
                    // The countdown is restarted at 30 and saved before the reward, so the
                    // cooldown persists even if the reward step is skipped.
                    data.onLineTimeByFreeHB = 30;
                    Singleton<HB_DataManager>.Instance.SaveByJson();
                    // 当前红包索引小于11
                    if (data.currentMoneyIndex < 11)
                    {
                        // The reward panel and payout are skipped once currentMoneyIndex reaches
                        // 11. The cooldown reset, the daily task update and the withdraw-date
                        // update below still happen.
                        UIManager.Instance.ShowPanel<PanelRedEnvelope>(panelLevel.Normal);
                        // Credits the amount that HB_DataManager's GetTripleAmount returns,
                        // passing true as the second argument.
                        UIManager.Instance.GetMoney(Singleton<HB_DataManager>.Instance.GetTripleAmount(), true);
                    }

                    // 更新每日任务
                    Singleton<HB_DataManager>.Instance.UpdateDailyTaskData(DailyTaskType.OnlineEnvelope.ToInt());
                    // 更新提现任务日期
                    Singleton<HB_DataManager>.Instance.UpdateWithdrawTaskDate(WithdrawTaskDateType.OnlineRedEnvelope);

                    // Redraws straight away so the button shows the new 30-second countdown
                    // instead of "可领取".
                    __CheckOnlineRedEnvelope();
                }
            }
        }
        // 重置面板
        private void __OnReset()
        {
            if (MainManager.Instance.MapState == GameState.Runtime)
            {
                ToolsManager.Instance.PlayAudio(0);
                UIManager.Instance.ShowPanel<PanelReset>(panelLevel.Normal);
            }
        }
        // 显示手指引导
        private void __ShowHand(Transform tran3D)
        {
            // Viewport coordinates run from 0 to 1 across the screen, and the subtraction below
            // recentres them on the screen middle.
            Vector3 uiPos = Camera.main.WorldToViewportPoint(tran3D.position);
            m_tranHand.gameObject.SetActive(true);
            // The viewport offset from centre is scaled to pixels and used as the hand's local
            // position. For example, viewport (0.75, 0.5) on a 1080x1920 screen gives (270, 0).
            m_tranHand.transform.localPosition = new Vector2((uiPos.x - 0.5F) * Screen.width, (uiPos.y - 0.5F) * Screen.height);
        }
        // 隐藏手指引导
        private void __HideHand()
        {
            // Safe to call repeatedly. The null check covers the panel being used before _OnInit.
            if (m_tranHand != null && m_tranHand.gameObject.activeSelf)
            {
                m_tranHand.gameObject.SetActive(false);
            }
        }
        // 检查在线红包条件
        private void __CheckOnlineRedEnvelope()
        {
            // The reward is claimable once the countdown is zero or below, and the button, its
            // animator at index 2 and its badge all follow this flag.
            m_isCanGetHB = data.onLineTimeByFreeHB <= 0;
            m_btnOnlineHB.enabled = m_isCanGetHB;
            m_animaBtns[2].enabled = m_isCanGetHB;
            // Each remaining second adds 0.033 to the ring fill. 30 seconds gives 0.99, 15 gives
            // 0.495 and 0 empties the ring.
            m_imgOnLine.fillAmount = data.onLineTimeByFreeHB * 0.033F;
            if (m_isCanGetHB)
            {
                m_txtOnLine.text = "可领取";
            }
            else
            {
                // Shown as seconds behind a fixed "00:" prefix, so 7 seconds reads "00:07".
                m_txtOnLine.text = "00:" + data.onLineTimeByFreeHB.ToString("00");
            }
            if (m_imgRedPoints[2].activeSelf != m_isCanGetHB)
            {
                m_imgRedPoints[2].SetActive(m_isCanGetHB);
            }
        }
        // 背景音乐开关
        protected void __MusicCol()
        {
            // Background audio 0 is started before the switch is read, so switching music back on
            // has a track to resume.
            ToolsManager.Instance.PlayBgAudio(0);
            // A missing key makes GetString return an empty string. That falls through to the else
            // branch, so the first press turns music on and stores "true".
            if (PlayerPrefs.GetString("BGSoundSwitch") == "true")
            {
                PlayerPrefs.SetString("BGSoundSwitch", "false");
                ToolsManager.Instance.SwitchBgAudio(false);
            }
            else
            {
                PlayerPrefs.SetString("BGSoundSwitch", "true");
                ToolsManager.Instance.SwitchBgAudio(true);
            }
            m_btnMusic.transform.GetChild(0).gameObject.SetActive(PlayerPrefs.GetString("BGSoundSwitch") == "true");
            m_btnMusic.transform.GetChild(1).gameObject.SetActive(PlayerPrefs.GetString("BGSoundSwitch") == "false");


        }
        // 音频开关
        protected void __SFXCol()
        {
            // Works the same way as __MusicCol, but for sound effects and without playing a sound
            // first. A missing key is switched to "true".
            if (PlayerPrefs.GetString("FMouseSwitch") == "true")
            {
                PlayerPrefs.SetString("FMouseSwitch", "false");
                ToolsManager.Instance.SwitchAudio(false);
            }
            else
            {
                PlayerPrefs.SetString("FMouseSwitch", "true");
                ToolsManager.Instance.SwitchAudio(true);
            }
            m_btnEffect.transform.GetChild(0).gameObject.SetActive(PlayerPrefs.GetString("FMouseSwitch") == "true");
            m_btnEffect.transform.GetChild(1).gameObject.SetActive(PlayerPrefs.GetString("FMouseSwitch") == "false");
        }

        protected override void _RemoveAtAll()
        {
        }
    }
}
