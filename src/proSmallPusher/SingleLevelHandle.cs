/*
 * Routes level entry and exit to MainManager. EnterGame passes the level number to
 * MainManager.MapHandle. ExitGame has MainManager clear its state, then unloads unused assets and
 * forces a garbage collection. Init and RemoveAtAll do nothing.
 */
using UnityEngine;

namespace proSmallPusher
{
	public class SingleLevelHandle
	{
        public void SetCom(MainMono com)
        {
            __SetCom(com);
        }

        public void Init()
        {
            __Init();
        }

        public void EnterGame(int level)
        {
            __EnterGame(level);
        }

        public void ExitGame()
        {
            __ExitGame();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        void __Init()
        {
        }

        void __EnterGame(int level)
        {
            MainManager.Instance.MapHandle(level);
        }

        void __ExitGame()
        {
            MainManager.Instance.RemoveAtAll();

            Resources.UnloadUnusedAssets();

            System.GC.Collect();

        }

        void __SetCom(MainMono com)
        {
            Com = com;
        }

        void __RemoveAtAll()
        {
        }

        MainMono Com; 
        GameObject m_objMap;
	}
}
