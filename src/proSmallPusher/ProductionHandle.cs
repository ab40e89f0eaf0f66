/*
 * Runs a generator tile with a numbered button. The number, read from the ProductionMono on the
 * object, counts how many pushes remain. On a click that is not locked and has a count above zero,
 * it asks MainManager whether the tile can push toward its active arms. On success it pushes,
 * produces a box, decrements the count, redraws the digit and slides the active arms out. SetTran
 * must run before OnClick, because it caches the transform, children and button material.
 */
using DG.Tweening;
using UnityEngine;

namespace proSmallPusher
{
    //生成器
    public class ProductionHandle
    {
        /// <summary>
        /// Remaining uses: starts from ProductionMono.Num and drops by one for each successful
        /// push.
        /// </summary>
        public int m_intNum;
        //3D物体相关
        private Transform m_tran;
        private Transform m_tranOnClick;
        private GameObject m_objUp;
        private GameObject m_objLow;
        private GameObject m_objLeft;
        private GameObject m_objRight;
        private ProductionMono m_NumMono;
        private Material m_btnMat;

        private ColorType m_colorType;
        //倒计时锁
        private bool m_isTimeLock;

        public void SetTran(Transform tran,ColorType type)
        {
            __SetTran(tran,type);
        }

        public void OnClick(Transform tran)
        {
            __OnClick(tran);
        }
        private void __SetTran(Transform tran, ColorType type)
        {
            if (tran!=null)
            {
                m_tran = tran;
                __PosFixed(tran);
                m_NumMono = m_tran.GetComponent<ProductionMono>();
                m_intNum = m_NumMono.Num;
                m_tranOnClick = m_tran.Find("OnClick").transform;
                m_objUp = m_tran.Find("Up").gameObject;
                m_objLow = m_tran.Find("Low").gameObject;
                m_objLeft = m_tran.Find("Left").gameObject;
                m_objRight = m_tran.Find("Right").gameObject;
                m_colorType = type;
                m_btnMat = m_tranOnClick.Find("Model/Model").GetComponent<MeshRenderer>().material;
                __CountBtnNum(m_intNum);
            }
        }

        /// <summary>
        /// Builds the texture name from a color prefix and the digit, e.g. Green with 3 gives
        /// ButtonNum/g-3. Only 0 through 9 are drawn; a larger count, a color without a prefix or a
        /// missing material leaves the current texture unchanged.
        /// </summary>
        private void __CountBtnNum(int num)
        {
            string name = "";
            switch (m_colorType)
            {
                case ColorType.Green: name = "g-"; break;
                case ColorType.Orange: name = "o-"; break;
                case ColorType.PaleBlue: name = "b-"; break;
                case ColorType.Purple: name = "p-"; break;
                case ColorType.Red: name = "r-"; break;
                case ColorType.SeaBlue: name = "db-"; break;
                case ColorType.Yellow: name = "y-"; break;
            }
            if (!string.IsNullOrEmpty(name)&&num>=0&&num<=9&&m_btnMat!=null)
            {
                name += num;
                Texture btnTexture = ToolsManager.Instance.ResourcesLoadTexture("ButtonNum/"+name);

                m_btnMat.SetTexture("_MainTex", btnTexture);
            }
        }
        private void _Init()
        {

        }
        private void _AddEvent()
        {

        }
        private void _RemoveAtAll()
        {

        }      
        private void __OnClick(Transform tran)
        {
            // All three conditions gate the click, so a count of 0 ignores it even though the
            // button is still there.
            if (!m_isTimeLock&&tran == m_tranOnClick && m_intNum>0)
            {
                //按钮动画
                if (m_tranOnClick!=null)
                {
                    Vector3 pos = m_tranOnClick.localPosition;
                    pos.y -= 0.1f;
                    // The press animation moves the button down by 0.1 over 0.2 seconds and back
                    // again, using two yoyo loops.
                    m_tranOnClick.DOLocalMove(pos, 0.2f).SetLoops(2,LoopType.Yoyo);
                }
                // The lock is set before the push check and cleared after CommonHandle.pushTime
                // plus 0.25 seconds. A click that fails the check therefore still blocks further
                // clicks for that delay.
                m_isTimeLock = true;
                ToolsManager.Instance.DelayCall(CommonHandle.pushTime + 0.25f, ()=> {
                    m_isTimeLock = false;
                });
                //推动3D物体
                bool[] list = new bool[4] { m_objUp.activeSelf, m_objLow.activeSelf, m_objLeft.activeSelf, m_objRight.activeSelf };
                // The list order is Up, Low, Left, Right, and the push goes ahead only when
                // MainManager's result matches the list in all four slots.
                bool[] check = MainManager.Instance.CanPushCheckSingle(m_tran.position, list);
                // On success, PushSingle runs before ProductionBox; both get this tile's position
                // and the same list.
                if (check != null && check.Length == 4 &&
                      check[0] == list[0] && check[1] == list[1] && check[2] == list[2] && check[3] == list[3])
                {
                    //推小方块
                    MainManager.Instance.PushSingle(m_tran.position, list);
                    MainManager.Instance.ProductionBox(m_tran.position, list);
                    m_intNum--;
                    // The digit is redrawn right after the decrement, so the button shows the new
                    // count, e.g. 3 becomes 2.
                    __CountBtnNum(m_intNum);
                    //上下左右移动出来
                    if (m_objUp.activeSelf)
                    {
                        __MoveOut(m_objUp.transform,new Vector3(0,0.014f,0.25f));
                    }
                    if (m_objLow.activeSelf)
                    {
                        __MoveOut(m_objLow.transform, new Vector3(0, 0.014f, -0.23f));
                    }
                    if (m_objLeft.activeSelf)
                    {
                        __MoveOut(m_objLeft.transform, new Vector3(-0.2f, 0.014f, 0));
                    }
                    if (m_objRight.activeSelf)
                    {
                        __MoveOut(m_objRight.transform, new Vector3(0.2f, 0.014f, 0));
                    }
                    // When the count reaches zero, every active arm is hidden, which leaves the
                    // tile with nothing to push toward.
                    if (m_intNum<=0)
                    {
                        if (m_objUp.activeSelf)
                        {
                            m_objUp.SetActive(false);
                        }
                        if (m_objLow.activeSelf)
                        {
                            m_objLow.SetActive(false);
                        }
                        if (m_objLeft.activeSelf)
                        {
                            m_objLeft.SetActive(false);
                        }
                        if (m_objRight.activeSelf)
                        {
                            m_objRight.SetActive(false);
                        }
                    }
                    ToolsManager.Instance.PlayAudio(6, false);
                }
            }
        }
        /// <summary>
        /// Snaps the arm back to the tile's local origin, then slides it to the offset over
        /// pushTime, so every push replays the slide from the start.
        /// </summary>
        private void __MoveOut(Transform tran,Vector3 target)
        {
            tran.localPosition = Vector3.zero;
            tran.DOLocalMove(target, CommonHandle.pushTime);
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
    }
}
