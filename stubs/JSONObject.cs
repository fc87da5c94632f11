// Stand-in for the JSONObject class that comes with the socket.io client: it hands its JSON work to
// System.Text.Json. ToString gives the JSON text, so a string field keeps its quotes.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public class JSONObject
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	readonly JsonNode node;

	JSONObject(JsonNode node) { this.node = node; }

	public JSONObject(Dictionary<string, string> dic)
	{
		var obj = new JsonObject();
		foreach (KeyValuePair<string, string> pair in dic)
			obj[pair.Key] = pair.Value;
		node = obj;
	}

	public JSONObject(string json) { node = JsonNode.Parse(json); }

	public JSONObject GetField(string name)
	{
		return node is JsonObject obj && obj[name] != null ? new JSONObject(obj[name]) : null;
	}

	public JSONObject this[int index] { get { return new JSONObject(node.AsArray()[index]); } }

	public override string ToString() { return node == null ? "null" : node.ToJsonString(options); }
}
