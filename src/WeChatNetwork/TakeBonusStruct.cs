/*
 * Singleton that holds user id, amount, sign and is_open fields, with empty Init and UnInit hooks.
 */
using UnityEngine;

namespace WeChatNetwork
{
    public class TakeBonusStruct : Singleton<TakeBonusStruct>
    {
        public int user_id;
        public int amount;
        public string sign;
        public bool is_open;

        protected override void Init()
        {
        }

        protected override void UnInit()
        {
        }

    }
}
