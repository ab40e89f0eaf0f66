using System;

namespace proSmallPusher
{
    /// <summary>
    /// Lazily created singleton holding the coin handle and the running totals of what was gained;
    /// Com must be set through SetComponent before Init, as for ToolsManager.
    /// </summary>
    public class DataManager
    {
        public MainMono Com;
        public GoldHandle GH;
        /// <summary>
        /// Totals of the gains only, added by GoldHandle; spending does not lower them.
        /// </summary>
        public int MoneyExp;
        public int Parameter1Exp;
        public int Parameter2Exp;
        private static DataManager instance;
        private DataManager()
        {
        }
        /// <summary>
        /// Not thread-safe, which is fine as long as it is only touched from Unity's main thread.
        /// </summary>
        public static DataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataManager();
                }
                return DataManager.instance;
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            GH = new GoldHandle();
            GH.Init();
        }

        public void SetComponent(MainMono com)
        {
            this.Com = com;
        }

        private event Action<string> m_MoneyChangeEvent;
        private event Action<int> m_Parameter1ChangeEvent;
        private event Action<int> m_Parameter2ChangeEvent;

        /// <summary>
        /// The callback gets the balance as GoldHandle shows it, e.g. "1.2K".
        /// </summary>
        public void RegisterMoneyChange(Action<string> callback)
        {
            m_MoneyChangeEvent += callback;
        }
        public void InvokeMoneyChange(string money)
        {
            if (m_MoneyChangeEvent != null)
            {
                m_MoneyChangeEvent(money);
            }
        }

        public void RegisterParameter1Change(Action<int> callback)
        {
            m_Parameter1ChangeEvent += callback;
        }
        public void InvokeParameter1Change(int parameter1)
        {
            if (m_Parameter1ChangeEvent != null)
            {
                m_Parameter1ChangeEvent(parameter1);
            }
        }

        public void RegisterParameter2Change(Action<int> callback)
        {
            m_Parameter2ChangeEvent += callback;
        }
        public void InvokeParameter2Change(int parameter2)
        {
            if (m_Parameter2ChangeEvent != null)
            {
                m_Parameter2ChangeEvent(parameter2);
            }
        }
    }
}
