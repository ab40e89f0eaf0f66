/*
 * MonoBehaviour entry point whose public fields (canvas, groups, render textures, audio sources,
 * data text assets) are read by other code through Com. In Start it passes itself to four
 * singleton managers and initialises each in a fixed order, shows the opening panels, starts a
 * once-a-second coroutine and plays background audio. Update and FixedUpdate forward each frame to
 * MainManager and ToolsManager. It also loads images into RawImages: house pictures from Resources
 * or the persistent data path, the saved win picture, and network images through WWW or
 * UnityWebRequest, all as coroutines on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace proSmallPusher
{

    public class MainMono : MonoBehaviour
    {
        #region Unity组件
        public Transform m_tranCanvas;
        public Transform m_tranEffectGroup;
        public Transform m_tranBg;
        public Transform m_tranBoxGroup;
        public RenderTexture m_renGet;
        public RenderTexture m_renWin;
        public AudioSource m_auBG;
        public AudioSource m_auFront;
        public AudioSource m_auFront2;
        public AudioSource m_auFront3;
        public AudioSource m_auFront4;
        public AudioSource m_auFront5;
        public AudioSource m_auFront6;
        public AudioSource m_auFront7;
        public AudioSource m_auFront8;
        public AudioSource m_auFront9;
        public AudioSource m_auFrontLoop;
        public TextAsset m_txtDataName;
        public TextAsset m_txtDataIcon;
        public Color[] defaultHouseBgColor;
        #endregion
        public void ReadPictrue(int index,RawImage raw)
        {
            __ReadPictrue(index, raw);
        }

        public void ReadNetImage(string pathf,Action<object> callback) {
            StartCoroutine(LoadImage(pathf, callback));
        }

        public void ReadWinPictrue(RawImage raw)
        {
            __ReadWinPictrue(raw);
        }

        public void ReadNetImage2(string pathf, Vector2 size, RawImage raw) {
            StartCoroutine(GetTexture(pathf,size, raw));
        }

        // Use this for initialization
        void Start()
        {
            // GetInt returns 0 for a missing key, so on a first run, or whenever MyBest is zero or
            // less, ToolsScore is reset to 0.
            if (PlayerPrefs.GetInt("MyBest") <= 0)
            {
                PlayerPrefs.SetInt("ToolsScore", 0);
            }

            Application.targetFrameRate = 60;
            // MainManager is initialised first; its register methods do nothing until its Init has
            // created their dictionaries.
            MainManager.Instance.SetComponent(this);
            MainManager.Instance.Init();
            ToolsManager.Instance.SetComponent(this);
            ToolsManager.Instance.Init();
            DataManager.Instance.SetComponent(this);
            DataManager.Instance.Init();
            UIManager.Instance.SetComponent(this);
            UIManager.Instance.Init();
            UIManager.Instance.ShowPanel<PanelGameBG>();
            
            var _d = Singleton<HB_DataManager>.Instance.data;


            MainManager.Instance.EnterGame();
            // New users whose currentMoneyIndex is below 11 get PanelNewUser; everyone else gets
            // PanelGame, plus PanelSign when JudgeTime returns false for the stored sign date.
            if (_d.isNewUser && _d.currentMoneyIndex < 11)
                UIManager.Instance.ShowPanel<PanelNewUser>();
            else
            {
                UIManager.Instance.ShowPanel<PanelGame>();
                if (!Singleton<HB_DataManager>.Instance.JudgeTime(_d.signDate))
                    UIManager.Instance.ShowPanel<PanelSign>();
            }
            StartCoroutine(OnOneSecond());
            ToolsManager.Instance.PlayBgAudio(0);

        }
        void FixedUpdate()
        {
            ToolsManager.Instance.FixedUpdata();
        }
        void Update()
        {
            MainManager.Instance.InvokeUpdate();

            // Pressing Q resets these progress values in PlayerPrefs, setting the two parameters
            // to 10 and the rest to 0.
            if (Input.GetKeyDown(KeyCode.Q))
            {
                PlayerPrefs.SetInt("ThreeRed", 0);
                PlayerPrefs.SetInt("CurLevel", 0);
                PlayerPrefs.SetInt("MyMoney", 0);
                PlayerPrefs.SetInt("MyBest", 0);
                PlayerPrefs.SetInt("RailwayTips", 0);
                PlayerPrefs.SetInt("MyParameter1", 10);
                PlayerPrefs.SetInt("MyParameter2", 10);

            }
        }

        /// <summary>
        /// Runs for as long as this component runs coroutines, raising MainManager's one-second
        /// event after each wait.
        /// </summary>
        IEnumerator OnOneSecond()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                MainManager.Instance.InvokeOneSecond();
            }
        }


        void __ReadPictrue(int index, RawImage raw)
        {
            if (!__GetHouseDefault(index, raw))
            {

                // Pictures not found in Resources are read from the persistent data path, e.g.
                // index 40 loads House40.jpg.
                string pathf = "file:///" + Application.persistentDataPath + "/House" + index + ".jpg";

                StartCoroutine(LoadImage(pathf, raw));
            }
        }
        bool __GetHouseDefault(int index, RawImage raw)
        {
            // Only indices up to 36 try a bundled texture. raw is assigned even when the load
            // returns null, and false is then returned so the caller falls back to the saved file.
            if (index <= 36)
            {
                Texture tex = Resources.Load("LobbyPicture/house" + index) as Texture;
                if (raw != null)
                {
                    raw.texture = tex;
                }
                if (tex != null)
                {
                    return true;
                }
                return false;
            }
            return false;

        }

        void __ReadWinPictrue(RawImage raw)
        {
            string pathf = "file:///" + Application.persistentDataPath + "/" + "Win" + ".jpg";
            StartCoroutine(LoadImage(pathf, raw));
        }

        /// <summary>
        /// Public overload taking a RawImage; the private overload below takes a callback instead,
        /// and overload resolution picks by the second argument's type.
        /// </summary>
        public IEnumerator LoadImage(string path, RawImage raw)
        {
            using (WWW www = new WWW(path))
            {
                yield return www;
                // On an error, or if the request is somehow not done, the RawImage gets the
                // default texture from Resources instead.
                if (www.error != null)
                {
                    if (raw != null)
                    {
                        Texture tex = Resources.Load("Default/6666667") as Texture;
                        raw.texture = tex;
                    }
                }
                else if (www.isDone)
                {
                    if (raw != null)
                    {
                        raw.texture = www.texture;
                    }
                }
                else
                {
                    if (raw != null)
                    {
                        Texture tex = Resources.Load("Default/6666667") as Texture;
                        raw.texture = tex;
                    }
                }
            }
        }

        /// <summary>
        /// The callback gets the downloaded texture as an object.
        /// </summary>
        private IEnumerator LoadImage(string pathf, System.Action<object> callback)
        {

            using (WWW www = new WWW(pathf))
            {
                yield return www;

                // On error the callback gets null, so a caller waiting on it learns of the failure.
                if (www.error != null)
                {
                    if (callback != null)
                    {
                        callback(null);
                    }
                }
                else if (www.isDone)
                {
                    if (callback != null)
                    {
                        callback(www.texture);
                    }
                }

            }
        }

        private IEnumerator GetTexture(string pathf, Vector2 size, RawImage raw)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(pathf))
            {
                // Yielding the request suspends the coroutine until the download has finished.
                yield return www.Send();

                // On failure the error is only logged, and raw keeps its current texture.
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    int newW = (int)size.x;
                    int newH = (int)size.y;
                    byte[] result = www.downloadHandler.data;
                    // size only sets the starting dimensions; LoadImage resizes the texture to the
                    // decoded image's own size.
                    Texture2D texture = new Texture2D(newW, newH);
                    texture.LoadImage(result);
                    yield return new WaitForSeconds(0.01f);
                    raw.texture = texture;
                    yield return new WaitForSeconds(0.01f);
                    // After a short wait, assets no longer referenced are released.
                    Resources.UnloadUnusedAssets();
                }
            }
        }

    }
}
