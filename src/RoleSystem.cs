/*
 * Manages roles, both those configured in the "role" table and generated roles whose power climbs
 * above the strongest configured one once the player outgrows it. GetRoles builds a place's roster
 * from three sources: the strongest local roles, random picks from bands set relative to the
 * player's power, and the place's own spawn list. The results become Role objects cached by tid.
 * Generated role data sits in both AllRoleData and randomRoleData. Serialize saves it together
 * with roles holding RoleState things and the current max power, and _Stop removes it again. Init
 * fills the name and icon pools and sets the static active instance that other calls use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;
using UnityEngine.UI;

public class RoleSystem : GameSystem
{
	public static RoleSystem active;

	/// <summary>
	/// Power bands given as percent offsets from the player's power. With player power 200,
	/// {-50,-30} covers 100 to 140. The counts entry at the same index caps how many roles each
	/// band adds.
	/// </summary>
	private static int[][] ranges = {
		new int[]{ -100, -50},
		new int[]{ -50, -30},
		new int[]{ -30, 0},
		new int[]{ 0, 30},
		new int[]{ 30, 100},
		new int[]{ 100, 300},
	};
	private static int[] counts = {
		2,
		2,
		2,
		1,
		1,
		1,
	};

	/// <summary>
	/// Generated ids count down from here: the first is -1000, the next -1001. GetRole treats any
	/// id at or below this value as generated.
	/// </summary>
	private const int randomRoleStartId = -1000;
	/// <summary>
	/// Roles added per CheckPlayerPower step. It is also the divisor for a generated role's money.
	/// </summary>
	private const int randomRoleCount = 10;
	private List<string> icons = new List<string>();
	private List<string> firstNames;
	private List<string> lastNames;
	private List<JsonObject> allRoleData;
	private List<JsonObject> randomRoleData;
	private Dictionary<string, Role> roles = new Dictionary<string, Role>();
	/// <summary>
	/// Stays -1 until CheckPlayerPower first reads the strongest configured role.
	/// </summary>
	private int monsterMaxPower = -1;

	/// <summary>
	/// The first and last parts are picked on their own, so the result may match no configured
	/// role.
	/// </summary>
	public string RandomName
	{
		get
		{
			var first = firstNames[Common.RandomValue(firstNames.Count)];
			var last = lastNames[Common.RandomValue(lastNames.Count)];
			return first + last;
		}
	}

	/// <summary>
	/// Sex 0 picks from icons numbered below 100, any other value from those above 100. An icon
	/// numbered exactly 100 is never picked.
	/// </summary>
	public string RandomIcon(int sex)
	{
		var names = icons.FindAll(o => sex == 0? o.AsInt() < 100: o.AsInt() > 100);
		return names[Common.RandomValue(names.Count)];
	}

	/// <summary>
	/// Splits each configured name (id &gt; 0) into a first part and the rest. A non-empty
	/// first_name is passed through G.S; otherwise the first character is used. Sets keep each part
	/// once.
	/// </summary>
	private void InitRandomName()
	{
		var roleData = App.Config.GetJson("role");
		var firstNamesSet = new HashSet<string>();
		var lastNamesSet = new HashSet<string>();
		foreach (KeyValuePair<string, object> kv in roleData)
		{
			JsonObject json = (JsonObject)kv.Value;
			if (json["id"].AsInt() > 0)
			{
				var name = BaseObjectUtil.Name(json);
				string firstName = json["first_name"].AsString();
				if (firstName.Length > 0)
				{
					firstName = G.S(json["first_name"].AsString());
				}
				if (firstName.Length == 0)
				{
					firstName = name.Substring(0, 1);
				}
				firstNamesSet.Add(firstName);

				var lastName = name.Substring(firstName.Length);
				if (lastName.Length > 0)
				{
					lastNamesSet.Add(lastName);
				}

				icons.Add(json["icon"].AsString());
			}
		}
		firstNames = new List<string>(firstNamesSet);
		lastNames = new List<string>(lastNamesSet);
	}

	public List<JsonObject> RandomRoleData
	{
		get
		{
			if (randomRoleData == null)
			{
				randomRoleData = new List<JsonObject>();
			}
			return randomRoleData;
		}
	}

	/// <summary>
	/// Built once from configured roles with positive ids, sorted by ascending power so the last
	/// entry is the strongest. Later additions are appended without re-sorting.
	/// </summary>
	public List<JsonObject> AllRoleData
	{
		get
		{
			if (allRoleData == null)
			{
				allRoleData = new List<JsonObject>();
				JsonObject roleData = App.Config.GetJson("role");
				for (int i = 0; i < roleData.Count; i ++)
				{
					JsonObject json = (JsonObject)roleData[i];
					if (json["id"].AsInt() > 0)
					{
						allRoleData.Add(json);
					}
				}
				allRoleData.Sort(delegate(JsonObject a, JsonObject b)
				                {
					return a["power"].AsInt() - b["power"].AsInt();
				});
			}
			return allRoleData;
		}
	}

	/// <summary>
	/// Returns roles whose place equals tid, strongest first. With includePlayer it also adds
	/// configured roles that the player's relation lists as Master and that are at this place.
	/// </summary>
	public static List<JsonObject> GetPlaceRoles(string tid, bool includePlayer = false)
	{
		var placeRoles = active.FindRoles(o => o["place"].AsString() == tid);
		if (includePlayer)
		{
			GameSmall game = (GameSmall)GameBase.active;
			var relation = RelationSystem.active.GetRelation(game.player.tid, false);
			if (relation != null)
			{
				var roles = relation.GetRoles(RoleFeel.SpeicialRelationType.Master);
				if (roles != null && roles.Count > 0)
				{
					foreach (var r in roles)
					{
						var json = App.Config.GetJson("role", r);
						if (json["place"].AsString() == tid)
						{
							placeRoles.Add(json);
						}
					}
				}
			}
		}
		placeRoles.Sort(delegate(JsonObject a, JsonObject b)
		          {
			return b["power"].AsInt() - a["power"].AsInt();
		});
		return placeRoles;
	}

	/// <summary>
	/// Creates generated data for the given power with a random name, sex, icon and place. The
	/// "thing" field is copied from one of the three strongest roles at that place. Money is power
	/// / 10. The data goes into both lists so that FindRoles and GetRoleData can see it.
	/// </summary>
	public JsonObject RandomRole(int power)
	{
		var randomRoleData = RandomRoleData;
		var newRole = new JsonObject();
		newRole["id"] = randomRoleStartId - randomRoleData.Count;
		newRole["name"] = RandomName;
		string place = Common.RandomValue(9, 1).AsString();
		newRole["place"] = place;
		newRole["power"] = power;
		int sex = Common.RandomValue(2);
		newRole["sex"] = sex;
		newRole["icon"] = RandomIcon(sex);
		newRole["money"] = power/randomRoleCount;
		newRole["age"] = 1;
		newRole["life"] = 60;
		newRole["health"] = 100;
		var placeRoles = GetPlaceRoles(place);
		placeRoles = placeRoles.GetRange(0, 3);
		var role = placeRoles[Common.RandomValue(placeRoles.Count)];
		newRole["thing"] = role["thing"];
		newRole["drop"] = string.Empty;
		AllRoleData.Add(newRole);
		randomRoleData.Add(newRole);
		return newRole;
	}

	/// <summary>
	/// Returns the cached Role or builds one. Ids above randomRoleStartId are created from config;
	/// the rest use generated data. _Stop clears the cache.
	/// </summary>
	public Role GetRole(string tid)
	{
		if (roles.ContainsKey(tid))
		{
			return roles[tid];
		}
		Role role = null;
		if (tid.AsInt() > randomRoleStartId)
		{
			role = BaseObject.Create<Role>(tid);
		}
		else
		{
			role = new Role();
			role.tid = tid;
			var data = randomRoleData.Find(o => o["id"].AsString() == tid);
			role.Data = data;
			role.Setup();
		}
		roles[tid] = role;
		return role;
	}

	/// <summary>
	/// Searches generated roles first, then the config table.
	/// </summary>
	public JsonObject GetRoleData(string tid)
	{
		JsonObject data = null;
		if (randomRoleData != null)
		{
			data = randomRoleData.Find(o => o["id"].AsString() == tid);
		}
		if (data == null)
		{
			data = App.Config.GetJson("role", tid);
		}
		return data;
	}

	/// <summary>
	/// Serialize writes only roles that hold at least one RoleState thing. Other roles are created
	/// again by GetRole.
	/// </summary>
	public bool RoleNeedSave(Role role)
	{
		var things = role.GetThings(Thing.ThingType.RoleState);
		return things != null && things.Count > 0;
	}

	public List<JsonObject> FindRoles(Predicate<JsonObject> match)
	{
		return AllRoleData.FindAll(match);
	}

	/// <summary>
	/// Returns a random order. It is not a consistent comparison, so the power bands pick their
	/// random subset by a random key instead.
	/// </summary>
	private static int CompareRandom(JsonObject a, JsonObject b)
	{
		return UnityEngine.Random.Range(0f, 1f) < 0.5f? 1: -1;
	}

	/// <summary>
	/// Sorts by descending power.
	/// </summary>
	private static int CompareFight(JsonObject a, JsonObject b)
	{
		return b["power"].AsInt() - a["power"].AsInt();
	}

	/// <summary>
	/// Equality used by Distinct when the merged role lists are reduced in GetRoles.
	/// </summary>
	private static JsonObjectComparer compare = new JsonObjectComparer();

	/// <summary>
	/// Clears and fills the given list. It first makes sure generated roles cover the player's
	/// power and resets Fighted on each cached role. It then takes up to 7 strongest local roles,
	/// adds band picks from all places, and adds the place's configured spawns. Finally it drops
	/// repeats and sorts strongest first.
	/// </summary>
	public List<Role> GetRoles(Place place, List<Role> roles)
	{
		CheckPlayerPower();
		UpdateRoleRound();
		roles.Clear();
		var data = GetPlaceRoles(place.tid);
		var limit = 7;
		if (data.Count > limit)
		{
			data = data.GetRange(0, limit);
		}

		GameSmall game = (GameSmall)GameBase.active;
		var playerPower = game.player.power;
		for (int i = 0; i < ranges.Length; i ++)
		{
			var range = ranges[i];
			// Integer percent math: with power 150, band {30,100} gives 195 to 300. Adjacent bands
			// share an endpoint, so a role sitting on a boundary can enter two bands; Distinct
			// removes the repeat.
			int minPower = playerPower * (100 + range[0]) / 100;
			int maxPower = playerPower * (100 + range[1]) / 100;
			var list = active.FindRoles(o => {
				var p = o["power"].AsInt();
				return p >= minPower && p <= maxPower;
			});
			var count = counts[i];
			if (list.Count > count)
			{
				// Ordering by a fresh random key for each element shuffles the list, then the
				// first count entries are kept.
				list = list.OrderBy(o => UnityEngine.Random.Range(0f, 1f)).ToList();
				list = list.GetRange(0, count);
			}
			data.AddRange(list);
		}

		var roleTids = place.Data["role"].AsString();
		// Each entry is a tid, then an optional chance (default 100), then an optional repeat
		// count (default 1). Every repeat rolls its own chance.
		Common.VisitField(roleTids, delegate(string[] role)
		                    {
			var tid = role[0];
			var count = role.Length <= 2? 1: role[2].AsInt();
			for (int i = 0; i < count; i ++)
			{
				var prob = role.Length <= 1? 100: role[1].AsInt();
				if (Common.RandomCheck(prob))
				{
					data.Add(App.Config.GetJson("role", tid));
				}
			}
		}, '-');

		data = new List<JsonObject>(data.Distinct(compare));
		data.Sort(CompareFight);
		for (int i = 0; i < data.Count; i ++)
		{
			roles.Add(GetRole(data[i]["id"].AsString()));
		}

		return roles;
	}

	/// <summary>
	/// When the player outgrows the strongest role, adds 10 roles stepping up to 1.5 times the
	/// player's power. For example, with max 1000 and player 1200, the new max is 1800 and the step
	/// is 80, giving roles at 1080, 1160 and so on up to 1800.
	/// </summary>
	public void CheckPlayerPower()
	{
		if (monsterMaxPower == -1)
		{
			monsterMaxPower = AllRoleData[AllRoleData.Count - 1]["power"].AsInt();
		}
		var power = player.Power;
		if (power > monsterMaxPower)
		{
			var newMaxPower = (int)(power * 1.5f);
			var step = (newMaxPower - monsterMaxPower) / randomRoleCount;
			for (int i = 0; i < randomRoleCount; i ++)
			{
				var newPower = monsterMaxPower + (i + 1) * step;
				RandomRole(newPower);
			}
			monsterMaxPower = newMaxPower;
		}
	}

	private void UpdateRoleRound()
	{
		foreach (var kv in roles)
		{
			kv.Value.Fighted = false;
		}
	}
	
	protected override void Init ()
	{
		base.Init ();
		InitRandomName();
		active = this;
	}
	
	/// <summary>
	/// Only roles already created or loaded are advanced.
	/// </summary>
	public override void _UpdateRound()
	{
		foreach (KeyValuePair<string, Role> kv in roles)
		{
			kv.Value.UpdateThingRound();
		}
	}

	/// <summary>
	/// Drops cached roles and generated data, then resets the max to the last remaining entry,
	/// which is the strongest configured role.
	/// </summary>
	public override void _Stop()
	{
		base._Stop();
		roles.Clear();
		if (randomRoleData != null)
		{
			for (int i = 0; i < randomRoleData.Count; i ++)
			{
				var json = randomRoleData[i];
				allRoleData.Remove(json);
			}
			randomRoleData.Clear();
			monsterMaxPower = allRoleData[allRoleData.Count - 1]["power"].AsInt();
		}
	}

	/// <summary>
	/// Saved generated data keeps its ids, so roles referring to them resolve again after a load.
	/// </summary>
	public override string Serialize(JsonObject d = null)
	{
		bool returnString = false;
		if (d == null)
		{
			d = new JsonObject();
			returnString = true;
		}
		base.Serialize(d);

		JsonObject roles = new JsonObject();
		d["roles"] = roles;
		foreach (var kv in this.roles)
		{
			if (RoleNeedSave(kv.Value))
			{
				JsonObject data = new JsonObject();
				kv.Value.Serialize(data);
				roles[kv.Key] = data;
			}
		}

		JsonArray randomRoleData = new JsonArray();
		d["rolesRandom"] = randomRoleData;
		if (this.randomRoleData != null)
		{
			foreach (JsonObject data in this.randomRoleData)
			{
				randomRoleData.Add(data);
			}
		}

		d["monsterMaxPower"] = monsterMaxPower;

		if (returnString)
		{
			return d.ToString();
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Restores cached roles, appends generated data back into both lists, and restores the saved
	/// max. A saved array that is empty leaves randomRoleData unchanged.
	/// </summary>
	public override void Deserialize(string s, JsonObject d = null)
	{
		if (d == null)
		{
			d = JSON.DeserializeObject<JsonObject>(s);
		}
		JsonObject roles = (JsonObject)d["roles"];
		foreach (var kv in roles)
		{
			JsonObject data = (JsonObject)kv.Value;
			Role role = new Role();
			role.Deserialize(string.Empty, data);
			this.roles[kv.Key] = role;
		}

		JsonArray randomRoleData = (JsonArray)d["rolesRandom"];
		if (randomRoleData.Count > 0)
		{
			this.randomRoleData = new List<JsonObject>();
			foreach (object data in randomRoleData)
			{
				JsonObject json = (JsonObject)data;
				this.randomRoleData.Add(json);
				AllRoleData.Add(json);
			}
		}

		monsterMaxPower = d["monsterMaxPower"].AsInt();
		
		base.Deserialize(s, d);
	}
}
