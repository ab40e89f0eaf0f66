/*
 * Drives the main menu. On init it looks up its buttons and texts by child path, draws the money
 * text and the sign-in, task and box badges from the shared HB_JsonData, opens the banner ad and
 * adds FitSafeArea. Public wrappers let other code redraw after it changes that data. Unlike
 * PanelGame, its handlers open panels without checking the game state, and its badges map
 * differently: index 0 is sign-in, 1 is task and 3 is box. The sound toggles use the same
 * PlayerPrefs string keys and two-child buttons as PanelGame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace proSmallPusher
{
    public class PanelMain : BasePanel
    {
        // 面板节
        private GameObject m_panel;                             // 主UI面板
        private GameObject m_pageSet;                           // 设置面板
        // 下层
        private Button m_btnStartGame;                          // 开始游戏键
        // 上层
        private Button m_btnWithdraw;                           // 提现按钮
        private Button m_btnSetting;                            // 设置按钮
        private Button m_btnSign;                               // 签到按钮
        private Button m_btnTask;                               // 任务按钮
        private Button m_btnLottery;                            // 抽奖按钮
        private Button m_btnRedBox;                             // 红包盒按钮
                                                                // 设置面板
        private Button m_btnPrivacy;                            // 隐私政策按钮
        private Button m_btnMusic;                              // 音乐按钮
        private Button m_btnEffect;                             // 音效按钮

        /// <summary>
        /// Filled from the first four children of "btns", in hierarchy order. Indices 0, 1 and 3
        /// are read below.
        /// </summary>
        private List<GameObject> m_imgRedPoints;                // 图标红点列表
        private List<Animator> m_animaBtns;                     // 按钮动画列表

        private Text m_txtTotleMoney;                           // 当前现金txt

        private bool m_isFinishTask;                            // 是否有完成任务
        /// <summary>
        /// Shared save data from HB_DataManager, assigned at the start of _OnInit. Every refresh
        /// reads this same reference.
        /// </summary>
        HB_JsonData data;

        // 更新任务信息
        public void UpdateTaskInfo()
        {
            __UpdateTaskInfo();
        }
        // 更新按钮信息
        public void UpdateBtnsInfo()
        {
            __UpdateBtnsInfo();
        }
        // 更新金额文本
        public void UpdateMoneyTxt()
        {
            __UpdateMoneyTxt();
        }


        public PanelMain() : base()
        {
            ABpath("Panel/PanelMain");
        }

        protected override void _OnInit()
        {
            // This must come first, because the refresh calls at the end of _OnInit read it.
            data = Singleton<HB_DataManager>.Instance.data;
            m_imgRedPoints = new List<GameObject>();
            m_animaBtns = new List<Animator>();
            m_panel = m_myGo.transform.Find("panel").gameObject;
            m_pageSet = m_myGo.transform.Find("panel/setPage").gameObject;
            m_btnStartGame = m_myGo.transform.Find("startBtn").GetComponent<Button>();
            m_btnWithdraw = m_myGo.transform.Find("panel/bg/withdrawBtn").GetComponent<Button>();
            m_btnSetting = m_myGo.transform.Find("panel/setBtn").GetComponent<Button>();
            m_btnPrivacy = m_myGo.transform.Find("privacy/BtnPrivacy").GetComponent<Button>();
            m_btnSign = m_myGo.transform.Find("btns/SignBtn").GetComponent<Button>();
            m_btnTask = m_myGo.transform.Find("btns/TaskBtn").GetComponent<Button>();
            m_btnLottery = m_myGo.transform.Find("btns/RoundBtn").GetComponent<Button>();
            m_btnRedBox = m_myGo.transform.Find("btns/BoxBtn").GetComponent<Button>();
            m_txtTotleMoney = m_myGo.transform.Find("panel/bg/txtMoney").GetComponent<Text>();
            m_btnMusic = m_myGo.transform.Find("panel/setPage/musicBtn").GetComponent<Button>();
            m_btnEffect = m_myGo.transform.Find("panel/setPage/effectBtn").GetComponent<Button>();
            // This loop requires at least four children under "btns", each with a "pointImg" child
            // and an Animator.
            for (int i = 0; i < 4; i++)
            {
                GameObject img = m_myGo.transform.Find("btns").GetChild(i).Find("pointImg").gameObject;
                m_imgRedPoints.Add(img);
                Animator anima = m_myGo.transform.Find("btns").GetChild(i).GetComponent<Animator>();
                m_animaBtns.Add(anima);
            }
            // The refreshes run only after both lists hold all four entries, because they index
            // into them.
            __UpdateMoneyTxt();
            __UpdateBtnsInfo();
            __UpdateTaskInfo();
            lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[(int)AD.Banner]);
            m_panel.AddComponent<FitSafeArea>();
        }
        protected override void _AddEvent()
        {
            base._AddEvent();
            m_btnStartGame.onClick.AddListener(__StartGame);
            m_btnWithdraw.onClick.AddListener(__OpenPanelWithdraw);
            m_btnSetting.onClick.AddListener(__OpenPanelSetting);
            m_btnPrivacy.onClick.AddListener(__OpenPrivacyPolicy);
            m_btnSign.onClick.AddListener(__OpenPanelSign);
            m_btnTask.onClick.AddListener(__OpenPanelTask);
            m_btnLottery.onClick.AddListener(__OpenPanelLottery);
            m_btnRedBox.onClick.AddListener(__OpenPanelRedBox);
            m_btnMusic.onClick.AddListener(__MusicCol);
            m_btnEffect.onClick.AddListener(__SFXCol);
        }

        // 更新金额
        private void __UpdateMoneyTxt()
        {
            // Same format as in PanelGame: 3 becomes "3.00%".
            m_txtTotleMoney.text = data.TotleRedMoney.ToString("0.00") + "%";
        }
        // 更新任务状态
        private void __UpdateTaskInfo()
        {
            // The flag is cleared first, so an empty tasks array hides the task badge.
            m_isFinishTask = false;
            for (int i = 0; i < data.tasks.Length; i++)
            {
                if (data.tasks[i] == 1)
                {
                    m_isFinishTask = true;
                    break;
                }
            }
            // Here the task badge uses index 1. In PanelGame it is index 3.
            if (m_imgRedPoints[1].activeSelf != m_isFinishTask)
            {
                m_imgRedPoints[1].SetActive(m_isFinishTask);
            }
            if (m_animaBtns[1].enabled != m_isFinishTask)
            {
                m_animaBtns[1].enabled = m_isFinishTask;
            }
        }
        private void __UpdateBtnsInfo()
        {
            // The sign-in badge is shown when JudgeTime on the last sign date returns false.
            bool isCanSign = !Singleton<HB_DataManager>.Instance.JudgeTime(data.signDate);
            // The badge and the animator change together, and only when both differ from the new
            // state. If only one of them differs, neither is touched.
            if (m_imgRedPoints[0].activeSelf != isCanSign && m_animaBtns[0].enabled != isCanSign)
            {
                m_imgRedPoints[0].SetActive(isCanSign);
                m_animaBtns[0].enabled = isCanSign;
            }

            // The box badge is shown while the daily box count is positive, using the same
            // both-must-differ rule as sign-in.
            bool isCanOpenBox = data.dayBoxCount > 0;
            if (m_imgRedPoints[3].activeSelf != isCanOpenBox && m_animaBtns[3].enabled != isCanOpenBox)
            {
                m_imgRedPoints[3].SetActive(isCanOpenBox);
                m_animaBtns[3].enabled = isCanOpenBox;
            }
        }
        private void __StartGame()
        {

        }
        // 提现面板
        private void __OpenPanelWithdraw()
        {
            // It plays the click sound and opens the withdraw panel with no game-state check,
            // unlike the matching handler in PanelGame.
            ToolsManager.Instance.PlayAudio(0);
            UIManager.Instance.ShowPanel<PanelWithdraw>(panelLevel.Normal);
        }
        // 设置面板
        private void __OpenPanelSetting()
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
            // Defaults are written only when the music key is missing, and both switches are then
            // set to "true".
            if (!PlayerPrefs.HasKey("BGSoundSwitch"))
            {
                PlayerPrefs.SetString("BGSoundSwitch", "true");
                PlayerPrefs.SetString("FMouseSwitch", "true");
            }
            // Child 0 is visible for "true" and child 1 for "false", matching how the toggle
            // handlers below redraw.
            m_btnMusic.transform.GetChild(0).gameObject.SetActive(PlayerPrefs.GetString("BGSoundSwitch") == "true");
            m_btnMusic.transform.GetChild(1).gameObject.SetActive(PlayerPrefs.GetString("BGSoundSwitch") == "false");
            m_btnEffect.transform.GetChild(0).gameObject.SetActive(PlayerPrefs.GetString("FMouseSwitch") == "true");
            m_btnEffect.transform.GetChild(1).gameObject.SetActive(PlayerPrefs.GetString("FMouseSwitch") == "false");
        }
        //打开隐私政策
        private void __OpenPrivacyPolicy()
        {
            ToolsManager.Instance.PlayAudio(0);
            lygame.LyGames.openPrivacyPolicy();
        }
        //打开签到面板
        private void __OpenPanelSign()
        {
            ToolsManager.Instance.PlayAudio(0);
            UIManager.Instance.ShowPanel<PanelSign>(panelLevel.Normal);
        }
        //打开任务面板
        private void __OpenPanelTask()
        {
            ToolsManager.Instance.PlayAudio(0);
            UIManager.Instance.ShowPanel<PanelTask>(panelLevel.Normal);

        }
        //打开抽奖面板
        private void __OpenPanelLottery()
        {
            ToolsManager.Instance.PlayAudio(0);

        }
        //打开红包盒面板
        private void __OpenPanelRedBox()
        {
            ToolsManager.Instance.PlayAudio(0);
            UIManager.Instance.ShowPanel<PanelRedBox>(panelLevel.Normal);

        }
        // 音乐开关
        protected void __MusicCol()
        {
            // Background audio 0 is started before toggling, so it can resume when music is
            // switched back on.
            ToolsManager.Instance.PlayBgAudio(0);
            // An empty string from a missing key takes the else branch, so the first press stores
            // "true".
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
            // Sound effects switch without a click sound. A missing key is turned to "true".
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
