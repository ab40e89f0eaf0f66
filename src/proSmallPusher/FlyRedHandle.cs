/*
 * Spawns a clickable object that flies across the camera's view on a loop; when tapped, it is
 * removed and the red envelope panel opens with an amount from HB_DataManager. Init loads the
 * object and starts the first flight after 3 seconds. Each later flight starts 10 seconds after
 * the previous one ends, until a tap sets m_OnShow and stops further flights.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace proSmallPusher
{
    //飞红包
    public class FlyRedHandle
    {
        private MainMono Com;

        private GameObject m_objRed;
        /// <summary>
        /// Set once the object is tapped; __BeginFly does nothing and schedules nothing more while
        /// it is true.
        /// </summary>
        private bool m_OnShow;
        public void SetCom(MainMono com)
        {
            Com = com;
        }
        public void Init()
        {
            __Init();
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void OnClick(Transform tran)
        {
            __OnClick(tran);
        }

        private void __Init()
        {
            __AddEvent();
            Vector3 cameraPos = ToolsManager.Instance.GetCameraPos();
            // The start point has a fixed x of -5, with y and z offset from the camera; __BeginFly
            // recomputes the same point before every flight.
            cameraPos = new Vector3(-5, cameraPos.y - 23, cameraPos.z + 11);
            m_objRed = ToolsManager.Instance.ResourcesLoad("Game/hongbao",cameraPos,Quaternion.Euler(268,180,0));
            m_objRed.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
            m_OnShow = false;
            ToolsManager.Instance.DelayCall(3, () => {
                __BeginFly();
            });
        }
        private void __OnClick(Transform tran)
        {
            if (tran!=null&&m_objRed!=null&&tran==m_objRed.transform)
            {
                m_OnShow = true;
                ToolsManager.Instance.DestroyObj(m_objRed);
                // PlayerPrefs.GetInt returns 0 when the key is absent, so the first three taps
                // (stored 0, 1, 2) always give the triple amount and store 1, 2, 3. Later taps go
                // to the random roll.
                int count = PlayerPrefs.GetInt("ThreeRed");
                if (count<3)
                {
                    count++;
                    PlayerPrefs.SetInt("ThreeRed", count);
                    UIManager.Instance.ShowPanel<PanelRedEnvelope>();
                    UIManager.Instance.SetRedEnvelopeCur(Singleton<HB_DataManager>.Instance.GetTripleAmount(),true);
                }
                else
                {
                    __GetRandomRed();
                }
            }
        }
        private void __GetRandomRed()
        {
            // A rate below 30 out of 0 to 100, roughly 30 percent of rolls, shows the triple
            // amount with true; the rest show the normal amount with false.
            float rate = UnityEngine.Random.Range(0f, 100f);
            if (rate<30)
            {
                //出三倍
                UIManager.Instance.ShowPanel<PanelRedEnvelope>();
                UIManager.Instance.SetRedEnvelopeCur(Singleton<HB_DataManager>.Instance.GetTripleAmount(), true);
            }
            else
            {
                //不出
                UIManager.Instance.ShowPanel<PanelRedEnvelope>();
                UIManager.Instance.SetRedEnvelopeCur(Singleton<HB_DataManager>.Instance.GetRedEnvelopeAmount(),false);
            }
        }

        private void __BeginFly()
        {
            if (m_objRed!=null&&!m_OnShow)
            {
                Vector3 cameraPos = ToolsManager.Instance.GetCameraPos();
                cameraPos = new Vector3(-5, cameraPos.y - 23, cameraPos.z + 11);
                m_objRed.transform.position = cameraPos;
                Vector3 tarPos = cameraPos;
                tarPos.x = 5;
                // Tweens x from -5 to 5 over 8 seconds, then waits 10 seconds and calls itself,
                // which resets the start point and checks the guard again.
                m_objRed.transform.DOMove(tarPos, 8).OnComplete(() => {
                    ToolsManager.Instance.DelayCall(10, __BeginFly);
                });
            }
        }

        private void __AddEvent()
        {

        }
        private void __RemoveAtAll()
        {
            ToolsManager.Instance.DestroyObj(m_objRed);
        }

    }
}
