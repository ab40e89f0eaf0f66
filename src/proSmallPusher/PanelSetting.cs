/*
 * Settings panel with two toggles, one for effect sound and one for background sound. Each
 * toggle's state is kept in PlayerPrefs under FMouseSwitch and BGSoundSwitch as the string "true"
 * or "false". When a toggle changes, the panel plays a click, moves that toggle's Head handle and
 * stores the new state. When a toggle is turned off, the panel also switches that audio off
 * through ToolsManager. The close button hides the panel through UIManager.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace proSmallPusher
{
    public class PanelSetting : BasePanel
    {
        private Toggle m_togSouce;
        private Toggle m_togSouceBg;
        private Transform m_tranHand1;
        private Transform m_tranHand2;
        private Button m_btnClose;
        public PanelSetting()
        {
            ABpath("Panel/PanelSetting");
        }

        protected override void _OnInit()
        {
            m_togSouce = m_myTran.Find("Toggle1").GetComponent<Toggle>();
            m_togSouceBg = m_myTran.Find("Toggle2").GetComponent<Toggle>();
            m_btnClose = m_myTran.Find("Close").GetComponent<Button>();
            m_tranHand1 = m_myTran.Find("Toggle1/Head").transform;
            m_tranHand2 = m_myTran.Find("Toggle2/Head").transform;
            // Any stored value other than "true", including a missing key, leaves the toggle off.
            // On first creation this runs before _AddEvent attaches the listeners, so setting isOn
            // here does not call the handlers.
            m_togSouce.isOn = PlayerPrefs.GetString("FMouseSwitch") == "true";
            m_togSouceBg.isOn = PlayerPrefs.GetString("BGSoundSwitch") == "true";
        }

        protected override void _AddEvent()
        {
            base._AddEvent();
            m_btnClose.onClick.AddListener(__OnClick);
            m_togSouce.onValueChanged.AddListener(__SoundToggleChange);
            m_togSouceBg.onValueChanged.AddListener(__BgSoundToggleChange);
        }

        private void __SoundToggleChange(bool bo)
        {
            Debug.Log("A开关:" + bo);
            ToolsManager.Instance.PlayAudio(0, false);
            // The handle sits at local x 62 when the toggle is on and at x -60 when it is off, so
            // the Head graphic shows the current state.
            m_tranHand1.transform.localPosition = bo ? new Vector3(62, 0, 0) : new Vector3(-60, 0, 0);
            PlayerPrefs.SetString("FMouseSwitch", bo ? "true" : "false");
            // Only the off case calls ToolsManager here; turning the toggle on only stores "true".
            if (!bo)
            {
                ToolsManager.Instance.SwitchAudio(false);//关闭
            }
        }
        
        private void __BgSoundToggleChange(bool bo)
        {
            Debug.Log("B开关:" + bo);
            ToolsManager.Instance.PlayAudio(0, false);
            m_tranHand2.transform.localPosition = bo ? new Vector3(62, 0, 0) : new Vector3(-60, 0, 0);
            PlayerPrefs.SetString("BGSoundSwitch", bo ? "true" : "false");
                ToolsManager.Instance.PlayBgAudio(0, false);
            if (!bo)
            {
                ToolsManager.Instance.SwitchBgAudio(false);//关闭
            }
        }

        private void __OnClick()
        {
            ToolsManager.Instance.PlayAudio(0, false);
            // Hiding is done through UIManager by type, not through this panel's own
            // DestroyMyself.
            UIManager.Instance.HidePanel<PanelSetting>();
        }
        protected override void _RemoveAtAll()
        {
        }
    }
}
