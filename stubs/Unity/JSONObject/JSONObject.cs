// Stand-in for the JSONObject plug-in class (plug-in not available here): only what the scripts call;
// parsing and writing are handed on to Newtonsoft.Json (a JToken held inside).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	JToken token;

	public JSONObject() { token = new JObject(); }

	public JSONObject(string text) { token = Parse(text); }

	public JSONObject(Dictionary<string, string> fields)
	{
		var obj = new JObject();
		foreach (var pair in fields)
			obj[pair.Key] = pair.Value;
		token = obj;
	}

	JSONObject(JToken t) { token = t; }

	static JToken Parse(string text)
	{
		try
		{
			using (var reader = new JsonTextReader(new StringReader(text ?? string.Empty)) { DateParseHandling = DateParseHandling.None })
				return JToken.ReadFrom(reader);
		}
		catch (JsonException)
		{
			return JValue.CreateNull();   // not JSON: a null value, as the plug-in leaves it
		}
	}

	public void AddField(string name, string value) { Field(name, new JValue(value)); }

	public void AddField(string name, int value) { Field(name, new JValue(value)); }

	void Field(string name, JToken value)
	{
		if (!(token is JObject))
			token = new JObject();
		((JObject)token)[name] = value;
	}

	// The field's value, or null when this is not an object or has no such field.
	public JSONObject GetField(string name)
	{
		var obj = token as JObject;
		JToken value;
		return obj != null && obj.TryGetValue(name, out value) ? new JSONObject(value) : null;
	}

	public JSONObject this[string name] { get { return GetField(name); } }

	public JSONObject this[int index] { get { return list[index]; } }

	// Elements of an array, or values of an object's fields, in order.
	public List<JSONObject> list
	{
		get
		{
			var res = new List<JSONObject>();
			if (token is JObject)
				foreach (var p in ((JObject)token).Properties()) res.Add(new JSONObject(p.Value));
			else if (token is JArray)
				foreach (var v in (JArray)token) res.Add(new JSONObject(v));
			return res;
		}
	}

	// Compact JSON text: a string field gives "\"5\"", a number 5.
	public override string ToString() { return token.ToString(Formatting.None); }
}
