using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace WeChatNetwork
{
    /// <summary>
    /// Runs WeChatSingleton's requests to the game server as coroutines and hands the reply text
    /// to the callback.
    /// </summary>
    public class NetMono : MonoBehaviour
    {
        public void GetDataCoroutine(string url, Action<string> callback)
        {
            StartCoroutine(__GetData(url, callback));
        }

        /// <summary>
        /// body is sent as JSON.
        /// </summary>
        public void PostDataCoroutine(string url, string body, Action<string> callback)
        {
            StartCoroutine(__PostData(url, body, callback));
        }

        private IEnumerator __GetData(string url, Action<string> callback)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(url))
            {
                yield return www.SendWebRequest();
                __Reply(www, callback);
            }
        }

        private IEnumerator __PostData(string url, string body, Action<string> callback)
        {
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");
                yield return www.SendWebRequest();
                __Reply(www, callback);
            }
        }

        private void __Reply(UnityWebRequest www, Action<string> callback)
        {
            string text;
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                // JsonMapper.ToObject reads an empty text as null without throwing, so a failed
                // request reaches the callers' own "no data" branches.
                text = "";
            }
            else
            {
                text = www.downloadHandler.text;
            }
            if (callback != null)
            {
                callback(text);
            }
        }
    }
}
