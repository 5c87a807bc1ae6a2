using System;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CommonClasses
{
	public class Common 
	{
		/// <summary>
		/// target에 json오브젝트를 넣고 key를 통해 value를 리턴해면 string형으로 return함
		/// </summary>
		/// <returns>json object의 key(string)를 통해 받아온 value</returns>
		/// <param name="target">연산을 할 json object</param>
		/// <param name="key">Value를 받아올 key</param>
		public static string JsonToString(string target, string key)
		{
			string str = string.Empty;

			Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(target);

			if (dic.ContainsKey(key))
			{
				str = dic[key];
			}

			return str;
		}

		/// <summary>
		/// target에 json오브젝트를 넣고 key를 통해 value를 리턴해면 boolean형으로 return함
		/// </summary>
		/// <returns>json object의 key(string)를 통해 받아온 value</returns>
		/// <param name="target">연산을 할 json object</param>
		/// <param name="key">Value를 받아올 key</param>
		public static bool JsonToBoolean(string target, string key)
		{
			bool boolean = false;

			Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(target);

			if (dic.ContainsKey(key))
			{
				boolean = Convert.ToBoolean(dic[key]);
			}

			return boolean;
		}

		/// <summary>
		/// target에 json오브젝트를 넣고 key를 통해 value를 리턴해면 int형으로 return함
		/// </summary>
		/// <returns>json object의 key(string)를 통해 받아온 value</returns>
		/// <param name="target">연산을 할 json object</param>
		/// <param name="key">Value를 받아올 key</param>
		public static int JsonToInt(string target, string key)
		{
			// Returns -1 when the key is missing or the value fails to parse; callers cannot tell
			// this apart from a real -1.
			int num = -1;

			JSONObject jsonTarget = new JSONObject(target);

			if (jsonTarget[key] != null)
			{
				if (int.TryParse(jsonTarget[key].ToString().Replace('"', ' ').Trim(), out num))
				{
					return num;
				}
				else
				{
					Debug.Log("Failed to parse to int");
					return -1;
				}
			}
			else
			{
				Debug.Log("Failed to null");
				return num;
			}
		}
	} 
}
