/*
 * A skill's power grows with the square of its level, which is capped at param2. Its money cost
 * grows linearly with the level. The level is saved next to the base Thing fields.
 */
using Framework;

public class Skill : Thing
{
	private int level = 0;

	public int Level
	{
		get { return level; }
		// Only the upper bound is clamped. role must be set, since AddPower(0) is called on it
		// after each assignment.
		set
		{
			int max = MaxLevel;
			level = value;
			if (level > max)
			{
				level = max;
			}
			role.AddPower(0);
		}
	}

	public int MaxLevel
	{
		get { return Data["param2"].AsInt(); }
	}

	/// <summary>
	/// Computed as param1 * (2 * level + 1) * 2; with param1 10 at level 3 that is 140.
	/// </summary>
	public int NeedMoney
	{
		get { return (int)(Data["param1"].AsInt() * (level * 2 + 1) * moneyRatio); }
	}

	/// <summary>
	/// With no argument it uses MaxLevel. For example, param0 5 at level 3 adds 45 to the base
	/// power.
	/// </summary>
	public int CalcPower(int level = -1)
	{
		if (level == -1)
		{
			level = MaxLevel;
		}
		int power = base.UpdatePower();
		power += Data["param0"].AsInt() * level * level;
		return power;
	}

	public override int UpdatePower()
	{
		return CalcPower(level);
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
		d["level"] = level;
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
		level = d["level"].AsInt();
		base.Deserialize(s, d);
	}
}
