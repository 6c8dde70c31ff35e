/*
 * Applies a usable item's effect to a role, which defaults to the owner, according to param0. With
 * 0 it adds to a named property. With 1 it grants or removes the things listed in param1,
 * optionally picking a single entry by the weights in param3. Each result is logged as good or
 * bad. Afterwards one copy is removed from the role: a unique instance by its id, otherwise one
 * count by tid.
 */
using System;
using Framework;

public class Item : Thing
{
	public override void Use (Role role = null)
	{
		if (role == null)
		{
			role = this.role;
		}
		var subtype = Data["param0"].AsInt();
		switch(subtype)
		{
			case 0:
				var prop = Data["param1"].AsString();
				// The third argument is true only when param3 is 1. The returned value sets the
				// sign shown and whether the log is good or bad.
				var value = role.AddProp(prop, Data["param2"].AsInt(), Data["param3"].AsInt() == 1);
				var msg = G.F(AutoUse == true? 2081: 2074, BaseObjectUtil.Name(Data), Role.GetPropName(prop), value < 0? value.ToString(): "+" + value.ToString());
				if (value >= 0)
				{
					EventLog.Good(msg, G.S(2075));
				}
				else
				{
					EventLog.Bad(msg, G.S(2075));
				}
				break;
			case 1:
			{
				var param1 = Data["param1"].AsString();
				var param3 = Data["param3"].AsString();
				int[] weights = null;
				// A param3 of "0" means no weighting, so every entry in param1 is applied.
				// Otherwise param3 holds one weight per param1 entry, and RandomWeight returns the
				// index of the single entry kept.
				if (param3 != "0")
				{
					var weightTexts = param3.Split(new char[]{';'});
					weights = new int[weightTexts.Length];
					for (int i = 0; i < weightTexts.Length; i ++)
					{
						weights[i] = weightTexts[i].AsInt();
					}
				}
				var items = param1.Split(new char[]{';'});
				if (weights != null)
				{
					var picked = items[Common.RandomWeight(weights)];
					items = new string[]{picked};
				}

				foreach (var itemString in items)
				{
					// Each entry is "tid", "tid=count" or "tid=min=max".
					items = itemString.Split(new char[]{'='});
					AddThing(items);
				}
			}
			break;
		}
		if (Unique)
		{
			role.RemoveThing(id);
		}
		else
		{
			role.RemoveThing(tid, 1);
		}
	}

	/// <summary>
	/// Count defaults to 1. With a max field it is drawn from min to max inclusive, so "x=2=5"
	/// gives 2 to 5. A negative count removes that many. A param2 of 1 swaps the good or bad log
	/// without changing the action.
	/// </summary>
	void AddThing(string[] item)
	{
		var count = item.Length <= 1? 1: item[1].AsInt();
		if (item.Length > 2)
		{
			var countMax = item[2].AsInt();
			count = UnityEngine.Random.Range(count, countMax + 1);
		}
		
		if (tid == "3203" || tid == "3204")
		{
			if (count == 0)
			{	// 匹诺曹，小熊维尼 经验增加为0则不提示
				return;
			}
		}

		var thing = App.Config.GetJson("thing", item[0]);
		var msg = G.F(AutoUse == true? 2081: 2074, BaseObjectUtil.Name(Data), BaseObjectUtil.Name(thing), count <= 0? count.ToString(): "+" + count.ToString());

		var sign = count >= 0;
		if (Data["param2"].AsInt() == 1)
		{	// 取反
			sign = !sign;
		}

		if (sign)
		{
			EventLog.Good(msg, G.S(2075));
		}
		else
		{
			EventLog.Bad(msg, G.S(2075));
		}
		// A zero count is still logged but changes nothing.
		if (count != 0)
		{
			if (count > 0)
			{
				role.AddThing(item[0], count);
			}
			else
			{
				role.RemoveThing(item[0], -count);
			}
		}
	}
}
