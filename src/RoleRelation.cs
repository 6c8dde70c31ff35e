using System.Collections.Generic;
using Framework;

/// <summary>
/// The relation table of one role: its record about each other role, keyed by that role's tid.
/// </summary>
public class RoleRelation
{
	private Dictionary<string, RoleFeel> feels = new Dictionary<string, RoleFeel>();

	/// <summary>
	/// With create false, returns null when there is no record about that role yet.
	/// </summary>
	public RoleFeel GetFeel(string otherTid, bool create = true)
	{
		RoleFeel feel;
		if (!feels.TryGetValue(otherTid, out feel) && create)
		{
			feel = new RoleFeel();
			feels[otherTid] = feel;
		}
		return feel;
	}

	/// <summary>
	/// Ids of the roles whose relation has a bit of t; the list is new on every call and empty for
	/// 0.
	/// </summary>
	public List<string> GetRoles(RoleFeel.SpeicialRelationType t)
	{
		var ret = new List<string>();
		foreach (var kv in feels)
		{
			if ((kv.Value.relation & t) != 0)
			{
				ret.Add(kv.Key);
			}
		}
		return ret;
	}

	/// <summary>
	/// True when any record holds a special relation; a feel value alone does not count.
	/// </summary>
	public bool HasRelationRoles()
	{
		foreach (var kv in feels)
		{
			if (kv.Value.relation != 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With no object given, this builds one and returns its JSON text; when filling a parent's
	/// object it returns "".
	/// </summary>
	public string Serialize(JsonObject d = null)
	{
		bool returnString = false;
		if (d == null)
		{
			d = new JsonObject();
			returnString = true;
		}

		JsonObject jFeels = new JsonObject();
		d["feels"] = jFeels;
		foreach (var kv in feels)
		{
			JsonObject jFeel = new JsonObject();
			jFeel["feel"] = kv.Value.feel;
			jFeel["relation"] = (int)kv.Value.relation;
			jFeels[kv.Key] = jFeel;
		}

		if (returnString)
		{
			return d.ToString();
		}
		return string.Empty;
	}

	/// <summary>
	/// Records are added to the table without clearing it first.
	/// </summary>
	public void Deserialize(string s, JsonObject d = null)
	{
		if (d == null)
		{
			d = JSON.DeserializeObject<JsonObject>(s);
		}

		JsonObject jFeels = (JsonObject)d["feels"];
		foreach (var kv in jFeels)
		{
			JsonObject jFeel = (JsonObject)kv.Value;
			var feel = GetFeel(kv.Key);
			feel.feel = jFeel["feel"].AsInt();
			feel.relation = (RoleFeel.SpeicialRelationType)jFeel["relation"].AsInt();
		}
	}
}
