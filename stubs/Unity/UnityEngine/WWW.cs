// Stand-in for UnityEngine's WWW and WWWForm (engine not available here): real HTTP via HttpClient, URL sent to GAME_SERVER.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityHost;

namespace UnityEngine {
	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}

	public class WWW : CustomYieldInstruction {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string url { get; }
		public bool isDone { get; private set; }
		public string text { get; private set; } = "";
		public string error { get; private set; }
		public override bool keepWaiting => !isDone;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) {
			this.url = url;
			// Unlike Unity, which requests url itself, the request goes to Engine.Redirect(url),
			// while the url property still returns what was passed.
			Send(Engine.Redirect(url), form);
		}
		async void Send(string target, WWWForm form) {
			string body = "", err = null;
			try {
				var res = form == null ? await http.GetAsync(target) : await http.PostAsync(target, new FormUrlEncodedContent(form.fields));
				body = await res.Content.ReadAsStringAsync();
				if (!res.IsSuccessStatusCode) err = $"{(int)res.StatusCode} {res.ReasonPhrase}";
			} catch (Exception ex) { err = ex is TaskCanceledException ? "Request timeout" : ex.Message; }
			Engine.Post(() => { text = body; error = err; isDone = true; });
		}
	}
}
