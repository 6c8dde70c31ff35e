using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;

/// <summary>
/// An appointment of the role tid until the given round; int.MaxValue means it has no end. While
/// its duel is still to come it holds part of the appointer's power.
/// </summary>
public class RoleAppoint : BaseObject
{
	/// <summary>
	/// An appointment this many rounds long, or longer, costs the role's whole power.
	/// </summary>
	private const int fullPowerRounds = 10;

	public int round;
	public int appointRound;
	public bool fighted;
	/// <summary>
	/// The cost paid when the appointment was made, kept so later changes of the role's power do
	/// not change what it holds.
	/// </summary>
	private int power;
	private Role _role;

	public RoleAppoint()
	{
	}

	public RoleAppoint(string tid, int round, Role role)
	{
		this.tid = tid;
		this.round = round;
		_role = role;
		power = NeedPower(role, round);
	}

	/// <summary>
	/// Looked up from tid on first read, not on load, because the player is loaded before the
	/// systems that restore generated roles.
	/// </summary>
	public Role role
	{
		get
		{
			if (_role == null)
			{
				_role = RoleSystem.active.GetRole(tid);
			}
			return _role;
		}
	}

	public bool Fighted
	{
		get
		{
			return fighted;
		}
		set
		{
			fighted = value;
		}
	}

	/// <summary>
	/// The appointer's power held by this appointment; a fought duel holds nothing.
	/// </summary>
	public int Power
	{
		get
		{
			if (fighted)
			{
				return 0;
			}
			return power;
		}
	}

	/// <summary>
	/// A tenth of the role's power for each round from now to the end round, at least one round and
	/// at most the whole power. For example, power 50 over 3 rounds costs 15; no end round costs 50.
	/// </summary>
	public static int NeedPower(Role role, int round)
	{
		int rounds = fullPowerRounds;
		if (round != int.MaxValue)
		{
			var gs = (GameSmall)GameBase.active;
			long left = (long)round - gs.round;
			if (left < fullPowerRounds)
			{
				rounds = left < 1 ? 1 : (int)left;
			}
		}
		return (int)((long)role.Power * rounds / fullPowerRounds);
	}

	/// <summary>
	/// With no object given, this builds one and returns its JSON text; when filling a parent's
	/// object it returns "".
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

		d["round"] = round;
		d["appointRound"] = appointRound;
		d["fighted"] = fighted ? 1 : 0;
		d["power"] = power;

		if (returnString)
		{
			return d.ToString();
		}
		return string.Empty;
	}

	/// <summary>
	/// The role is not resolved here; see role.
	/// </summary>
	public override void Deserialize(string s, JsonObject d = null)
	{
		if (d == null)
		{
			d = JSON.DeserializeObject<JsonObject>(s);
		}

		round = d["round"].AsInt();
		appointRound = d["appointRound"].AsInt();
		fighted = (d["fighted"].AsInt() == 1);
		power = d["power"].AsInt();

		base.Deserialize(s, d);
	}
}
