using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using WeChatNetwork;

namespace proSmallPusher
{
    /// <summary>
    /// The start: builds what the game's scene held, then runs the player loop with the device
    /// reading typed commands from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Build();
            Device.Run(System.Console.In);
        }

        /// <summary>
        /// The camera, the canvas with its layers, the event system, the effect group, MainMono with
        /// its fields, OnExist, the "UIPool" and the NetMono, as the scene set them up.
        /// </summary>
        public static MainMono Build()
        {
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 35, -13);
            camera.transform.rotation = Quaternion.Euler(70, 0, 0);

            Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
            new GameObject("Normal", typeof(RectTransform)).transform.SetParent(canvas);
            new GameObject("Tips", typeof(RectTransform)).transform.SetParent(canvas);
            new GameObject("EventSystem", typeof(EventSystem));

            SpawnPool pool = new GameObject("UIPool", typeof(RectTransform)).AddComponent<SpawnPool>();
            pool.transform.SetParent(canvas);
            pool.prefabs.Add(((GameObject)Resources.Load("UI/hbImg")).transform);

            MainMono main = new GameObject("MainMono").AddComponent<MainMono>();
            main.m_tranCanvas = canvas;
            main.m_tranEffectGroup = new GameObject("EffectGroup").transform;
            main.m_renGet = new RenderTexture(64, 64, 24);
            main.m_renWin = new RenderTexture(64, 64, 24);
            main.m_auBG = Audio(main, "auBG");
            main.m_auFront = Audio(main, "auFront");
            main.m_auFront2 = Audio(main, "auFront2");
            main.m_auFront3 = Audio(main, "auFront3");
            main.m_auFront4 = Audio(main, "auFront4");
            main.m_auFront5 = Audio(main, "auFront5");
            main.m_auFront6 = Audio(main, "auFront6");
            main.m_auFront7 = Audio(main, "auFront7");
            main.m_auFront8 = Audio(main, "auFront8");
            main.m_auFront9 = Audio(main, "auFront9");
            main.m_auFrontLoop = Audio(main, "auFrontLoop");

            new GameObject("OnExist").AddComponent<OnExist>();
            WeChatSingleton.Instance.SetMono(new GameObject("NetMono").AddComponent<NetMono>());
            return main;
        }

        static AudioSource Audio(MainMono main, string name)
        {
            GameObject go = new GameObject(name, typeof(AudioSource));
            go.transform.SetParent(main.transform);
            return go.GetComponent<AudioSource>();
        }
    }
}
