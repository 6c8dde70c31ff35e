/*
 * Equipment can be switched on or off, with the state held as 0 or 1. Switching one on first
 * switches off any equipment of the same subtype that the owning role is wearing. Each change
 * emits an "equip" event. While it is on, its param1 value is added to the base power. The state
 * is saved under "state" next to the base Thing fields.
 */
using Framework;

public class Equipment : Thing
{
	private int state = 0;

	public bool IsOn
	{
		get { return state == 1; }
		set { state = value == false? 0: 1; }
	}
	
	public int Power
	{
		get { return Data["param1"].AsInt(); }
	}

	/// <summary>
	/// Does nothing if the item is already in the requested state. Same-subtype items are cleared
	/// before IsOn changes, and role.AddPower(0) is called only after the change.
	/// </summary>
	public void Equip(bool on)
	{
		if (IsOn != on)
		{
			if (on)
			{
				ChangeEquip();
			}
			IsOn = on;
			Common.EmitEvent("equip", this);
			role.AddPower(0);
		}
	}

	public override int UpdatePower()
	{
		return base.UpdatePower() + (IsOn == false? 0: Power);
	}

	/// <summary>
	/// Returns the last item it switched off, or null. This item is still off when the loop runs,
	/// so it never matches itself.
	/// </summary>
	private Equipment ChangeEquip()
	{
		var equipments = role.GetThings(ThingType.Equipment);
		Equipment currEquip = null;
		foreach (Thing thing in equipments)
		{
			var equip = (Equipment)thing;
			if (equip.SubType == SubType && equip.IsOn)
			{
				currEquip = equip;
				equip.IsOn = false;
				Common.EmitEvent("equip", currEquip);
			}
		}
		return currEquip;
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
		d["state"] = state;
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
		state = d["state"].AsInt();
		base.Deserialize(s, d);
	}
}
