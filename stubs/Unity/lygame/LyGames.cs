// Stand-in for the lygame SDK (ads, toasts, privacy policy page, exit prompt and WeChat sign-in):
// a plain stand-in that prints what a player would see and answers from environment settings:
// SMALLPUSHER_AD (rewarded / skipped / none), SMALLPUSHER_EXIT (confirm / cancel),
// SMALLPUSHER_LOGIN (fail to refuse the sign-in) and SMALLPUSHER_OPENID (the signed-in openId).
using System;

namespace lygame
{
    public delegate void OpenAdResultCallback(bool isSuccess);
    public delegate void OnAdClosedCallback(bool isReward);
    public delegate void OnExitGameCallback(bool isConfirmExit);
    public delegate void OnLoginSuccessListener(LoginInfo info);
    public delegate void OnLoginFailListener(string error);

    public class LoginInfo
    {
        public string openId;
    }

    public static class LyGames
    {
        public static void showToast(string text)
        {
            Console.WriteLine("[toast] " + text);
        }

        public static void openPrivacyPolicy()
        {
            Console.WriteLine("[privacy policy]");
        }

        public static void openExitGame(OnExitGameCallback callback)
        {
            Console.WriteLine("[exit prompt]");
            bool confirm = Environment.GetEnvironmentVariable("SMALLPUSHER_EXIT") != "cancel";
            Console.WriteLine(confirm ? "[exit prompt] confirmed" : "[exit prompt] cancelled");
            if (callback != null)
            {
                callback(confirm);
            }
        }
    }

    public static class LyAds
    {
        /// <summary>
        /// An interstitial or banner: shown unless no ad is available.
        /// </summary>
        public static void openAd(string id)
        {
            if (Environment.GetEnvironmentVariable("SMALLPUSHER_AD") == "none")
            {
                Console.WriteLine("[ad] " + id + ": no ad available");
                return;
            }
            Console.WriteLine("[ad] " + id + " shown");
        }

        /// <summary>
        /// A rewarded video: onOpen tells whether an ad was shown, onClose (only after a shown
        /// ad) whether it was watched to the end.
        /// </summary>
        public static void openAd(string id, OpenAdResultCallback onOpen, OnAdClosedCallback onClose)
        {
            string answer = Environment.GetEnvironmentVariable("SMALLPUSHER_AD");
            if (answer == "none")
            {
                Console.WriteLine("[ad] " + id + ": no ad available");
                if (onOpen != null)
                {
                    onOpen(false);
                }
                return;
            }
            bool rewarded = answer != "skipped";
            Console.WriteLine("[ad] " + id + (rewarded ? " shown, rewarded" : " shown, skipped"));
            if (onOpen != null)
            {
                onOpen(true);
            }
            if (onClose != null)
            {
                onClose(rewarded);
            }
        }
    }

    public static class LyAccount
    {
        public static bool isSupportLogin(string kind)
        {
            return true;
        }

        public static void login(string kind, OnLoginSuccessListener onSuccess, OnLoginFailListener onFail)
        {
            if (Environment.GetEnvironmentVariable("SMALLPUSHER_LOGIN") == "fail")
            {
                Console.WriteLine("[login] " + kind + " failed");
                if (onFail != null)
                {
                    onFail("login failed");
                }
                return;
            }
            string openId = Environment.GetEnvironmentVariable("SMALLPUSHER_OPENID");
            if (string.IsNullOrEmpty(openId))
            {
                openId = "10001";
            }
            Console.WriteLine("[login] " + kind + " as " + openId);
            if (onSuccess != null)
            {
                onSuccess(new LoginInfo { openId = openId });
            }
        }
    }
}
