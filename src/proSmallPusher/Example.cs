/*
 * Holds a MainMono reference set through SetCom. Init and RemoveAtAll forward to private methods
 * whose bodies are empty, so neither call changes any state.
 */
using UnityEngine;


namespace proSmallPusher
{
	public class Example
    {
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

        void __Init()
        {
            __AddEvent();
        }

        void __AddEvent()
        {

        }    

        void __RemoveAtAll()
        {
        }

        MainMono Com;

    }
}
