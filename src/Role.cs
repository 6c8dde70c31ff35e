/*
 * Models a game character with stats, an inventory of things keyed by id, and appointments of
 * other roles. Power is cached: UpdatePower sums the config base power, each thing's contribution
 * and the accumulated powerChange, and recomputes only after AddPower or an inventory change marks
 * it stale. Serialize and Deserialize round-trip these fields through a JsonObject, and the base
 * class handles its own fields. The age, life and health setters emit events and end the game when
 * age reaches life or health drops to zero. Fight compares Power, copies droppable things on a
 * win, costs power on a loss, and applies random hurt through CheckHurt.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Framework;

/// <summary>
/// 角色
/// </summary>
public class Role: BaseObject
{
	public enum SexType {Male=0, Female=1};
	/// <summary>
	/// Cached result of UpdatePower. Values written here by Setup or Deserialize are replaced on
	/// the next read of Power while the cache is stale.
	/// </summary>
	public int power; // 权利
	public int age; // 年龄
	public int life; // 命
	public int health; // 健康
	public Dictionary<string, Thing> things = new Dictionary<string, Thing>();
	/// <summary>
	/// Running sum of every AddPower delta. It is added on each recompute and saved, so manual
	/// adjustments survive recomputation and reloads.
	/// </summary>
	private int powerChange;
	/// <summary>
	/// Starts true, so the first read of Power computes the value. After that, AddPower and adding
	/// or removing a thing mark the cache stale.
	/// </summary>
	private bool powerDirty = true;
	public List<RoleAppoint> appoints = new List<RoleAppoint>(); // 任命角色
	
	public Role()
	{
	}
	
	/// <summary>
	/// When d is null, a fresh object is filled and returned as a string. When the caller passes d,
	/// fields are written into it and an empty string is returned, so a parent can nest this role.
	/// </summary>
	override public string Serialize(JsonObject d = null)
	{
		bool returnString = false;
		if (d == null)
		{
			d = new JsonObject();
			returnString = true;
		}
		base.Serialize(d);

		d["power"] = power;
		d["age"] = age;
		d["life"] = life;
		d["health"] = health;
		// Written raw, so the -1 "not yet snapshotted" marker survives a save and load.
		d["initPower"] = initPower;
		
		JsonObject jThings = new JsonObject();
		d["things"] = jThings;
		foreach(var data in things)
		{
			JsonObject jThing = new JsonObject{};
			data.Value.Serialize(jThing);
			// Each thing is stored under its inventory key, and Deserialize restores it under that
			// same key.
			jThings[data.Key] = jThing;
		}
		
		JsonArray jAppoints = new JsonArray();
		d["appoints"] = jAppoints;
		foreach(var data in appoints)
		{
			JsonObject jObj = new JsonObject{};
			data.Serialize(jObj);
			jAppoints.Add(jObj);
		}

		d["powerChange"] = powerChange;
		d["Fighted"] = (Fighted)?1:0;
		d["roundAppointValue"] = roundAppointValue;
		d["appiontValue"] = appiontValue;

		if (returnString)
		{
			return d.ToString();
		}
		else
		{
			return "";
		}
	}

	/// <summary>
	/// When d is given, s is not parsed here. Things are rebuilt through ThingFactory from each
	/// saved "tid" and added to the existing dictionary, so entries with the same key are replaced
	/// rather than duplicated.
	/// </summary>
	override public void Deserialize(string s, JsonObject d = null)
	{
		if (d == null)
		{
			d = JSON.DeserializeObject<JsonObject>(s);
		}

		power = d["power"].AsInt();
		age = d["age"].AsInt();
		life = d["life"].AsInt();
		health = d["health"].AsInt();
		initPower = d["initPower"].AsInt();
		
		JsonObject jThings = (JsonObject)d["things"];
		foreach(var data in jThings)
		{
			JsonObject jThing = (JsonObject)data.Value;
			string tid = jThing["tid"].AsString();
			Thing t = ThingFactory.Create(tid);
			t.Deserialize(string.Empty, jThing);
			things[data.Key] = t;
			// Links each loaded thing back to its owner, as AddThing(Thing) does for new ones.
			t.role = this;
		}
		
		{
			JsonArray jAppoints = (JsonArray)d["appoints"];
			foreach(var data in jAppoints)
			{
				JsonObject jObj = (JsonObject)data;
				RoleAppoint r = new RoleAppoint();
				r.Deserialize(string.Empty, jObj);
				appoints.Add(r);
			}
		}

		powerChange = d["powerChange"].AsInt();
		Fighted = (d["Fighted"].AsInt() == 1);
		roundAppointValue = d["roundAppointValue"].AsInt();
		appiontValue = d["appiontValue"].AsInt();

		base.Deserialize(s, d);
	}
	
    /// <summary>
    /// Fetches the config record for tid from RoleSystem on first use and keeps it in data
    /// afterwards.
    /// </summary>
    override public JsonObject Data
    {
        get
        {
        	if (data == null)
        	{
            	data = RoleSystem.active.GetRoleData(tid);
            }
            return data;
        }
    }
    
    /// <summary>
    /// Base power from config, not the cached power field; UpdatePower starts every recompute from
    /// this value.
    /// </summary>
    public int PowerInit
    {
    	get
    	{
    		return Data["power"].AsInt();
    	}
    }
    
    public int Power
    {
    	get
    	{
    		return UpdatePower();
    	}
    }

    public int Age
    {
    	get
    	{
    		return age;
    	}
    	// Negative ages are clamped to 0. The event fires before the check, so listeners see the
    	// new age even when it ends the game. For example, with life 60, setting Age to 60 calls
    	// GameOver("age").
    	set
    	{
    		age = value;
    		if (age < 0)
    		{
    			age = 0;
    		}
    		Common.EmitEvent("role_set_age", this);
    		if (age >= life)
    		{
    			Framework.AlsaTia.GameBase.active.GameOver("age");
    		}
    	}
    }

    public int Life
    {
    	get
    	{
    		return life;
    	}
    	// Emits the same "role_set_age" event as Age. Lowering life to the current age or below
    	// also ends the game.
    	set
    	{
    		life = value;
    		Common.EmitEvent("role_set_age", this);
    		if (age >= life)
    		{
    			Framework.AlsaTia.GameBase.active.GameOver("age");
    		}
    	}
    }

    public int Health
    {
    	get
    	{
    		return health;
    	}
    	// Values are not clamped; any result of 0 or less triggers GameOver("health") after the
    	// event.
    	set
    	{
    		health = value;
    		Common.EmitEvent("role_set_health", this);
    		if (health <= 0)
    		{
    			// 死亡！
    			Framework.AlsaTia.GameBase.active.GameOver("health");
    			return;
    		}
    	}
    }
    
    /// <summary>
	/// -1未初始化
    /// </summary>
    private int initPower = -1;
    /// <summary>
    /// The first read snapshots the current Power, and the -1 marker means no snapshot yet. The
    /// setter stores the value without any event.
    /// </summary>
    public int InitPower
    {
    	get
    	{
    		if (initPower == -1)
    		{
    			initPower = Power;
    		}
    		return initPower;
    	}
    	set
    	{
    		if (initPower != value)
    		{
    			initPower = value;
    		}
    	}
    }

	public bool Fighted {get; set;}
	public bool IsPlayer {get; set;}
	/// <summary>
	/// The player's sex comes from the app's user data; every other role reads "sex" from its
	/// config record.
	/// </summary>
	public SexType Sex
	{
		get
		{
			if (IsPlayer)
			{
				return (SexType)App.Data.UserSex;
			}
			return (SexType)Data["sex"].AsInt();
		}
    }
    
    /// <summary>
    /// The default "-2" returns the fixed string 3010; any other id is looked up in the "role"
    /// config table.
    /// </summary>
    public static string GetName(string id = "-2")
    {
    	if (id == "-2")
    	{
    		return G.S(3010);
    	}
    	return BaseObjectUtil.Name(App.Config.GetJson("role", id));
    }
	
	private int roundAppointValue = -1;
	/// <summary>
	/// Example: config power 50, things contributing 10 and -5, and powerChange 20 give 75. A
	/// thing's contribution is only re-read when the cache has been marked stale.
	/// </summary>
	public int UpdatePower()
	{
		// Recomputes only after AddPower or after a thing was added or removed.
		if (powerDirty)
		{
			powerDirty = false;
			power = PowerInit;
			foreach (var data in things)
			{
				power += data.Value.UpdatePower();
			}

			power += powerChange;
        }
        return power;
    }
    /// <summary>
    /// The delta goes into powerChange rather than power, so it is kept across later recomputes.
    /// </summary>
    public void AddPower(int p)
    {
		powerChange += p;
		powerDirty = true;
		Common.EmitEvent("role_set_power", this);
	}
	
	/// <summary>
	/// With percentage set, v becomes that percent of the current value, using integer division:
	/// health 80 and v 25 give 20. Only full names are matched, so short names or unknown names
	/// change nothing, yet v is still returned.
	/// </summary>
	public int AddProp(string name, int v, bool percentage = false)
	{
		if (percentage)
		{
			v = GetProp(name) * v / 100;
		}
		switch (name)
		{
		case "power":
			AddPower(v);
			break;
		case "age":
			Age += v;
			break;
		case "life":
			Life += v;
			break;
		case "health":
			Health += v;
			break;
		case "initPower":
			InitPower += v;
			break;
		case "money":
			Money += v;
			break;
		}
		return v;
	}
	
	/// <summary>
	/// Built on the first GetProp call and shared by all roles. It maps full names and one-letter
	/// short forms to the same case index.
	/// </summary>
	private static Dictionary<string, int> dicGetProp;
	public int GetProp(string name)
	{
		int ret = 0;
		if (dicGetProp == null)
		{
			dicGetProp = 
				new Dictionary<string, int>(12) 
				{
					{"power", 0},
					{"p", 0},
					{"age", 1},
					{"a", 1},
					{"life", 2},
					{"l", 2},
					{"health", 3},
					{"h", 3},
					{"initPower", 4},
					{"i", 4},
					{"money", 5},
					{"m", 5}
					
				};
		}
		int val;
		// A null or unknown name yields 0.
		if (name != null && dicGetProp.TryGetValue(name, out val))
		{
			switch (val)
			{
			// Power and InitPower go through their properties, so they may trigger a recompute or
			// a snapshot. The other stats are raw fields.
			case 0: ret = Power; break;
			case 1: ret = age; break;
			case 2: ret = life; break;
			case 3: ret = health; break;
			case 4: ret = InitPower; break;
			case 5: ret = Money; break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// power and initPower share one label. An unknown name passes id 0 to G.S.
	/// </summary>
	public static string GetPropName(string name)
	{
		int id = 0;
		switch(name)
		{
		case "initPower":
		case "power":
			id = 2070;
			break;
		case "age":
			id = 2071;
			break;
		case "life":
			id = 2072;
			break;
		case "health":
			id = 2073;
			break;
		case "money":
			id = 3055;
			break;
		}
		return G.S(id);
	}
	
	/// <summary>
	/// Resets the inventory and stats from the config record. Each item of the "thing" field
	/// arrives as a string array: element 0 is a thing tid, and an optional element 1 is a count,
	/// defaulting to 1. Appointments and powerChange are left untouched.
	/// </summary>
	public void Setup()
	{
		things.Clear();
		
		var jRole = Data;
		power = jRole["power"].AsInt();
		age = jRole["age"].AsInt();
		life = jRole["life"].AsInt();
		health = jRole["health"].AsInt();
		// Runs after things.Clear, so the Money setter recreates the money thing. Config items
		// with the money tid can then add to it.
		Money = jRole["money"].AsInt();
		
		string thing = jRole["thing"].AsString();
		Common.VisitField(thing, 
			(item)=>
			{
				var tid = item[0];
				int count = item.Length <= 1? 1: int.Parse(item[1]);
				AddThing(tid, count);
			}, '-');
	}
	
	public void SetupRandom()
	{
		Setup();
	}

	public override void Init()
	{
		base.Init();
		// A tid of "-1" goes to SetupRandom, which does the same as Setup.
		if (tid != "-1")
		{
			Setup();
		}
		else
		{
			SetupRandom();
		}
	}

	public void Dump()
	{
		Debug.Log("dump role------------");
		Debug.Log("-tid:"+tid);
		Debug.Log("-power:"+Power);
		Debug.Log("-age:"+age);
		Debug.Log("-life:"+life);
		Debug.Log("-health:"+health);
		Debug.Log("-thing------------");
		Debug.Log("--id tid num");
		foreach (var t in things)
		{
			var thing = t.Value;
			Debug.Log("--"+t.Key+" "+thing.tid+" x "+thing.count);
		}
		Debug.Log("-appoint------------");
		Debug.Log("--value:" + AppointValue);
		Debug.Log("--tid round");
		foreach (var t in appoints)
		{
			Debug.Log("--" + t.tid + " x " + t.round);
		}
        Debug.Log("dump role ok------------");
	}
	
	/// <summary>
	/// Money is the summed count of every thing with Thing.moneyId as its tid. The setter gets the
	/// money thing through AddThing, which may create it, and then overwrites its count with the
	/// value.
	/// </summary>
	public int Money
	{
		get
		{
			return GetThingCount(Thing.moneyId);
		}
		set
		{
			var ret = AddThing(Thing.moneyId);
			ret.count = value;
			Common.EmitEvent("role_set_thing", this, ret);
		}
	}

	// 物品操作
	public List<Thing> GetThings(Thing.ThingType type = Thing.ThingType.None)
	{
		if (type != Thing.ThingType.None)
		{
			// Matches any thing whose type shares at least one flag bit with type.
			return new List<Thing>(from x in things where (x.Value.type & type) != 0 select x.Value);
		}
		else
		{
			return new List<Thing>(things.Values);
		}
	}
	
	public List<Thing> GetThingsExcept(Thing.ThingType type = Thing.ThingType.None)
	{
		// Builds the complement by subtracting type from All. This equals clearing bits only when
		// every bit of type is also set in All; None yields All.
		Thing.ThingType virtype = Thing.ThingType.All - (int)type;
		return GetThings(virtype);
	}
	
	/// <summary>
	/// 根据thingTid获取物品清单(无论是普通物品还是特殊物品)
	/// </summary>
	/// <param name="tid">Thing tid/id.</param>
	public List<Thing> GetThings(string tid)
	{
		// Compares tids, so several separate unique things with the same tid can all be returned.
		return new List<Thing>(from x in things where x.Value.tid == tid select x.Value);
	}
	
	public List<Thing> GetThings(int tid)
	{
		return GetThings(tid.ToString());
	}

	public Thing GetThing(string id)
	{
		if (things.ContainsKey(id))
		{
			return things[id];
		}
		return null;
	}

	public Thing GetThing(int id)
	{
		return GetThing(id.ToString());
	}

	/// <summary>
	/// Looks up the dictionary key, just as GetThing does, so it finds a thing only when its id
	/// equals the given tid.
	/// </summary>
	public Thing GetThingByTid(string tid)
	{
		if (things.ContainsKey(tid))
		{
			return things[tid];
		}
		return null;
	}

	public Thing GetThingByTid(int tid)
	{
		return GetThingByTid(tid.ToString());
	}
	
	/// <summary>
	/// Sums counts across every entry with this tid, covering both stacked and unique things.
	/// </summary>
	public int GetThingCount(string tid)
	{
		var list = GetThings(tid);
		int count = 0;
		for (int i = 0; i<list.Count; i++)
		{
			count += list[i].count;
		}
		return count;
	}

	public int GetThingCount(int tid)
	{
		return GetThingCount(tid.ToString());
	}
	
	public Thing AddThing(int tid, int count)
	{
		return AddThing(tid.ToString(), count);
	}
	// 用于一次添加多个
	public Thing AddThing(string tid, int count)
	{
		Thing ret = null;
		
		// 与唯一物品相同的处理方式
		if (!Thing.IsSpecial(tid))
		{
			for(int i=0; i<count; i++)
			{
				ret = AddThing(tid);
			}
		}
		else
		{
			ret = GetThing(tid);
			if (ret == null)
			{
				ret = ThingFactory.Create(tid);
				AddThing(ret);
				// The new thing already stands for one unit, hence the -1.
				ret.count += count - 1;
			}
			else
			{
				ret.count += count;
			}
		}
		
		Common.EmitEvent("role_set_thing", this, ret, count);
		
		return ret;
	}
	
	/// <summary>
	/// Unique tids always create a new entry. Other tids stack on the entry whose key equals the
	/// tid. A player role immediately uses things marked AutoUse.
	/// </summary>
	private Thing AddThing(string tid)
	{
		Thing ret = null;
		if (Thing.IsUnique(tid))
		{
			ret = ThingFactory.Create(tid);
			AddThing(ret);
		}
		else
		{
			ret = GetThing(tid);
			if (ret == null)
			{
				ret = ThingFactory.Create(tid);
				AddThing(ret);
			}
			else
			{
				ret.count ++;
			}
		}
		if (IsPlayer && ret.AutoUse)
		{
			ret.Use(this);
		}
		return ret;
	}
	
	private Thing AddThing(int tid)
	{
		return AddThing(tid.ToString());
	}

	/// <summary>
	/// Removes one unit by key and emits the event. Equipment is then unequipped, even if units
	/// remain.
	/// </summary>
	public void RemoveThing(string id)
	{
		if (things.ContainsKey(id))
		{
			var t = things[id];
			RemoveThing(t);
			Common.EmitEvent("role_set_thing", this, t);
			CheckEquipRemoved(t);
		}
	}

	public void RemoveThing(int id)
	{
		RemoveThing(id.ToString());
	}
	
	// 用于一次删除多个
	public void RemoveThing(string tid, int count)
	{
		var ret = GetThing(tid);
		if (ret == null)
		{
			return;
		}
		for (int i = 0; i <count; i++)
		{
			RemoveThingByTid(tid);
		}
		Common.EmitEvent("role_set_thing", this, ret);
		CheckEquipRemoved(ret);
	}
	
	public void RemoveThing(int tid, int count)
	{
		RemoveThing(tid.ToString(), count);
	}
	
	/// <summary>
	/// A thing whose id is already present is ignored: it is neither replaced nor counted.
	/// </summary>
	protected void AddThing(Thing t)
	{
		if (!things.ContainsKey(t.id))
		{
			things[t.id] = t;
			powerDirty = true;
	        t.role = this;
		}
	}
	
	/// <summary>
	/// Special things are only decremented and stay in the dictionary even at zero or below,
	/// without marking power stale. Other things are removed once their count reaches 0.
	/// </summary>
	protected void RemoveThing(Thing t)
	{
		if (t.type != Thing.ThingType.Special)
		{
			if ((--t.count) <= 0)
			{
				things.Remove(t.id);
				powerDirty = true;
			}
		}
		else
		{
			t.count --;
		}
	}
	
	/// <summary>
	/// Dictionary enumeration order decides which entry with the tid loses a unit.
	/// </summary>
	protected void RemoveThingByTid(string tid)
	{
		Thing thing = null;
		foreach (var pair in things)
		{
			if (pair.Value.tid == tid)
			{
				thing = pair.Value;
				break;
			}
		}
		if (thing != null)
		{
			RemoveThing(thing);
		}
	}

	public void Equip(string id, bool on = true)
	{
		var e = GetThing(id);
		if (e is Equipment)
		{
			((Equipment)e).Equip(on);
		}
	}
	
	private void CheckEquipRemoved(Thing t)
	{
		if (t is Equipment)
		{
			((Equipment)t).Equip(false);
		}
	}
	
	// 任命操作
	public int RoundAppointValue
	{
		get
		{
			return roundAppointValue;
		}
		set
		{
			roundAppointValue = value;
			EmitAppointChange(null);
		}
	}
	
	public int AppointValue
	{
		// The per-round part is rolled once while it is -1, as Power * (100 + r) / 100 with r from
		// -50 to 50. Power 200 and r -20 give 160. The total is floored at 0, and setting it emits
		// an appoint-change event.
		get
		{
			if (RoundAppointValue == -1)
			{
				RoundAppointValue = 
					Power 
						* (100+Random.Range(-50, 51)) 
							/ 100;
			}
			
			int ret = RealAppointValue + RoundAppointValue;
			
			if (ret < 0)
			{
				ret = 0;
			}
			return ret;
		}
	}
	
	int RealAppointValue
	{
		// Power minus the positive power of each appointment. Power 100 with appointment powers
		// 30, -5 and 20 gives 50. The result is also stored in appiontValue, which is saved.
		get
		{
			int value = Power;
			for (int i = 0; i < appoints.Count; i++)
			{
				int p = appoints[i].Power;
				if (p > 0)
				{
					value -= p;
				}
			}
			appiontValue = value;
			return value;
		}
	}
	
	private int appiontValue = 0;

	/// <summary>
	/// A round of int.MaxValue marks an open-ended appointment.
	/// </summary>
	public RoleAppoint GetAppoint(string tid, int round = int.MaxValue)
	{
		return appoints.Find((x)=>{return x.tid==tid && x.round==round;});
	}
	
	public RoleAppoint GetAppointExcept(string tid, int round = int.MaxValue)
	{
		return appoints.Find((x)=>{return x.tid==tid && x.round!=round;});
	}

	public List<RoleAppoint> GetAppoints(int round = int.MaxValue)
	{
		return appoints.FindAll((x)=>{return x.round==round;});
	}
	
	public List<RoleAppoint> GetAppointsExcept(int round = int.MaxValue)
	{
		return appoints.FindAll((x)=>{return x.round!=round;});
	}
	// 任命角色
	public string Appoint(string tid, int round = int.MaxValue, Role role = null)
	{
		if (role == null)
		{
			role = RoleSystem.active.GetRole(tid);
		}
		
		if (AppointValue < RoleAppoint.NeedPower(role, round))
		{
			return G.S(2010);
		}

		if (!appoints.Exists((x)=>{return x.tid==tid && x.round==round;}))
		{
			var appoint = new RoleAppoint(tid, round, role);
			var gs = (Framework.AlsaTia.Small.GameSmall)Framework.AlsaTia.GameBase.active;
			appoint.appointRound = gs.round;
			appoints.Add(appoint);
			EmitAppointChange(appoint);
			return "";
		}
		return G.S(2011);
	}
	
	public string Appoint(Role role, int round = int.MaxValue)
	{
		return Appoint(role.tid, round, role);
	}
	
	public void Disappoint(string tid, int round = int.MaxValue)
	{
		// The event fires only when something was removed.
		int removed = appoints.RemoveAll((x)=>{return x.tid==tid && x.round==round;});
		if (removed > 0)
		{
			EmitAppointChange(null);
		}
	}
	
	public List<RoleAppoint> CheckAppoint(int round)
	{
		// Returns appointments whose round is at or before the given round; open-ended ones match
		// only when round is int.MaxValue.
		return appoints.FindAll((x)=>{return round >= x.round;});
	}
	
	protected void EmitAppointChange(RoleAppoint a)
	{
		Common.EmitEvent("role_set_appoint", a, this);
	}
	
	// 调查失败时修正结果
	public bool CheckDrop(string tid)
	{
		// A role's own "drop" list takes precedence: each entry pairs a tid with a percent chance,
		// and tids not listed always drop. Without that list, the thing's config "drop" percent is
		// rolled, and 100 skips the roll.
		bool ok = true;
		string s = Data["drop"].AsString();
		if (s.Length> 0)
		{
			Common.VisitField(s, 
				(item)=>{
					if (item[0] == tid)
						ok = Common.RandomCheck(Framework.ClassExtention.AsInt(item[1]), 100);
				}, '-');
		}
		else
		{
			var tj= App.Config.GetJson("thing", tid);
			int drop = tj["drop"].AsInt();
			if (drop != 100)
			{
				ok = Common.RandomCheck(drop, 100);
			}
		}
		return ok;
	}

	public Role lastFighter;
	// 任命角色战斗
	public int FightAppointed(RoleAppoint a)
	{
		// Marks the appointed role and the appointment as having fought. An open-ended appointment
		// is removed before the fight is resolved.
		a.role.Fighted = true;
		a.fighted = true;
		lastFighter = a.role;
		
		// 战斗功能是任命期间触发的，对于无期限任命，则战斗结束后自动解除。
		if (a.round == int.MaxValue)
		{
			Disappoint(a.tid, a.round);
		}
		return Fight(a.role);
	}
	
	public int Fight(Role role)
	{
		EventLog.Begin();
		App.Sound.PlayEffect(5, null);
		// Strictly higher power wins, so a tie counts as a loss. On a win, droppable non-RoleState
		// things are copied to this role by tid and count; the opponent's inventory is not reduced
		// here. The method returns 0 for a win and 1 for a loss.
		if (this.Power > role.Power)
		{
            // 胜利，获得对手物品
            var things = role.GetThings();
            var info = "";
            var dropThing = new List<Thing>();
            for (int i = 0; i < things.Count; i++)
            {
            	var thing = things[i];
            	if (thing.type != Thing.ThingType.RoleState)
            	{
            		if (role.CheckDrop(thing.tid))
            		{
            			dropThing.Add(thing);
            			if (info.Length == 0)
			            {
            				info = thing.Name+"*"+thing.count;
            			}
            			else
            			{
            				info += ","+thing.Name+"*"+thing.count;
            			}
            		}
            	}
            }

			if (info.Length == 0)
            {
				info = G.S(2066);
			}
			
			int health = CheckHurt(role);
            // CheckHurt never returns a positive value, so no hurt is shown as "+0".
            var message = G.F(2006, role.Name, info, health<0?health.ToString():"+"+health);
            
			EventLog.Good(message, G.S(2007));
  			Common.EmitEvent("role_fight", this, role, 0);// 0win
  			for (int i = 0; i < dropThing.Count; i++)
  			{
				AddThing(dropThing[i].tid, dropThing[i].count);
  			}
			EventLog.End();
			Framework.AlsaTia.Small.GameSmall.AddStat("win", 1);
			return 0;
		}
		
        
        // 失败，自己财产洗牌
		
		int loss = role.Power * Random.Range(1, 10) / 100;
		
		AddPower(-loss);
		
		int hurt = CheckHurt(role, false);
		string msg = G.F(2008, role.Name, loss, hurt<0?hurt.ToString():"+"+hurt);
		EventLog.Bad(msg, G.S(2007));
		Common.EmitEvent("role_fight", this, role, 1);// 1lose
		EventLog.End();
		Framework.AlsaTia.Small.GameSmall.AddStat("lose", 1);
		return 1;
	}
	
	public int Fight(string id)
	{
		var role = RoleSystem.active.GetRole(id);
		return Fight(role);
	}
	
	/// <summary>
	/// 根据胜负与对手差距计算伤害
	/// 先计算伤害几率，再计算伤害几率内的伤害
	/// </summary>
	/// <returns>返回伤害</returns>
	/// <param name="enemy">Enemy.</param>
	/// <param name="win">If set to <c>true</c> win.</param>
	private int CheckHurt(Role enemy, bool win = true)
	{
		// 差距：-100%~100%对应0%~100%概率
		int diff = (enemy.Power - Power) * 100 / enemy.Power;
		// 伤害几率
		int hurtChance = 0;
		// 伤害值
		float hurtValue = 0;
		if (diff <= -100)
		{
			hurtChance = 1;
			hurtValue = 0.01f;
		}
		else
		if (diff < 0)
		{
			// 差距 100(0%)~1~(99%)
			int newDiff = 100+diff;
			// 伤害几率
			hurtChance = newDiff * 2;
			// 伤害值
			hurtValue = (newDiff / 4) / 100f;
		}
		else 
		if (diff < 100)
		{
			// 差距 0(50%)~99(99%)
			hurtChance = (diff * 2);
			hurtValue = (diff/2) / 100f;

		}
		else
		{
			// 伤害几率
			hurtChance = diff;
			// 伤害值
			hurtValue = hurtChance /100f;
		}
		
		int ret = 0;
		if (Common.RandomCheck(hurtChance, 100))
		{
			// Random.Range(-10, 10) gives -10 to 9, scaling the hurt to between 90% and 109%.
			// Health goes through its setter, so hurt can end the game.
			ret = (int)(100f*hurtValue * (100+Random.Range(-10, 10))/100f);
		}

		Health -= ret;
		ret = -ret;
		return ret;
	}
	
	// 每回合更新力量
	public void UpdateRound()
	{
		if (initPower == -1)
		{
			initPower = Power;
		}
		int p = Random.Range(-40, 20) * initPower / 100;
		p += initPower;

		AddPower(p - Power);
	}
	
	// 物品每回合更新力量
	public void UpdateThingRound()
	{
		// Iterates a copy so a thing's UpdateRound can add or remove inventory entries without
		// invalidating the enumeration.
		List<Thing> ts = new List<Thing>(things.Values);
		foreach (var thing in ts)
		{
			thing.UpdateRound();
		}
	}
}
