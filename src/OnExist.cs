/*
 * Persistent singleton that opens an exit confirmation on the Android Back key, runs two endless
 * timers that change the shared HB_JsonData, and spawns coin images that fly to the game panel.
 * Start caches the data reference and must run before either timer reads it. Both coroutines live
 * as long as this object, which survives scene loads.
 */
using lygame;
/// <summary>
/// 监听按下Esc按钮 退出游戏
/// </summary>

using System.Collections;
using System.Collections.Generic;
using proSmallPusher;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;

public class OnExist : MonoSingleton<OnExist>
{
    int onLineTime;
    HB_JsonData data;
    void Start()
    {
        // Keeps this object, and so its running coroutines, alive across scene loads.
        DontDestroyOnLoad(this);
        data = Singleton<HB_DataManager>.Instance.data;
        StartCoroutine("UpdateTime");
        StartCoroutine("UpdateOnLineTime");
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnGameExit();
            }
        }
    }

    public void OnGameExit()
    {
        // Quits only when the callback reports that the player confirmed.
        lygame.LyGames.openExitGame(delegate (bool isConfirmExit)
        {
            if (isConfirmExit)
            {
                Application.Quit();
            }
        });
    }

    private IEnumerator UpdateTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(60);
            // Minutes are counted only while the box count is under 5, and onLineTime is never
            // reset, so from 0 boxes one is added after 4, 8, 12 and so on counted minutes. The
            // daily online-minutes task is updated every minute either way.
            if (data.freeCountByBox < 5)
            {
                onLineTime++;
                if (onLineTime % 4 == 0)
                {
                    data.freeCountByBox++;
                }
            }
            Singleton<HB_DataManager>.Instance.UpdateDailyTaskData(DailyTaskType.OnlineMinutes.ToInt());
        }
    }

    private IEnumerator UpdateOnLineTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            // Saves on every tick while counting down; the online red-envelope check runs each
            // second even after the counter reaches 0.
            if (data.onLineTimeByFreeHB > 0)
            {
                data.onLineTimeByFreeHB--;
                Singleton<HB_DataManager>.Instance.SaveByJson();
            }
            UIManager.Instance.CheckOnlineRedEnvelope();
        }
    }

    Vector3 __startPos;
    Vector3 endPos;
    public void InitImg(Vector3 startPos)
    {
        Debug.Log(startPos);
        __startPos = startPos;
        StartCoroutine("InitCoin");
    }
    private IEnumerator InitCoin()
    {
        List<Transform> coinsImg = new List<Transform>();
        // The bound is redrawn on each check, but any draw is from 8 to 12, so the loop always
        // makes between 8 and 12 coins.
        for (int i = 0; i < UnityEngine.Random.Range(8, 13); i++)
        {
            Transform coin = PoolManager.Pools["UIPool"].Spawn("hbImg");
            coinsImg.Add(coin);
            // Scatters each coin within 0.8 units of the start point, keeping its z.
            Vector2 v = Random.insideUnitCircle * 0.8f;

            coin.transform.position = new Vector3(__startPos.x + v.x, __startPos.y + v.y, __startPos.z);

            PanelGame panelGame = UIManager.Instance.GetPanel<PanelGame>();

            if (panelGame != null)
            {
                endPos = panelGame.hbImg.position;
            }

            coin.transform.DOMove(endPos, 1f).SetEase(Ease.InCirc).OnComplete(() =>
            {
                PoolManager.Pools["UIPool"].Despawn(coin);
            });
            // Staggers the coins at twenty per second.
            yield return new WaitForSeconds(1f / 20f);
        }
        yield break;
    }

    /// <summary>
    /// Empty, but required by the base class's abstract hooks.
    /// </summary>
    protected override void Init()
    {
    }

    protected override void UnInit()
    {
    }
}
