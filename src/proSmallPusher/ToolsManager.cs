/*
 * Central helper reached through a lazily created singleton: it owns one handler each for
 * screenshots, delays, audio, effects, the camera and vector maths, and passes calls on to them.
 * SetComponent has to come before Init, because Init hands Com to the picture, audio, effect and
 * camera handlers as it creates them. It also wraps Resources loading and instantiation, returning
 * null when an asset is not found, and destroys objects only after a null check. RemoveAtAll and
 * most of the pass-through methods expect Init to have run, while FixedUpdata and RemoveAllDelay
 * check for a null handler first.
 */
using PathologicalGames;
using System;
using UnityEngine;
using UnityEngine.UI;
namespace proSmallPusher
{
    public class ToolsManager
    {
        /// <summary>
        /// Set through SetComponent; it is handed to the handlers in Init and used directly by the
        /// picture-reading methods.
        /// </summary>
        public MainMono Com;
        public PictureHandle PH;
        public DelayHandle DH;
        public AudioHandle AH;
        public EffectHandle EH;
        public CameraHandle CaH;
        public MathHandle MH;
        private static ToolsManager instance;
        private ToolsManager()
        {
        }
        public static ToolsManager Instance
        {
            get
            {
                // Created on first access, and the private constructor keeps this the only
                // instance.
                if (instance == null)
                {
                    instance = new ToolsManager();
                }
                return ToolsManager.instance;
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            PH = new PictureHandle();
            PH.SetCom(Com);

            // DelayHandle and MathHandle are created without Com. The other handlers receive it,
            // and audio and effects also run their own Init.
            DH = new DelayHandle();

            AH = new AudioHandle();
            AH.SetCom(Com);
            AH.Init();

            EH = new EffectHandle();
            EH.SetCom(Com);
            EH.Init();

            CaH = new CameraHandle();
            CaH.SetCom(Com);

            MH = new MathHandle();
        }
        /// <summary>
        /// 清除全部
        /// </summary>
        public void RemoveAtAll()
        {
            // Calls each handler without null checks, so Init must have run first.
            PH.RemoveAtAll();
            DH.RemoveAtAll();
            AH.RemoveAtAll();
            EH.RemoveAtAll();
            CaH.RemoveAtAll();
        }
        public void RemoveAtAllEffect()
        {
            EH.RemoveAtAll();
        }

        public void FixedUpdata()
        {
            // The null check makes this per-fixed-step call do nothing before Init has created the
            // camera handler.
            if (CaH != null)
            {
                CaH.FixedUpdate();
            }
        }




        #region 图片保存

        /// <summary>
        /// 保存场景，获取截图
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Texture SavePictrue(int index)
        {
            // Screenshots are handled by PictureHandle, which received Com in Init.
            return PH.SavePictrue(index);
        }
        /// <summary>
        /// 获取当前场景截图的图片
        /// </summary>
        /// <returns></returns>
        public Texture SaveWinPictrue()
        {
            return PH.SaveWinPictrue();
        }


        #endregion

        #region UI和脚本之间的交互
        /// <summary>
        /// 设置UI和脚本交互的组件
        /// </summary>
        /// <param name="com"></param>
        public void SetComponent(MainMono com)
        {
            this.Com = com;
        }


        /// <summary>
        /// Returns the strDelay record, which is the value RemoveDelay accepts.
        /// </summary>
        public strDelay DelayCall(float time, Action callback)
        {
            return DH.DelayCall(time, callback);
        }
        public void RemoveDelay(strDelay data)
        {
            DH.RemoveDelay(data);
        }
        /// <summary>
        /// 设置背景的声音
        /// </summary>
        /// <param name="index"></param>
        public void PlayBgAudio(int index,bool loop = false)
        {

            AH.PlayBGIndex(index);
        }
        /// <summary>
        /// 设置特效的声音
        /// </summary>
        /// <param name="index"></param>
        public void PlayAudio(int index,bool loop = false)
        {

            AH.PlayIndex(index,loop);
        }

        /// <summary>
        /// Audio calls go to the AudioHandle created and initialised in Init.
        /// </summary>
        public void StopAudio(int index)
        {
            AH.StopIndex(index);
        }
        public void StopAudtioAtAll()
        {
            AH.StopAtAll();
        }
        public void SwitchBgAudio(bool bo)
        {
            AH.SwitchBgAudio(bo);
        }
        public void SwitchAudio(bool bo)
        {
            AH.SwitchAudio(bo);
        }
        /// <summary>
        /// 创建特效
        /// </summary>
        /// <param name="str"></param>
        /// <param name="pos"></param>
        /// <param name="rota"></param>
        /// <param name="lifeSeconds"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public GameObject ShowEffect(string str, Vector3 pos, Vector3 rota, float lifeSeconds = 0, Transform parent = null)
        {
            return EH.ShowEffect(str, pos, rota, lifeSeconds, parent);

        }
        public GameObject ShowTextEffect(string str, Vector3 pos, Vector3 rota, float lifeSeconds = 0, Transform parent = null, string parameter = "")
        {
            return EH.ShowTextEffect(str, pos, rota, lifeSeconds, parent, parameter);
        }
        public void HideEffect(GameObject obj)
        {
            EH.HideEffect(obj);
        }
        /// <summary>
        /// 设置摄影机位置
        /// </summary>
        /// <param name="pos">位置，旋转等于他旋转加减角度</param>
        public void SetCamera(Vector3 pos)
        {
            CaH.SetCameraPos(pos);
        }
        /// <summary>
        /// All camera calls go through CaH, so they need Init to have run.
        /// </summary>
        public void SetMandatoryCamera(Vector3 pos)
        {
            CaH.SetMandatoryCamera(pos);
        }
        public void SetMandatoryCameraRota(Vector3 rota)
        {
            CaH.SetMandatoryCameraRota(rota);
        }
        /// <summary>
        /// 设置摄影机动画位置
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="time"></param>
        /// <param name="callback"></param>
        public void SetAnimCamera(Vector3 pos, float time, Action callback = null)
        {
            CaH.AnimSetToPos(pos, time, callback);
        }
        public void SetAnimCamera2(Vector3 pos, float time, Vector3 rota, Action callback = null)
        {
            // The two SetAnimCamera2 overloads call different CameraHandle methods: one animates
            // with a time, rotation and callback, and the other takes only a position.
            this.CaH.AnimSetToPos(pos, time, rota, callback);
        }
        public void SetAnimCamera2(Vector3 pos)
        {
            CaH.AnimSetToPos2(pos);
        }
        public void SetFieldOfView(float view, float time)
        {
            CaH.SetFieldOfView(view, time);
        }
        public Vector3 GetCameraPos()
        {
            return CaH.GetCameraPos();
        }

        /// <summary>
        /// 清除所有的延迟
        /// </summary>
        public void RemoveAllDelay()
        {
            // DH is null until Init, so this can be called at any time.
            if (DH != null)
            {
                DH.RemoveAtAll();
            }
        }
        /// <summary>
        /// 资源加载
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public GameObject ResourcesLoad(string str, Vector3 pos, Quaternion rota, Transform parent = null)
        {
            return __ResourcesLoad(str, pos, rota, parent);
        }
        /// <summary>
        /// 资源加载
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public GameObject ResourcesLoad(string str)
        {
            // Instantiates at the world origin with no parent.
            return __ResourcesLoad(str, Vector3.zero, new Quaternion(0, 0, 0, 0), null);
        }
        public Texture ResourcesLoadTexture(string str)
        {
            return __ResourcesLoadTexture(str);
        }
        public void DestroyObj(GameObject obj)
        {
            __DestroyObj(obj);
        }
        /// <summary>
        /// These two calls go to Com and need SetComponent to have been called.
        /// </summary>
        public void GetPictrue(int index, RawImage raw)
        {
            Com.ReadPictrue(index, raw);
        }

        public void ReadNetImage2(string pathf, Vector2 size, RawImage raw)
        {
            this.Com.ReadNetImage2(pathf, size, raw);
        }




        #endregion

        #region 数学
        public Vector3 GetIntersectionXZ(Vector3 lineAStart, Vector3 lineAEnd, Vector3 lineBStart, Vector3 lineBEnd)
        {
            return MH.GetIntersectionXZ(lineAStart, lineAEnd, lineBStart, lineBEnd);
        }
        public Vector3 GetIntersectionXY(Vector3 lineAStart, Vector3 lineAEnd, Vector3 lineBStart, Vector3 lineBEnd)
        {
            return MH.GetIntersectionXY(lineAStart, lineAEnd, lineBStart, lineBEnd);

        }
        public Vector3 RotaFormCenterXY(float angle, Vector3 v3)
        {
            return MH.RotaFormCenterXY(angle, v3);
        }
        public Vector3 RotaFormCenterXZ(float angle, Vector3 v3)
        {
            return MH.RotaFormCenterXZ(angle, v3);
        }
        #endregion
        #region
        public AudioClip GetAudio(int index)
        {
            return AH.GetAudio(index);
        }
        public void SetAnimCamera3(Vector3 pos)
        {
            CaH.AnimSetToPos3(pos);
        }
        #endregion

        #region 内部实现
        private GameObject __ResourcesLoad(string str, Vector3 pos, Quaternion rota, Transform parent)
        {

            var go = Resources.Load(str);
            // Resources.Load searches only Resources folders and returns null when nothing is
            // found. A found asset is instantiated and cast with as, so an asset that is not a
            // GameObject also yields null.
            if (go != null)
            {
                //创建对象
                return GameObject.Instantiate(go, pos, rota, parent) as GameObject;
            }
            // A missing asset is only logged; callers get null and must check for it.
            Debug.Log("MainManager __ResourcesLoad Resources load target is null");
            return null;

        }

        private Texture __ResourcesLoadTexture(string str)
        {
            // Returns null both when the path is missing and when the asset is not a Texture, with
            // no log in either case.
            var go = Resources.Load(str);
            if (go != null)
            {
                return go as Texture;
            }
            return null;
        }



        private void __DestroyObj(GameObject obj)
        {
            // Null objects are ignored. Object.Destroy removes the object at the end of the
            // current frame, not at once.
            if (obj != null)
            {
                GameObject.Destroy(obj);
            }

        }
        #endregion
    }
}
