/*
 * Wraps three HTTP calls to a game server behind a lazily created singleton: a login lookup, a
 * signed bonus request and a bonus-record delete. Every request goes through the NetMono passed to
 * SetMono, so SetMono must run first; without it each call only logs and its callback is never
 * invoked. Each JSON response is parsed into WeChatStruct by __WeChatCallBackHandle, then filtered
 * per request before the caller's callback receives it, possibly as null. A successful login
 * copies the user's profile and amounts into the singleton's private fields.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;
namespace WeChatNetwork
{
    public class WeChatSingleton
    {
		private static WeChatSingleton instance;
		private NetMono mono;
		private int user_Id;
		private string nick_name;
		private string head_image;
		private string share_code;
		private string download_url;
		private int max_amount;
		private int total_amount;
		private string m_info = "Nothing";
		/// <summary>
		/// Base URL for every request path below; the environment variable, when set, replaces the
		/// default.
		/// </summary>
		private string m_Path = Environment.GetEnvironmentVariable("SMALLPUSHER_SERVER") ?? "https://game-server.example";
		private string m_key = "YOUR_SIGN_KEY";

		private WeChatSingleton()
		{
		}

		public static WeChatSingleton Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new WeChatSingleton();
				}
				return instance;
			}
		}

		public void SetMono(NetMono mono)
		{
			__SetMono(mono);
		}

		public void WeChatLogin(string user_id, Action<WeChatStruct> callback)
		{
			__WeChatLogin(user_id, callback);
		}

		public void WeChatTakeBonus(int user_id, int amount, bool is_open, Action<WeChatStruct> callback)
		{
			__WeChatTakeBonus(user_id, amount, is_open, callback);
		}

		public void WeChatTakeBonusDelete(int user_id, Action<WeChatStruct> callback)
		{
			__WeChatTakeBonusDelete(user_id, callback);
		}

		private void __SetMono(NetMono _mono)
		{
			mono = _mono;
		}

		/// <summary>
		/// Hashes the UTF-8 bytes with MD5 and writes each of the 16 bytes as two uppercase hex
		/// digits, giving a 32-character string.
		/// </summary>
		private string UserMd5(string str)
		{
			StringBuilder builder = new StringBuilder();
			byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
			for (int index = 0; index < hash.Length; index++)
			{
				builder.Append(hash[index].ToString("X2"));
			}
			return builder.ToString();
		}

		private void __WeChatLogin(string user_id, Action<WeChatStruct> callback)
		{
			if (mono != null)
			{
				string url = m_Path + "/login/get_wx_login_user_msg?user_id=" + user_id;
				mono.GetDataCoroutine(url, (Json) =>
				{
					WeChatStruct result = __WeChatLoginCallBackHandle(Json);
					if (callback != null)
					{
						callback(result);
					}
				});
				return;
			}
			Debug.Log("WeChatSingleton __WeChatLogin mono is null");
		}

		private void __WeChatTakeBonus(int user_id, int amount, bool is_open, Action<WeChatStruct> callback)
		{
			if (mono != null)
			{
				string url = m_Path + "/api/wechat/take_bonus";
				// The sign is computed from the same user_id and amount placed in the body, so the
				// server can recompute it with the shared key.
				string body = JsonMapper.ToJson(new TakeBonusStruct
				{
					user_id = user_id,
					amount = amount,
					sign = __SignHandle(user_id, amount),
					is_open = is_open
				});
				mono.PostDataCoroutine(url, body, (Json) =>
				{
					WeChatStruct result = __WeChatTakeBonusCallBackHandle(Json);
					if (callback != null)
					{
						callback(result);
					}
				});
				return;
			}
			Debug.Log("WeChatSingleton __WeChatTakeBonus mono is null");
		}

		private void __WeChatTakeBonusDelete(int user_id, Action<WeChatStruct> callback)
		{
			if (mono != null)
			{
				string url = m_Path + "/api/wechat/take_bonus/delete?userId=" + user_id;
				mono.GetDataCoroutine(url, (Json) =>
				{
					// No code check here: any response that parses, successful or not, reaches the
					// callback.
					WeChatStruct result = __WeChatCallBackHandle(Json);
					if (callback != null)
					{
						callback(result);
					}
				});
				return;
			}
			Debug.Log("WeChatSingleton __WeChatTakeBonusDelete mono is null");
		}

		/// <summary>
		/// Concatenates decimal amount, decimal user id and key with no separator, then lowercases
		/// the MD5 hex; e.g. amount 5 and user 12 hash the text "512" followed by the key.
		/// </summary>
		private string __SignHandle(int user_id, int amount)
		{
			string sign = amount.ToString() + user_id.ToString() + m_key;
			sign = UserMd5(sign).ToLower();
			return sign;
		}

		private WeChatStruct __WeChatCallBackHandle(string str)
		{
			try
			{
				// A JsonException from malformed input yields null instead of propagating.
				return JsonMapper.ToObject<WeChatStruct>(str);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private WeChatStruct __WeChatLoginCallBackHandle(string str)
		{
			WeChatStruct result = __WeChatCallBackHandle(str);
			if (result != null)
			{
				if (result.code == 0)
				{
					int id;
					// A non-numeric user_id leaves id at 0, and that 0 is cached.
					int.TryParse(result.data.user_id, out id);
					user_Id = id;
					nick_name = result.data.nick_name;
					head_image = result.data.head_image;
					share_code = result.data.share_code;
					download_url = result.data.download_url;
					max_amount = result.data.max_amount;
					total_amount = result.data.total_amount;
				}
				else
				{
					Debug.LogError("Code:" + result.code + "Msg:" + result.msg);
				}
			}
			else
			{
				Debug.LogError("数据无法解析");
			}
			// The parsed result is returned even when code is non-zero, unlike the bonus handler.
			return result;
		}

		private WeChatStruct __WeChatTakeBonusCallBackHandle(string str)
		{
			WeChatStruct result = __WeChatCallBackHandle(str);
			if (result != null)
			{
				if (result.code == 0)
				{
					return result;
				}
				Debug.LogError("Code:" + result.code + "Msg:" + result.msg);
			}
			else
			{
				Debug.LogError("数据无法解析");
			}
			// Callers get null both for unparseable data and for a non-zero code, so the two cases
			// look the same to them.
			return null;
		}
	}
}
