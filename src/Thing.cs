/*
 * The base for everything a role can own, with each thing backed by a row of the "thing" config
 * table. Properties read that row, and prices are doubled by moneyRatio. Subclasses override Use,
 * UpdatePower and the serialization pair, and setting role calls OnRoleSet. id, type, count and
 * the two params are instance state saved with the base fields.
 */
using Framework;

public class Thing : BaseObject
{
	/// <summary>
	/// Bit flags, so a single value can select several kinds, as AllExceptSkill does. ThingFactory
	/// maps config type n to bit n-1, so config type 5 is Special.
	/// </summary>
	public enum ThingType
	{
		None = 0,
		Skill = 1 << 0,
		Equipment = 1 << 1,
		Item = 1 << 2,
		Pet = 1 << 3,
		Special = 1 << 4,
		RoleState = 1 << 5,

		All = Skill | Equipment | Item | Pet | Special | RoleState,
		AllExceptSkill = All & ~Skill,
	}

	public const string moneyId = "5001";
	public const float moneyRatio = 2f;

	/// <summary>
	/// For unique things this is a negative number from ThingFactory; otherwise it equals tid.
	/// </summary>
	public string id;
	public ThingType type;
	public int count = 1;
	
	public string param1 = string.Empty;
	public string param2 = string.Empty;
	
	private Role _role;

	public Role role
	{
		get { return _role; }
		set
		{
			_role = value;
			OnRoleSet();
		}
	}

	public int Price
	{
		get { return (int)(Data["price"].AsInt() * moneyRatio); }
	}
	public int SubType
	{
		get { return Data["param0"].AsInt(); }
	}

	public virtual string Icon
	{
		get
		{
			return Data["icon"].AsString();
		}
	}

	protected override string Table
	{
		get { return "thing"; }
	}

	public bool Unique
	{
		get { return Data["unique"].AsInt() == 1; }
	}

	public int UseType
	{
		get { return Data["use"].AsInt(); }
	}

	public bool CanUse
	{
		get { return Data["use"].AsInt() > 0; }
	}

	public bool AutoUse
	{
		get { return Data["auto_use"].AsInt() == 1; }
	}

	public static bool IsUnique(string tid)
	{
		var data = App.Config.GetJson("thing", tid);
		return data["unique"].AsInt() == 1;
	}

	public static bool IsSpecial(string tid)
	{
		var data = App.Config.GetJson("thing", tid);
		return data["type"].AsInt() == 5;
	}

	public virtual void Use(Role role = null)
	{
		
	}

	public virtual int UpdatePower()
	{
		return Data["power"].AsInt();
	}

	protected virtual void OnRoleSet() {}

	public virtual void UpdateRound() {}

	/// <summary>
	/// When given d, it fills d and returns an empty string. With null it builds a new object and
	/// returns its JSON text. The subclasses follow the same pattern, passing their d down to base.
	/// param1 and param2 are written only when non-empty, and Deserialize keeps the empty defaults
	/// when they are absent.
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
		d["id"] = id;
		d["type"] = (int)type;
		d["count"] = count;

		if (param1 != string.Empty)
		{
			d["param1"] = param1;
		}
		if (param2 != string.Empty)
		{
			d["param2"] = param2;
		}

		if (returnString)
		{
			return d.ToString();
		}
		return string.Empty;
	}

	public override void Deserialize(string s, JsonObject d = null)
	{
		if (d == null)
		{
			d = JSON.DeserializeObject<JsonObject>(s);
		}
		id = d["id"].AsString();
		type = (ThingType)d["type"].AsInt();
		count = d["count"].AsInt();
		if (d.ContainsKey("param1"))
		{
			param1 = d["param1"].AsString();
		}
		if (d.ContainsKey("param2"))
		{
			param2 = d["param2"].AsString();
		}
		
		base.Deserialize(s, d);
	}
}
