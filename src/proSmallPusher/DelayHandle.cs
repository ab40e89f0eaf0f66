using System;
using System.Collections.Generic;

namespace proSmallPusher
{
    /// <summary>
    /// Frame-driven timer list. Each entry counts down by Time.deltaTime and fires once when it
    /// reaches zero or below.
    /// </summary>
    public class DelayHandle
    {
        List<strDelay> m_list;
        List<int> m_listDelete;
        public DelayHandle()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public strDelay DelayCall(float time, Action callback)
        {
            return __DelayCall(time, callback);
        }
        public void RemoveDelay(strDelay data)
        {
            __RemoveDelay(data);
        }


        void __Init()
        {
            m_list = new List<strDelay>();
            // Registers with MainManager's update hub, so MainManager.Init must have run before
            // this constructor or the timers never tick.
            MainManager.Instance.RegisterUpdate(__Update);
        }
        //每帧
        void __Update()
        {

            for (int i = 0; i < m_list.Count; i++)
            {
                if (m_list[i] != null)
                {
                    m_list[i].delayTime -= UnityEngine.Time.deltaTime;
                    if (m_list[i].delayTime <= 0 && m_list[i].callback != null)
                    {
                        Action callback = m_list[i].callback;
                        // The slot is nulled rather than removed so the indices stay valid for the
                        // rest of this loop; the removal happens below. It is done before the
                        // callback, which may remove or add timers.
                        m_list[i] = null;
                        if (m_listDelete == null)
                        {
                            m_listDelete = new List<int>();
                        }
                        m_listDelete.Add(i);
                        callback();
                    }
                }
            }

            if (m_listDelete != null)
            {
                // A callback may have removed timers before a nulled slot, so the fired slots are
                // found by their null, not by the recorded index.
                m_list.RemoveAll(item => item == null);
                m_listDelete = null;
            }
        }

        void __RemoveAtAll()
        {
            m_list = new List<strDelay>();
            m_listDelete = new List<int>();
        }

        strDelay __DelayCall(float time,Action callback)
        {
            if (m_list == null)
            {
                m_list = new List<strDelay>();
            }

            strDelay de = new strDelay();
            de.delayTime = time;
            de.callback = callback;
            m_list.Add(de);
            // The returned entry is the handle that RemoveDelay expects.
            return de;
        }

        void __RemoveDelay(strDelay data)
        {
           if(m_list.Contains(data))
           {
                m_list.Remove(data);
           }
        }
    }
    public class strDelay
    {
       public float delayTime;
       public Action callback; 
    }
}
