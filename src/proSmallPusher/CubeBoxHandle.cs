/*
 * Keeps two lists of crates on a unit grid, one of movable crates and one of fixed blocks, and
 * slides movable crates one cell at a time with DOTween when a one- or two-cell pusher acts on its
 * four sides. Init must run first, because it creates the lists that the other methods read. A
 * caller can ask CanPushCheckSingle which sides are free, then call PushSingle or PushDouble,
 * which hand each touching crate to __PushMove; that method tweens the crate and recursively
 * pushes any crate already standing in the target cell. Each finished push tween reports back to
 * MainManager for hole, band and fail checks, and CheckBoxWin asks it for the win check once no
 * crate is active.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace proSmallPusher
{
    /// <summary>
    /// Side arrays here always hold four flags in the order up (+z), low (-z), left (-x), right
    /// (+x), and every method that takes one ignores an array whose length is not four.
    /// </summary>
    public class CubeBoxHandle
    {
        public void Init()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public BoxHandle AddTran(Transform tran)
        {
            return __AddTran(tran);
        }

        public BoxHandle AddFixedTran(Transform tran)
        {
            return __AddFixedTran(tran);
        }

        /// <summary>
        /// Returns one flag per side: true only where that side was requested and the line of
        /// crates beyond it can move. Returns null when side is not a four-element array.
        /// </summary>
        public bool[] CanPushCheckSingle(Vector3 v3, bool[] side)
        {
            return __CanPushCheckSingle(v3, side);
        }

        public void PushSingle(Vector3 v3, bool[] side)
        {
            __PushSingle(v3, side);
        }

        public void PushDouble(Vector3 v3, bool[] side, bool rota)
        {
            __PushDouble(v3, side, rota);
        }

        public void CheckBoxWin()
        {
            __CheckWin();
        }


        public void ProductionBox(Vector3 pos, bool[] side)
        {
            __ProductionBox(pos, side);
        }

        /// <summary>
        /// Must be set before ProductionBox, which does nothing while the map is null; it becomes
        /// the parent of every spawned crate.
        /// </summary>
        public void SetMap(Transform map)
        {
            m_tranMap = map;
        }

        /// <summary>
        /// Lets a caller attach an action, which runs after the crate lands and before the fail
        /// check.
        /// </summary>
        public void PushMove(BoxHandle cur, Face face, float time, Action action)
        {
            __PushMove(cur, face, time, action);
        }

        /// <summary>
        /// Looks for any crate, active or not, strictly less than two units away on that side;
        /// fixed blocks are not counted.
        /// </summary>
        public bool CheckSideHasBox(Vector3 V3, Face face)
        {
            return __CheckSideHasBox(V3, face, 2);
        }

        public bool CheckHasInBand()
        {
            return __CheckHasInBand();
        }

        public bool CheckHasActivity()
        {
            return __CheckIsActivity();
        }



        private void __Init()
        {
            m_listBox = new List<BoxHandle>();
            m_listFixedBox = new List<BoxHandle>();
            __AddEvent();
        }

        private void __AddEvent()
        {

        }

        /// <summary>
        /// Snaps the local position to the nearest whole unit on each axis, e.g. (2.49, 0, -0.51)
        /// becomes (2, 0, -1). The push code later compares world positions by exact equality, so
        /// crates need whole-number coordinates to be matched.
        /// </summary>
        private void __PosFixed(Transform tran)
        {
            if (tran != null)
            {
                Vector3 pos = tran.localPosition;
                pos = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
                tran.localPosition = pos;
            }
        }

        /// <summary>
        /// For each flagged side, spawns a crate just off v3 toward that side and slides it into
        /// the adjacent cell; e.g. side[3] with v3 (4,0,2) targets (5,0,2). Nothing happens unless
        /// both the map and the crate list exist.
        /// </summary>
        private void __ProductionBox(Vector3 v3, bool[] side)
        {
            if(side != null && side.Length == 4 && m_listBox != null && m_tranMap != null)
            {
                if (side[0])
                {
                    Vector3 pos = v3;
                    pos.z++;
                    __CreateBox(v3 + new Vector3(0, 0.014f, 0.2f), pos, new Vector3(0.63f, 0.76f, 0.63f),CommonHandle.pushTime);
                }
                if (side[1])
                {
                    Vector3 pos = v3;
                    pos.z--;
                    __CreateBox(v3 + new Vector3(0, 0.014f, -0.23f), pos, new Vector3(0.63f, 0.76f, 0.63f), CommonHandle.pushTime);
                }
                if (side[2])
                {
                    Vector3 pos = v3;
                    pos.x--;
                    __CreateBox(v3 + new Vector3(-0.2f, 0.014f, 0), pos, new Vector3(0.63f, 0.76f, 0.63f), CommonHandle.pushTime);
                }
                if (side[3])
                {
                    Vector3 pos = v3;
                    pos.x++;
                    __CreateBox(v3 + new Vector3(0.2f, 0.014f, 0), pos, new Vector3(0.63f, 0.76f, 0.63f), CommonHandle.pushTime);
                }
            }
        }

        private void __CreateBox(Vector3 start,Vector3 end,Vector3 scale,float time = 1)
        {
            // The crate starts at the given reduced scale and only reaches full size at the end of
            // the bounce below.
            Transform tran = ToolsManager.Instance.ResourcesLoad("Tools/CubeBox", start, Quaternion.Euler(Vector3.zero), m_tranMap).transform;
            tran.localScale = scale;
            // The crate joins m_listBox only after the move and both scale steps, that is after
            // time plus 0.15 s, so pushes, win checks and side checks made in between do not see
            // it. AddTran then rounds its position before MainManager's band and hole checks run.
            tran.DOMove(end, time).OnComplete(() => 
            {
                tran.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).OnComplete(()=> 
                {
                    tran.DOScale(Vector3.one, 0.05f).OnComplete(() => 
                    {
                        BoxHandle cube = AddTran(tran);
                        if (cube != null)
                        {
                            MainManager.Instance.CheckBandInSide(cube);
                            MainManager.Instance.CheckHoleInSide(cube);
                        }
                    });
                });
            });
        }

        private bool __CheckHasInBand()
        {
            if(m_listBox != null && m_listBox.Count > 0)
            {
                for (int i = 0; i < m_listBox.Count; i ++)
                {
                    if (m_listBox[i].m_inBand)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool __CheckIsActivity()
        {
            if (m_listBox != null && m_listBox.Count > 0)
            {
                for (int i = 0; i < m_listBox.Count; i++)
                {
                    if (m_listBox[i].m_activity)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Registers a movable crate: rounds its position, marks it active and returns the new
        /// handle, or returns null for a null transform. The list must already exist, so Init has
        /// to have run, and must run again after RemoveAtAll.
        /// </summary>
        private BoxHandle __AddTran(Transform tran)
        {
            if(tran != null)
            {
                __PosFixed(tran);
                BoxHandle curbox = new BoxHandle();
                curbox.m_tran = tran;
                curbox.m_activity = true;
                m_listBox.Add(curbox);
                return curbox;
            }
            return null;
        }

        /// <summary>
        /// Same as AddTran but adds to the fixed list, which only __CheckInFixed reads; the
        /// activity flag is set but never consulted for fixed blocks.
        /// </summary>
        private BoxHandle __AddFixedTran(Transform tran)
        {
            if (tran != null)
            {
                __PosFixed(tran);
                BoxHandle curbox = new BoxHandle();
                curbox.m_tran = tran;
                curbox.m_activity = true;
                m_listFixedBox.Add(curbox);
                return curbox;
            }
            return null;
        }

        /// <summary>
        /// A requested side passes only when both the chain of movable crates and the fixed blocks
        /// next to v3 allow it; sides that were not requested stay false.
        /// </summary>
        private bool[] __CanPushCheckSingle(Vector3 v3, bool[] side)
        {
            if(side != null && side.Length == 4)
            {
                bool[] canSide = new bool[4];
                if (side[0])
                {
                    // Example: v3 (0,0,0) asking up, with a free crate at (0,0,1) and a fixed
                    // block at (0,0,2). The band check reaches the crate and recurses from
                    // (0,0,1), where the fixed check finds the block at z 2 (between 1 and 3), so
                    // side 0 becomes false.
                    canSide[0] = __CheckInBand(v3, Face.Up,2) && __CheckInFixed(v3, Face.Up,2);
                }
                if (side[1])
                {
                    canSide[1] = __CheckInBand(v3, Face.Low,2) && __CheckInFixed(v3, Face.Low, 2);
                }
                if (side[2])
                {
                    canSide[2] = __CheckInBand(v3, Face.Left,2) && __CheckInFixed(v3, Face.Left, 2);
                }
                if (side[3])
                {
                    canSide[3] = __CheckInBand(v3, Face.Right,2) && __CheckInFixed(v3, Face.Right, 2);
                }
                return canSide;
            }
            return null;
        }

        /// <summary>
        /// A crate counts when it lies within one unit across (same row or column) and strictly
        /// between v3 and v3 plus dis along the face. With v3 z 0 and dis 2, a crate at z 1 counts
        /// but one at z 2 does not. The first match returns, and the activity and band flags are
        /// ignored.
        /// </summary>
        private bool __CheckSideHasBox(Vector3 v3,Face face, float dis = 2)
        {
            if(m_listBox != null && m_listBox.Count > 0)
            {
                for (int i = 0; i < m_listBox.Count; i++)
                {
                    Vector3 pos = m_listBox[i].m_tran.position;

                    if (face == Face.Up && Mathf.Abs(pos.x- v3.x) < 1)
                    {
                        if (pos.z > v3.z && pos.z < v3.z + dis)
                        {
                            return true;
                        }
                    }
                    else if (face == Face.Low && Mathf.Abs(pos.x - v3.x) < 1)
                    {
                        if (pos.z < v3.z && pos.z > v3.z - dis)
                        {
                            return true;
                        }
                    }
                    else if (face == Face.Left && Mathf.Abs(pos.z - v3.z) < 1)
                    {                        
                        if (pos.x < v3.x && pos.x > v3.x - dis)
                        {
                            return true;
                        }
                    }                   
                    else if (face == Face.Right && Mathf.Abs(pos.z - v3.z) < 1 && pos.x > v3.x && pos.x < v3.x + dis)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the line of active crates in the face direction, and the first matching active
        /// crate in list order decides the result. A crate in a band blocks the push. A free crate
        /// passes only if the crates beyond it, searched again with the default dis of 2, and the
        /// fixed blocks beyond it also allow the move. With no active crate in range the line is
        /// clear and the result is true, so recursion depth grows with the number of crates lined
        /// up.
        /// </summary>
        private bool __CheckInBand(Vector3 v3, Face face , float dis = 2)
        {
            if (m_listBox != null && m_listBox.Count > 0)
            {
                for (int i = 0; i < m_listBox.Count; i++)
                {
                    Vector3 pos = m_listBox[i].m_tran.position;
                    if (m_listBox[i].m_activity)
                    {
                        if (face == Face.Up && Mathf.Abs(pos.x - v3.x) < 1)
                        {
                            if (pos.z > v3.z && pos.z < v3.z + dis)
                            {
                                if (m_listBox[i].m_inBand)
                                {
                                    return false;
                                }
                                else
                                {
                                    return __CheckInBand(pos, face) && __CheckInFixed(pos, face);
                                }
                            }
                        }
                        else if (face == Face.Low && Mathf.Abs(pos.x - v3.x) < 1)
                        {
                            if (pos.z < v3.z && pos.z > v3.z - dis)
                            {
                                if (m_listBox[i].m_inBand)
                                {
                                    return false;
                                }
                                else
                                {
                                    return __CheckInBand(pos, face) && __CheckInFixed(pos, face);
                                }
                            }
                        }
                        else if (face == Face.Left && Mathf.Abs(pos.z - v3.z) < 1)
                        {
                            if (pos.x < v3.x && pos.x > v3.x - dis)
                            {
                                if (m_listBox[i].m_inBand)
                                {
                                    return false;
                                }
                                else
                                {
                                    return __CheckInBand(pos, face) && __CheckInFixed(pos, face);
                                }
                            }
                        }
                        else if (face == Face.Right && Mathf.Abs(pos.z - v3.z) < 1)
                        {
                            if (pos.x > v3.x && pos.x < v3.x + dis)
                            {
                                if (m_listBox[i].m_inBand)
                                {
                                    return false;
                                }
                                else
                                {
                                    return __CheckInBand(pos, face) && __CheckInFixed(pos, face);
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false as soon as any fixed block lies within dis ahead of v3 in the same row or
        /// column, using the same strict bounds as __CheckSideHasBox; returns true when the fixed
        /// list is empty.
        /// </summary>
        private bool __CheckInFixed(Vector3 v3, Face face, float dis = 2)
        {
            if (m_listFixedBox != null && m_listFixedBox.Count > 0)
            {
                for (int i = 0; i < m_listFixedBox.Count; i++)
                {
                    Vector3 pos = m_listFixedBox[i].m_tran.position;

                    if (face == Face.Up && Mathf.Abs(pos.x - v3.x) < 1)
                    {
                        if (pos.z > v3.z && pos.z < v3.z + dis)
                        {
                            return false;
                        }
                    }
                    else if (face == Face.Low && Mathf.Abs(pos.x - v3.x) < 1)
                    {
                        if (pos.z < v3.z && pos.z > v3.z - dis)
                        {
                            return false;
                        }
                    }
                    else if (face == Face.Left && Mathf.Abs(pos.z - v3.z) < 1)
                    {
                        if (pos.x < v3.x && pos.x > v3.x - dis)
                        {
                            return false;
                        }
                    }
                    else if (face == Face.Right && Mathf.Abs(pos.z - v3.z) < 1 && pos.x > v3.x && pos.x < v3.x + dis)
                    {
                        return false;
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Pushes the active crates that directly touch a one-cell pusher at v3. For up and low a
        /// crate must share x exactly and sit one unit away in z; for left and right it must share
        /// z. Matching uses exact float equality, so it relies on crates and v3 having whole-unit
        /// coordinates. Each match moves one cell over CommonHandle.pushTime.
        /// </summary>
        private void __PushSingle(Vector3 v3, bool[] side)
        {
            if (side != null && side.Length == 4 && m_listBox != null && m_listBox.Count > 0)
            {
                for (int i = 0; i < m_listBox.Count; i++)
                {
                    if (m_listBox[i].m_activity)
                    {
                        if (v3.x == m_listBox[i].m_tran.position.x)
                        {
                            if (side[0] && m_listBox[i].m_tran.position.z == v3.z + 1)
                            {
                                __PushMove(m_listBox[i], Face.Up, CommonHandle.pushTime);
                            }
                            if (side[1] && m_listBox[i].m_tran.position.z == v3.z - 1)
                            {
                                __PushMove(m_listBox[i], Face.Low, CommonHandle.pushTime);
                            }
                        }
                        else if (v3.z == m_listBox[i].m_tran.position.z)
                        {
                            if (side[2] && m_listBox[i].m_tran.position.x == v3.x - 1)
                            {
                                __PushMove(m_listBox[i], Face.Left, CommonHandle.pushTime);
                            }
                            if (side[3] && m_listBox[i].m_tran.position.x == v3.x + 1)
                            {
                                __PushMove(m_listBox[i], Face.Right, CommonHandle.pushTime);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a pusher two cells long. Unrotated, it covers x and x+1 at v3.z, so up and low
        /// push crates in front of either cell while right reaches x+2; e.g. v3 (3,0,5) with
        /// side[3] pushes a crate at (5,0,5). Rotated, it covers z and z-1, so left and right
        /// accept either row while low reaches z-2.
        /// </summary>
        private void __PushDouble(Vector3 v3, bool[] side,bool rota)
        {
            if (side != null && side.Length == 4 && m_listBox != null && m_listBox.Count > 0)
            {
                if (!rota)
                {
                    for (int i = 0; i < m_listBox.Count; i++)
                    {
                        if (m_listBox[i].m_activity)
                        {
                            if (v3.x == m_listBox[i].m_tran.position.x || v3.x == m_listBox[i].m_tran.position.x - 1)
                            {
                                if (side[0] && m_listBox[i].m_tran.position.z == v3.z + 1)
                                {
                                    __PushMove(m_listBox[i], Face.Up, CommonHandle.pushTime);
                                }
                                if (side[1] && m_listBox[i].m_tran.position.z == v3.z - 1)
                                {
                                    __PushMove(m_listBox[i], Face.Low, CommonHandle.pushTime);
                                }
                            }
                            else if (v3.z == m_listBox[i].m_tran.position.z)
                            {
                                if (side[2] && m_listBox[i].m_tran.position.x == v3.x - 1)
                                {
                                    __PushMove(m_listBox[i], Face.Left, CommonHandle.pushTime);
                                }
                                if (side[3] && m_listBox[i].m_tran.position.x == v3.x + 2)
                                {
                                    __PushMove(m_listBox[i], Face.Right, CommonHandle.pushTime);
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_listBox.Count; i++)
                    {
                        if (m_listBox[i].m_activity)
                        {
                            if (v3.x == m_listBox[i].m_tran.position.x)
                            {
                                if (side[0] && m_listBox[i].m_tran.position.z == v3.z + 1)
                                {
                                    __PushMove(m_listBox[i], Face.Up, CommonHandle.pushTime);
                                }
                                if (side[1] && m_listBox[i].m_tran.position.z == v3.z - 2)
                                {
                                    __PushMove(m_listBox[i], Face.Low, CommonHandle.pushTime);
                                }
                            }
                            else if (v3.z == m_listBox[i].m_tran.position.z || v3.z == m_listBox[i].m_tran.position.z + 1)
                            {
                                if (side[2] && m_listBox[i].m_tran.position.x == v3.x - 1)
                                {
                                    __PushMove(m_listBox[i], Face.Left, CommonHandle.pushTime);
                                }
                                if (side[3] && m_listBox[i].m_tran.position.x == v3.x + 1)
                                {
                                    __PushMove(m_listBox[i], Face.Right, CommonHandle.pushTime);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves cur one unit toward face with a linear tween, then deals with the crates in its
        /// way; inactive crates are ignored entirely. When the tween ends, the position is snapped
        /// exactly to the target, MainManager's hole and band checks run, then the optional action,
        /// then the fail check.
        /// </summary>
        private void __PushMove(BoxHandle cur, Face face, float time, Action action = null)
        {
            if (!cur.m_activity) { return; }
            // pos becomes the target cell, and the loop at the end compares every crate against
            // it.
            Vector3 pos = cur.m_tran.position;
            if (face == Face.Up)
            {
                pos.z++;
                // Any running slide is killed before the new tween replaces the handle, so two
                // tweens never drive the same crate at once.
                if(cur.m_tw != null)
                {
                    cur.m_tw.Kill();
                }

                cur.m_tw = cur.m_tran.DOMove(pos, time).OnComplete(()=> 
                {
                    cur.m_tran.position = pos;
                    MainManager.Instance.CheckHoleInSide(cur);
                    MainManager.Instance.CheckBandInSide(cur);
                    if(action != null)
                    {
                        action();
                    }
                    MainManager.Instance.CheckFail();
                }).SetEase(Ease.Linear);
            }
            else if (face == Face.Low)
            {
                pos.z--;
                if (cur.m_tw != null)
                {
                    cur.m_tw.Kill();
                }
                cur.m_tw = cur.m_tran.DOMove(pos, time).OnComplete(() =>
                {
                    cur.m_tran.position = pos;
                    MainManager.Instance.CheckHoleInSide(cur);
                    MainManager.Instance.CheckBandInSide(cur);
                    if (action != null)
                    {
                        action();
                    }
                    MainManager.Instance.CheckFail();
                }).SetEase(Ease.Linear);
            }
            else if (face == Face.Left)
            {
                pos.x--;
                if (cur.m_tw != null)
                {
                    cur.m_tw.Kill();
                }
                cur.m_tw = cur.m_tran.DOMove(pos, time).OnComplete(() =>
                {
                    cur.m_tran.position = pos;
                    MainManager.Instance.CheckHoleInSide(cur);
                    MainManager.Instance.CheckBandInSide(cur);
                    if (action != null)
                    {
                        action();
                    }
                    MainManager.Instance.CheckFail();
                }).SetEase(Ease.Linear);
            }
            else if (face == Face.Right)
            {
                pos.x++;
                if (cur.m_tw != null)
                {
                    cur.m_tw.Kill();
                }
                cur.m_tw = cur.m_tran.DOMove(pos, time).OnComplete(() =>
                {
                    cur.m_tran.position = pos;
                    MainManager.Instance.CheckHoleInSide(cur);
                    MainManager.Instance.CheckBandInSide(cur);
                    if (action != null)
                    {
                        action();
                    }
                    MainManager.Instance.CheckFail();
                }).SetEase(Ease.Linear);
            }

            // Chain pushing: any crate already exactly on the target cell is pushed the same way,
            // so a row of active crates at z 1, 2 and 3 pushed up all move one cell. Chained
            // pushes pass no action, so only the first crate runs the caller's callback. The loop
            // reads m_listBox without a null check, so it needs the list to exist.
            for (int i = 0; i < m_listBox.Count; i++)
            {
                if(m_listBox[i].m_tran.position == pos)
                {
                    __PushMove(m_listBox[i], face, time);
                }
                else if (Vector3.Distance(m_listBox[i].m_tran.position,pos) < 0.1f)
                {
                    BoxHandle item = m_listBox[i];
                    ToolsManager.Instance.DelayCall( 0.01f,()=> 
                    {
                        if (!item.m_inBand)
                        {
                            Vector3 s = item.m_tran.position;
                            s = new Vector3(Mathf.Round(s.x), Mathf.Round(s.y), Mathf.Round(s.z));
                            item.m_tran.position = s;
                            __PushMove(item, face, time);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Returns early while any crate is still active. Otherwise it asks MainManager for the
        /// band win check, which also happens when the list is empty or null.
        /// </summary>
        private void __CheckWin()
        {
            if (m_listBox != null && m_listBox.Count > 0)
            {
                for (int i = 0; i < m_listBox.Count; i++)
                {
                    if (m_listBox[i].m_activity)
                    {
                        return;
                    }
                }
            }
            MainManager.Instance.CheckBandWin();
        }

        /// <summary>
        /// Drops only the movable list; the fixed list and the map stay. Afterwards the guarded
        /// checks behave as if there were no crates and CheckBoxWin goes straight to the win check.
        /// Init must run again before crates are added or pushed.
        /// </summary>
        private void __RemoveAtAll()
        {
            m_listBox = null;
        }

        /// <summary>
        /// Movable crates: only these are spawned into, pushed and counted by the win, band and
        /// activity queries.
        /// </summary>
        private List<BoxHandle> m_listBox;
        /// <summary>
        /// Static obstacles that only block pushes through __CheckInFixed.
        /// </summary>
        private List<BoxHandle> m_listFixedBox;
        /// <summary>
        /// Parent for crates created by ProductionBox.
        /// </summary>
        private Transform m_tranMap;
    }

    /// <summary>
    /// Per-crate state shared between this class and the MainManager checks it passes crates to.
    /// </summary>
    public class BoxHandle
    {
        public Transform m_tran;
        /// <summary>
        /// Only active crates are pushed, counted in the chain walk of CanPushCheckSingle, or able
        /// to hold back the win check. Registration sets it true, and nothing in this class clears
        /// it.
        /// </summary>
        public bool m_activity;
        /// <summary>
        /// Nothing in this class sets it. A banded crate blocks CanPushCheckSingle and is skipped
        /// by the delayed near-target push, but an exact-cell chain push still moves it if it is
        /// active.
        /// </summary>
        public bool m_inBand;
        /// <summary>
        /// The tween currently moving the crate, kept so that a new push can kill it first.
        /// </summary>
        public Tweener m_tw;
    }
}
