/*
 * A failure panel loaded from Panel/PanelFail. On init it finds its two buttons, opens an ad and
 * schedules __RestartGame after a delay of 2 through ToolsManager.DelayCall. The restart button
 * runs the same method at once, and the back button hides the panel, shows PanelGame and restarts
 * the game.
 */
using UnityEngine;
using UnityEngine.UI;

namespace proSmallPusher
{
public class PanelFail : BasePanel
{
    public PanelFail()
    {
        ABpath("Panel/PanelFail");
    }

    Button m_btnBack;
    Button m_btnRestart;

    protected override void _OnInit()
    {
        m_btnBack = m_myTran.Find("btnBack").GetComponent<Button>();
        m_btnRestart = m_myTran.Find("btnRestart").GetComponent<Button>();

        ToolsManager.Instance.DelayCall(2, __RestartGame);

        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[(int)AD.Out_End]);
    }

    protected override void _AddEvent()
    {
        base._AddEvent();
        m_btnRestart.onClick.AddListener(__RestartGame);
        m_btnBack.onClick.AddListener(__BackHome);
    }

    void __RestartGame()
    {
        // The delayed call and the restart button share this method. The check skips the restart
        // whenever UIManager returns no PanelFail.
        if (UIManager.Instance.GetPanel<PanelFail>() != null)
        {
            ToolsManager.Instance.PlayAudio(0, false);
            UIManager.Instance.HidePanel<PanelFail>();
            UIManager.Instance.ShowPanel<PanelGame>(panelLevel.Normal);

            Singleton<HB_DataManager>.Instance.UpdateVedioData();
            MainManager.Instance.RestartGame();
        }
    }

    void __BackHome()
    {
        ToolsManager.Instance.PlayAudio(0, false);

        UIManager.Instance.HidePanel<PanelFail>();
        UIManager.Instance.ShowPanel<PanelGame>(panelLevel.Normal);

        MainManager.Instance.RestartGame();
    }

   

    protected override void _RemoveAtAll()
    {
    }
}
}
