using System.Collections.Generic;
using Framework;

/// <summary>
/// Keeps every role's relation table, keyed by the role's tid; GetRelation(a).GetFeel(b) is a's
/// record about b. The tables are saved with the game and cleared when it stops.
/// </summary>
public class RelationSystem : GameSystem
{
	public static RelationSystem active;
	private Dictionary<string, RoleRelation> relations = new Dictionary<string, RoleRelation>();

	/// <summary>
	/// With create false, returns null when the role has no table yet.
	/// </summary>
	public RoleRelation GetRelation(string tid, bool create = true)
	{
		RoleRelation relation;
		if (!relations.TryGetValue(tid, out relation) && create)
		{
			relation = new RoleRelation();
			relations[tid] = relation;
		}
		return relation;
	}

	protected override void Init()
	{
		base.Init();
		active = this;
	}

	/// <summary>
	/// Nothing is cleared on start, because a loaded game has already restored the tables by then.
	/// </summary>
	public override void _Stop()
	{
		base._Stop();
		relations.Clear();
	}

	public override string Serialize(JsonObject d = null)
	{
		bool returnString = false;
		if (d == null)
		{
			d = new JsonObject();
			returnString = true;
		}
		base.Serialize(d);

		JsonObject jRelations = new JsonObject();
		d["relations"] = jRelations;
		foreach (var kv in relations)
		{
			JsonObject data = new JsonObject();
			kv.Value.Serialize(data);
			jRelations[kv.Key] = data;
		}

		if (returnString)
		{
			return d.ToString();
		}
		return string.Empty;
	}

	/// <summary>
	/// Replaces the tables instead of adding to them, so a load is right even without a stop
	/// before it.
	/// </summary>
	public override void Deserialize(string s, JsonObject d = null)
	{
		if (d == null)
		{
			d = JSON.DeserializeObject<JsonObject>(s);
		}

		relations.Clear();
		JsonObject jRelations = (JsonObject)d["relations"];
		foreach (var kv in jRelations)
		{
			var relation = new RoleRelation();
			relation.Deserialize(string.Empty, (JsonObject)kv.Value);
			relations[kv.Key] = relation;
		}

		base.Deserialize(s, d);
	}
}
