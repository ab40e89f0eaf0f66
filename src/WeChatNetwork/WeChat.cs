/*
 * Plain data holders: a response with code, msg and a nested login payload of user profile, share
 * and amount fields.
 */
namespace WeChatNetwork
{
    public class WeChatStruct
    {
        public int code;
        public string msg;
        public WeChatLoginData data;
    }

    public class WeChatLoginData
    {
        public string user_id;
        public string nick_name;
        public string head_image;
        public string share_code;
        public string download_url;
        public int max_amount;
        public int total_amount;
    }
}
