/*
 * Spawns prefab effects loaded from the Resources "Effect/" folder, keeps each spawned object in a
 * list, and destroys them on request, after a delay, or all at once. Init must run before any show
 * call, because it creates the list that __ShowEffect and RemoveMySelf use. Timed removal goes
 * through ToolsManager.DelayCall, whose callback comes back into RemoveMySelf. __ShowTextEffect
 * builds on __ShowEffect and then writes a string into the Text found at "Canvas/Text" under the
 * new object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace proSmallPusher
{
    public class EffectHandle
    {
        MainMono Com;
        List<GameObject> m_listObj;

        public GameObject ShowEffect(string name, Vector3 pos,Vector3 rota, float lifeSeconds, Transform parent)
        {
            return __ShowEffect(name, pos, rota, lifeSeconds,parent);
        }

        public GameObject ShowTextEffect(string name, Vector3 pos, Vector3 rota, float lifeSeconds, Transform parent, string Parameter) {
            return __ShowTextEffect(name, pos, rota, lifeSeconds, parent, Parameter);
        }

        public void HideEffect(GameObject obj)
        {
            RemoveMySelf(obj);
        }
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
       
        GameObject __ShowEffect(string name,Vector3 pos,Vector3 rota, float lifeSeconds,Transform parent)
        {
            if (parent == null)
            {
                // A null parent falls back to the effect group on Com, so SetCom must have been
                // called before the first effect with no parent.
                parent = Com.m_tranEffectGroup;
            }
            Object mobj = Resources.Load("Effect/" + name);
            GameObject gaObj = Object.Instantiate(mobj, pos, Quaternion.Euler(rota), parent) as GameObject;
            // Position and rotation are set again as local values after parenting, so pos and rota
            // are relative to the parent, not world coordinates.
            gaObj.transform.SetParent(parent);
            gaObj.transform.localPosition = pos;
            gaObj.transform.localRotation = Quaternion.Euler(rota);
            m_listObj.Add(gaObj);
            // A lifeSeconds of zero or less keeps the effect until HideEffect or RemoveAtAll
            // destroys it.
            if (lifeSeconds > 0)
            {
                // The lambda captures this exact object, so only the effect spawned by this call
                // is removed when the delay ends.
                ToolsManager.Instance.DelayCall(lifeSeconds, () =>
                {
                    RemoveMySelf(gaObj);
                });
            }
            return gaObj;
        }

        GameObject __ShowTextEffect(string name, Vector3 pos, Vector3 rota, float lifeSeconds, Transform parent, string parameter) {
            GameObject mObj = __ShowEffect(name, pos, rota, lifeSeconds, parent);
            Transform tra = mObj.transform.Find("Canvas/Text");
            Text text = null;
            // If the child or its Text component is missing, no text is set, but the effect is
            // still shown and returned.
            if (tra != null) {
                text = tra.GetComponent<Text>();
            }
            if (text != null) {
                text.text = parameter;
            }
            return mObj;
        }
        void RemoveMySelf(GameObject obj)
        {
            m_listObj.Remove(obj);
            Object.Destroy(obj);
        }
        void __Init()
        {
            m_listObj = new List<GameObject>();
        }

        void __RemoveAtAll()
        {
            if(m_listObj != null && m_listObj.Count > 0)
            {
                // The loop runs backward because RemoveMySelf removes entries from this same list
                // while it is being walked.
                for (int i = m_listObj.Count - 1; i >= 0; i--)
                {
                    if (m_listObj[i] != null)
                    {
                        RemoveMySelf(m_listObj[i]);
                    }
                }
            }
            // The fresh list also drops any null entries the loop skipped.
            m_listObj = new List<GameObject>();
        }

    }
}
