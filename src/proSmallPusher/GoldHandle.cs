/*
 * Keeps the player's money, a best score and two other counters in memory, loads them from
 * PlayerPrefs in Init and writes them back under fixed keys. The IncomeExpenses methods add or
 * subtract an amount and refuse any subtraction that would take the value below zero. Every call
 * notifies DataManager.Instance of the resulting value, and increments are also added to a running
 * total there. Money is shown to the player as a short text built by __CountStringGold. Until Init
 * runs, all four fields read 0 rather than the stored values.
 */
using UnityEngine;

namespace proSmallPusher
{
    public class GoldHandle
    {
        public int GetParameter1()
        {
            return __GetParameter1();
        }
        public bool IncomeExpensesParameter1(int InEx)
        {
            return __IncomeExpensesParameter1(InEx);
        }

        public int GetParameter2()
        {
            return __GetParameter2();
        }
        public bool IncomeExpensesParameter2(int InEx)
        {
            return __IncomeExpensesParameter2(InEx);
        }

        public int GetMyBest()
        {
            return m_myBest;
        }
        public void SetMyBest(int source)
        {
            __SetBest(source);
        }

        public int GetGold()
        {
            return __GetMoney();
        }
        public void SetGold(int i)
        {
            __SetGold(i);
        }

        public bool IncomeExpensesMoney(int InEx)
        {
            return __IncomeExpensesMoney(InEx);
        }

        public string GetStrGold()
        {
            return __GetStrGold();
        }

        public void Init()
        {
            __Init();
        }

        public string CountStringGold(int money)
        {
            return __CountStringGold(money);
        }

        public void SaveMoneyData()
        {
            __SaveMoneyData();
        }

        int __GetMoney()
        {
            return m_myMoney;
        }
        void __SetGold(int i)
        {
            m_myMoney = i;
            // Saves money and both parameters, not only money, so any pending parameter change is
            // written here too.
            __SaveMoneyData();
        }

        int __GetParameter1()
        {
            return m_myParameter1;
        }
        void __SetParameter1(int parameter1)
        {
            m_myParameter1 = parameter1;
        }
        void __SetParameter2(int Parameter2)
        {
            m_myParameter2 = Parameter2;
        }

        int __GetParameter2()
        {
            return m_myParameter2;
        }

        string __GetStrGold()
        {
            return __CountStringGold(m_myMoney);
        }

        void __SaveMoneyData()
        {
            __SaveMyMoney();
            __SaveMyParameter1();
            __SaveMyParameter2();
        }
        /// <summary>
        /// 金额出入核对
        /// </summary>
        /// <param name="InEx">正数则加入，负数则支出</param>
        bool __IncomeExpensesMoney(int InEx)
        {
            // Zero counts as income: nothing changes, but the event still fires and the value is
            // saved.
            if (InEx >= 0)
            {
                m_myMoney += InEx;
                // Only income adds to MoneyExp; spending is never subtracted from it.
                DataManager.Instance.MoneyExp += InEx;
                DataManager.Instance.InvokeMoneyChange(__GetStrGold());
                __SaveMyMoney();
            }
            else
            {
                // A spend goes through only if the balance covers it. With a balance of 30, -50
                // fails and leaves 30, while -30 leaves 0.
                if (m_myMoney >= Mathf.Abs(InEx))
                {
                    m_myMoney += InEx;
                    DataManager.Instance.InvokeMoneyChange(__GetStrGold());
                    __SaveMyMoney();
                }
                else
                {
                    // The change event also fires on a refused spend, carrying the unchanged
                    // amount, before the method returns false.
                    DataManager.Instance.InvokeMoneyChange(__GetStrGold());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Follows the same rules as money, but the event carries the raw int instead of a
        /// formatted string.
        /// </summary>
        bool __IncomeExpensesParameter1(int InEx)
        {
            if (InEx >= 0)
            {
                m_myParameter1 += InEx;
                DataManager.Instance.Parameter1Exp += InEx;
                DataManager.Instance.InvokeParameter1Change(m_myParameter1);
                __SaveMyParameter1();
            }
            else
            {
                if (m_myParameter1 >= Mathf.Abs(InEx))
                {
                    m_myParameter1 += InEx;
                    DataManager.Instance.InvokeParameter1Change(m_myParameter1);
                    __SaveMyParameter1();
                }
                else
                {
                    DataManager.Instance.InvokeParameter1Change(m_myParameter1);
                    return false;
                }
            }
            return true;
        }

        bool __IncomeExpensesParameter2(int InEx)
        {
            if (InEx >= 0)
            {
                m_myParameter2 += InEx;
                DataManager.Instance.Parameter2Exp += InEx;
                DataManager.Instance.InvokeParameter2Change(m_myParameter2);
                __SaveMyParameter2();
            }
            else
            {
                if (m_myParameter2 >= Mathf.Abs(InEx))
                {
                    m_myParameter2 += InEx;
                    DataManager.Instance.InvokeParameter2Change(m_myParameter2);
                    __SaveMyParameter2();
                }
                else
                {
                    DataManager.Instance.InvokeParameter2Change(m_myParameter2);
                    return false;
                }
            }
            return true;
        }

        void __Init()
        {
            __ReadMyData();
        }

        void __SetBest(int source){
            m_myBest = source;
            // The best score is written under MyBest at once. The other fields are saved only by
            // their own save methods.
            PlayerPrefs.SetInt("MyBest",m_myBest);
        }

        void __SaveMyMoney()
        {
            PlayerPrefs.SetInt("MyMoney", m_myMoney);
        }
        void __SaveMyParameter1()
        {
            PlayerPrefs.SetInt("MyParameter1", m_myParameter1);
        }
        void __SaveMyParameter2()
        {
            PlayerPrefs.SetInt("MyParameter2", m_myParameter2);
        }

        void __ReadMyData()
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a first run starts with every
            // value at zero.
            m_myMoney = PlayerPrefs.GetInt("MyMoney");
            m_myBest = PlayerPrefs.GetInt("MyBest");
            m_myParameter1 = PlayerPrefs.GetInt("MyParameter1");
            m_myParameter2 = PlayerPrefs.GetInt("MyParameter2");
        }
        /// <summary>
        /// Values above 1000 and below 500000 are truncated to hundreds and shown in thousands, so
        /// 12345 gives 123, which prints as 12.3K. From 500000 up they are truncated to
        /// hundred-thousands and shown in millions, so 1234567 gives 12, which prints as 1.2M.
        /// Values of 1000 or less, including negatives, print as the plain number.
        /// </summary>
        public string __CountStringGold(int _money)
        {
            var myf = (float)_money;
            var str = myf.ToString();
            if (myf > 1000 && myf < 500000)
            {
                str = (((int) (myf/100)) *0.1f).ToString("0.0") + "K";
            }
            else if (myf >= 500000)
            {
                str = (((int)(myf / 100000)) * 0.1f) .ToString("0.0") + "M";
            }
            return str;
        }

        int m_myMoney=0;
        int m_myBest=0;
        int m_myParameter1;
        int m_myParameter2;
    }
}
