/*
 * Drives the level flow: it owns one SingleLevelHandle, gives it the MainMono, and picks which
 * level to build from the "CurLevel" key in PlayerPrefs. Moving to the next level writes the
 * incremented number back to PlayerPrefs before tearing down and rebuilding, so the new value
 * persists and is the one __EnterGame reads. SetCom must run before Init, because Init passes Com
 * to the new level handler at that moment.
 */
using UnityEngine;

namespace proSmallPusher
{
    public class CustomsHandle
    {
        private SingleLevelHandle SLH;
        private MainMono Com;//方便加载东西 

        private int m_intCurLevel;
        #region 初始化
        public void SetCom(MainMono com)
        {
            __SetCom(com);
        }
        public void Init()
        {
            __Init();
        }
        #endregion
        #region 进入退出
        public void ExitGame()  //退出游戏
        {
            __ExitGame();
        }
        public void EnterGame() //进入游戏
        {
            __EnterGame();
        }
        public void EnterNext()//进入下一关
        {
            __EnterNext();
        }
        public void RestartGame() //重新开始游戏
        {
            __RestartGame();

        }
        public void RemoveAtAll()//清除
        {
            __RemoveAtAll();
        }
        #endregion
        //过关 true成功  false失败
        public void ToWin(bool bo)
        {
            __ToWin(bo);
        }
        /// <summary>
        /// 通关失败
        /// </summary>
        public void ToFalied()
        {
            __ToFalied();
        }

        private void __Init()
        {
            SLH = new SingleLevelHandle();
            SLH.Init();
            SLH.SetCom(Com);

        }
        private void __SetCom(MainMono com)
        {
            Com = com;
        }
        private void __EnterGame()
        {
            //创造新的关卡
            SLH.EnterGame(__GetCurLevel());
        }
        private void __EnterNext()
        {

            int level = __GetCurLevel() + 1;
            // Saved before the rebuild because __EnterGame reads the level back from PlayerPrefs:
            // a stored 4 becomes 5, and level 5 is built.
            PlayerPrefs.SetInt("CurLevel", level);

            SLH.ExitGame();
            __EnterGame();
        }
        private void __RestartGame()
        {
            // The current level is torn down first and rebuilt from the same saved number, so
            // PlayerPrefs is left unchanged.
            SLH.ExitGame();
            __EnterGame();
        }
        //退出
        private void __ExitGame()
        {
            SLH.ExitGame();
        }

        #region 获取
        private int __GetCurLevel()
        {
            // Returns 0 when the key has never been set, so a fresh install starts at level 0.
            return PlayerPrefs.GetInt("CurLevel");
        }
        #endregion
        //赢
        private void __ToWin(bool bo)
        {
        }
        //失败
        private void __ToFalied()
        {

        }
        private void __RemoveAtAll()
        {
            SLH.RemoveAtAll();
        }
    }
}
