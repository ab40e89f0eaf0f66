/*
 * Tracks holes on the board and sinks boxes into them. Init creates the list, so it must run
 * before AddTran registers holes. CheckInSide matches a box to the first hole at the same x and z
 * that still has depth, and tweens the box down into it. When the tween finishes, it asks
 * MainManager to check for a win, shows effects and updates task data.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace proSmallPusher
{
    //完成判定相关
    public class HoleHandle
    {
        private List<SomeHoleHandle> m_listHole;
        public void Init()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void CheckInSide(BoxHandle tran)
        {
            __CheckInSide(tran);
        }

        public void AddTran(Transform tran,HoleType type)
        {
            _AddTran(tran,type);
        }
        private void __Init()
        {
            m_listHole = new List<SomeHoleHandle>();
            __AddEvent();
        }

        private void __AddEvent()
        {

        }
        /// <summary>
        /// Rounds the hole's local position to whole units before storing it, so the exact x and z
        /// match in __CheckInSide can line up with grid positions.
        /// </summary>
        private void _AddTran(Transform tran,HoleType type)
        {
            if (tran!=null)
            {
                __PosFixed(tran);
                SomeHoleHandle hole = new SomeHoleHandle();
                hole.m_tran = tran;
                hole.m_type = type;
                hole.m_Depth = __GetDepthNum(type);
                m_listHole.Add(hole);
            }
        }
        private void __CheckInSide(BoxHandle box)
        {
            if (m_listHole!=null&&m_listHole.Count>0)
            {
                for (int i = 0; i < m_listHole.Count; ++i)
                {
                    // The x and z comparison is exact. Only an active box and a hole with depth
                    // left qualify, and the return below means at most one hole takes the box per
                    // call.
                    if(m_listHole[i].m_tran.position.x == box.m_tran.position.x &&m_listHole[i].m_tran.position.z == box.m_tran.position.z && m_listHole[i].m_Depth > 0 && box.m_activity)
                    {
                        Vector3 pos = box.m_tran.position;
                        // Each box lands one layer higher than the previous one. For a depth-3
                        // hole, y goes to -1.8, then -1.2, then -0.6; after that the depth is 0
                        // and the hole accepts no more boxes.
                        pos.y = -m_listHole[i].m_Depth*0.6f;
                        m_listHole[i].m_Depth--;
                        // Deactivating the box first keeps later calls from sinking it again while
                        // it moves. Any running tween is paused so that only the new tween moves
                        // it.
                        box.m_activity = false;
                        ToolsManager.Instance.PlayAudio(2, false);
                        if (box.m_tw!=null)
                        {
                            box.m_tw.Pause();
                        }
                        Tweener tw = box.m_tran.DOMove(pos, CommonHandle.inHoleTime).OnComplete(() => {
                            MainManager.Instance.CheckBoxWin();
                            Vector3 efPos = box.m_tran.position;
                            efPos.y = 0;
                            ToolsManager.Instance.ShowEffect("yan", efPos, Vector3.zero, 3f);
                            ToolsManager.Instance.ShowEffect("caidai_normal", efPos, Vector3.zero, 3f);

                            Singleton<HB_DataManager>.Instance.UpdateDailyTaskData(DailyTaskType.PushBoxIntoHole.ToInt());
                            Singleton<HB_DataManager>.Instance.UpdateWithdrawTaskDate(WithdrawTaskDateType.PushBoxIntoHole);//推入第一个箱子
                        });
                        box.m_tw = tw;

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Depth is the number of boxes the hole can take; a type not listed falls back to 1.
        /// </summary>
        private int __GetDepthNum(HoleType type)
        {
            switch (type)
            {
                case HoleType.one: return 1;
                case HoleType.two: return 2;
                case HoleType.three: return 3;
            }
            return 1;
        }
        private void __PosFixed(Transform tran)
        {
            if (tran!=null)
            {

                //校正3D位置
                Vector3 pos = tran.localPosition;
                pos = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
                tran.localPosition = pos;
            }
        }
        private void __RemoveAtAll()
        {
            m_listHole = null;
        }
    }
  
    public class SomeHoleHandle
    {
        public Transform m_tran;
        public HoleType m_type;
        public int m_Depth;//夹层


    }
}
