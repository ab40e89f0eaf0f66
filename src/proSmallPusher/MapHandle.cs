/*
 * Builds and runs one loaded map. SetMap loads a map prefab by level, randomises its colours, then
 * sorts its direct children by tag: pushers and producers get handler objects, and boxes, holes
 * and bands go to their managers. Clicks are passed to every pusher, every producer and the
 * FlyRedHandle, while box pushing and box queries go straight to the CubeBoxHandle. The win and
 * fail checks combine producer stock, pusher state and box state. The push and box methods only
 * work after SetMap has built the managers, and RemoveAtAll clears those managers again.
 */
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace proSmallPusher
{
    public class MapHandle
    {
        MainMono Com;
        GameObject m_objMap;//地图
        Transform m_tranGround;//地板
        List<PushBase> m_listPush;//推方块的
        List<ProductionHandle> m_listPro;//生产推的

        CubeBoxHandle m_BoxHandle;//方块管理
        HoleHandle m_HoleHandle;//坑管理

        TransmissionBandHandle m_BandHandle;//传送带管理
        MapColorMono colorMono;

        FlyRedHandle flyRed;
        #region 初始化
        public void SetCom(MainMono com)
        {
            Com = com;
        }
        public void Init()
        {
            __Init();
        }
        #endregion
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        #region 地图
        //设置传入整个关卡数
        //设置层层方块
        public void SetMap(int level)
        {
            __SetMap(level);
        }

        #endregion
        #region 点击
        public void OnClick(Transform tran)
        {
            __OnClick(tran);
        }
        #endregion


        #region 推方块
        /// <summary>
        /// 单个推
        /// </summary>
        /// <param name="v3"></param>
        public bool[] CanPushCheckSingle(Vector3 v3, bool[] side)
        {
            // Box queries and moves depend on m_BoxHandle, which exists only between SetMap and
            // RemoveAtAll.
            return m_BoxHandle.CanPushCheckSingle(v3, side);
        }
        public void PushSingle(Vector3 v3, bool[] side)
        {
            m_BoxHandle.PushSingle(v3, side);
        }
        public void PushDouble(Vector3 v3, bool[] side, bool rota)
        {
            m_BoxHandle.PushDouble(v3, side, rota);
        }
        #endregion

        #region 坑
        //检测是否到坑口
        public void CheckHoleInSide(BoxHandle tran)
        {
            m_HoleHandle.CheckInSide(tran);
        }
        //检测是否到传送带上
        public void CheckBandInSide(BoxHandle tran)
        {
            m_BandHandle.CheckInSide(tran);
        }
        #endregion
        //检测赢了
        public void CheckBoxWin()
        {
            m_BoxHandle.CheckBoxWin();
        }
        public void CheckBandWin()
        {
            __CheckBandWin();
        }

        //生产方块
        public void ProductionBox(Vector3 pos, bool[] side)
        {
            m_BoxHandle.ProductionBox(pos, side);
        }
        public void PushMove(BoxHandle cur, Face face, float time, Action action)
        {
            m_BoxHandle.PushMove(cur, face, time, action);
        }

        //判断是否失败
        public void CheckFail()
        {
            __CheckFail();
        }
        /// <summary>
        /// 检测这一面是否有其他方块
        /// </summary>
        /// <param name="face"></param>
        /// <returns>true 有方块</returns>
        public bool CheckSideHasBox(Vector3 V3, Face face)
        {
            return m_BoxHandle.CheckSideHasBox(V3, face);
        }
        public bool CheckHasInBand()
        {
            return m_BoxHandle.CheckHasInBand();
        }
        public bool CheckHasActivity()
        {
            return m_BoxHandle.CheckHasActivity();
        }

        public void BeginnerGuidance()
        {
            __BeginnerGuidance();
        }
        #region 内部实现
        private void __Init()
        {
            __AddEvent();
        }
        private void __SetMap(int level)
        {
            // The map is marked as running before anything is built, so __OnClick accepts clicks
            // once the map is ready.
            MainManager.Instance.MapState = GameState.Runtime;
            // Any previous map and its FlyRedHandle objects are cleared first, so SetMap can be
            // called again without RemoveAtAll.
            if (m_objMap != null)
            {
                ToolsManager.Instance.DestroyObj(m_objMap);
            }

            if (flyRed != null)
            {
                flyRed.RemoveAtAll();
            }
            // Saved levels above 199 cycle back into a middle range: level % 100 + 49 gives 49 to
            // 148, so 200 becomes 49 and 345 becomes 94.
            if (level > 199)
            {
                level = level % 100 + 49;
            }
            // Prefab names start at 1, so level 0 loads Map/Map1 and a remapped 200 loads
            // Map/Map50. The prefab must exist and carry a MapColorMono, since the next lines use
            // both without checks.
            level += 1;
            m_objMap = ToolsManager.Instance.ResourcesLoad("Map/Map" + level);
            colorMono = m_objMap.GetComponent<MapColorMono>();
            // Colours are picked before __MapHandle runs, because __ComponentHandle reads
            // PushHandle and Production when it wraps pushers and producers.
            colorMono.SetColorType();

            __MapHandle(m_objMap.transform);
            // The camera is set only after SetColorType, which may have replaced CameraPos.
            ToolsManager.Instance.SetMandatoryCamera(colorMono.CameraPos);
            UIManager.Instance.UpdateGameLevel();
        }




        private void __MapHandle(Transform trans)
        {
            // Every map gets fresh lists and managers, so nothing from the previous map stays
            // registered.
            m_listPush = new List<PushBase>();
            m_listPro = new List<ProductionHandle>();

            m_BoxHandle = new CubeBoxHandle();
            m_BoxHandle.Init();
            m_BoxHandle.SetMap(trans);

            m_HoleHandle = new HoleHandle();
            m_HoleHandle.Init();


            m_BandHandle = new TransmissionBandHandle();
            m_BandHandle.Init();


            flyRed = new FlyRedHandle();
            flyRed.Init();
            // Enumerating a Transform visits only its direct children, so objects nested deeper in
            // the prefab are not sorted by tag.
            foreach (Transform item in trans)
            {
                __ComponentHandle(item);
            }
        }

        private void __BeginnerGuidance()
        {
            // The hand hint shows only while the saved level is 0, and it points at the first
            // pusher registered from the map; any other level hides it.
            if (PlayerPrefs.GetInt("CurLevel") == 0)
            {
                if (m_listPush != null && m_listPush.Count > 0)
                {
                    UIManager.Instance.ShowHand(m_listPush[0].GetTran());
                }
            }
            else
            {
                UIManager.Instance.HideHand();
            }
        }
        private void __ComponentHandle(Transform tran)
        {
            // Children are sorted by tag alone, and objects with an unknown tag are ignored.
            // Pushers and producers are also registered as fixed transforms in the box manager,
            // while plain CubeBox objects are not.
            string tag = tran.tag;
            switch (tag)
            {
                case "Ground":
                    m_tranGround = tran;
                    break;
                case "SinglePush":
                    SinglePushHandle s = new SinglePushHandle();
                    s.SetTran(tran);
                    s.SetColor(colorMono.PushHandle);
                    m_listPush.Add(s);
                    m_BoxHandle.AddFixedTran(tran);
                    break;
                case "DoublePush":
                    DoublePushHandle d = new DoublePushHandle();
                    d.SetTran(tran);
                    d.SetColor(colorMono.PushHandle);
                    m_listPush.Add(d);
                    m_BoxHandle.AddFixedTran(tran);
                    break;
                case "CubeBox":
                    m_BoxHandle.AddTran(tran);
                    break;
                // The hole tag decides which HoleType is passed to the hole manager.
                case "Hole1pit":
                    m_HoleHandle.AddTran(tran, HoleType.one);
                    break;
                case "Hole2pit":
                    m_HoleHandle.AddTran(tran, HoleType.two);
                    break;
                case "Hole3pit":
                    m_HoleHandle.AddTran(tran, HoleType.three);
                    break;
                case "Production":
                    ProductionHandle p = new ProductionHandle();
                    p.SetTran(tran, colorMono.Production);
                    m_listPro.Add(p);
                    m_BoxHandle.AddFixedTran(tran);
                    break;
                case "Band":
                    m_BandHandle.AddTran(tran);
                    break;
                default:
                    break;


            }




        }


        private void __OnClick(Transform tran)
        {
            if (MainManager.Instance.MapState == GameState.Wating)
            {
                return;
            }
            // The clicked transform goes to every pusher, then every producer, then flyRed, with
            // no early stop, so more than one of them can react to the same click.
            if (m_listPush != null && m_listPush.Count > 0)
            {
                for (int i = 0; i < m_listPush.Count; i++)
                {
                    m_listPush[i].OnClick(tran);
                }
            }
            if (m_listPro != null && m_listPro.Count > 0)
            {
                for (int i = 0; i < m_listPro.Count; i++)
                {
                    m_listPro[i].OnClick(tran);
                }
            }
            if (flyRed != null)
            {
                flyRed.OnClick(tran);
            }
        }




        private void __AddEvent()
        {

        }
        private void __CheckBandWin()
        {
            // The band win fires only when no producer has stock left (m_intNum above 0). A map
            // with no producers wins as soon as this runs.
            if (m_listPro != null && m_listPro.Count > 0)
            {
                for (int i = 0; i < m_listPro.Count; i++)
                {
                    if (m_listPro[i].m_intNum > 0)
                    {
                        return;
                    }
                }
            }
            MainManager.Instance.WinHandle();
        }
        /// <summary>
        /// Each early return means the level is still playable or won; failure is declared only when
        /// a box is still active, no box is on a band, no producer has stock, and every pusher
        /// reports that it cannot move.
        /// </summary>
        private void __CheckFail()
        {
            if (!MainManager.Instance.CheckHasActivity())
            {
                return;
            }
            if (MainManager.Instance.CheckHasInBand())
            {
                return;
            }
            if (m_listPro != null && m_listPro.Count > 0)
            {
                for (int i = 0; i < m_listPro.Count; i++)
                {
                    if (m_listPro[i].m_intNum > 0)
                    {
                        return;
                    }
                }
            }

            // Empty or missing producer and pusher lists skip their loops, so on a map without
            // producers or pushers the earlier checks decide alone.
            if (m_listPush != null && m_listPush.Count > 0)
            {
                for (int i = 0; i < m_listPush.Count; i++)
                {
                    if (m_listPush[i].CheckFail())
                    {
                        return;
                    }
                }
            }
            MainManager.Instance.FailHandle();
        }
        private void __RemoveAtAll()
        {
            // Releases the map and its managers. Until SetMap runs again, the push and box methods
            // have no CubeBoxHandle to call.
            ToolsManager.Instance.DestroyObj(m_objMap);
            m_objMap = null;
            m_tranGround = null;
            m_listPush = null;
            // Each manager clears its own objects before its reference is dropped.
            m_BoxHandle.RemoveAtAll();
            m_BoxHandle = null;
            m_HoleHandle.RemoveAtAll();
            m_HoleHandle = null;
            flyRed.RemoveAtAll();
            flyRed = null;
        }
        #endregion
    }
}
