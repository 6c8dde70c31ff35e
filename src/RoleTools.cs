using System.Collections.Generic;
using Framework;

/// <summary>
/// Helpers for special relation flags: names, ratings, differences and relation cards.
/// </summary>
public static class RoleTools
{
	/// <summary>
	/// Bit k is named by string 3040 + k; several flags are joined with ",", and none gives "".
	/// </summary>
	public static string SpeicialRelationTypeString(RoleFeel.SpeicialRelationType t)
	{
		var names = new List<string>();
		int k = 0;
		for (var sp = RoleFeel.SpeicialRelationType.Min; sp <= RoleFeel.SpeicialRelationType.SupporterOut; sp = (RoleFeel.SpeicialRelationType)((int)sp << 1))
		{
			if ((t & sp) != 0)
			{
				names.Add(G.S(3040 + k));
			}
			k++;
		}
		return string.Join(",", names.ToArray());
	}

	/// <summary>
	/// Every relation but SupporterOut is good.
	/// </summary>
	public static bool IsGood(RoleFeel.SpeicialRelationType t)
	{
		return t != RoleFeel.SpeicialRelationType.SupporterOut;
	}

	/// <summary>
	/// Fills new lists, one single flag an entry: added holds the flags in now but not in before,
	/// removed the reverse.
	/// </summary>
	public static void DiffFrom(RoleFeel.SpeicialRelationType now, RoleFeel.SpeicialRelationType before
		, ref List<RoleFeel.SpeicialRelationType> added, ref List<RoleFeel.SpeicialRelationType> removed)
	{
		added = new List<RoleFeel.SpeicialRelationType>();
		removed = new List<RoleFeel.SpeicialRelationType>();
		for (var sp = RoleFeel.SpeicialRelationType.Min; sp <= RoleFeel.SpeicialRelationType.SupporterOut; sp = (RoleFeel.SpeicialRelationType)((int)sp << 1))
		{
			bool inNow = (now & sp) != 0;
			bool inBefore = (before & sp) != 0;
			if (inNow && !inBefore)
			{
				added.Add(sp);
			}
			else if (inBefore && !inNow)
			{
				removed.Add(sp);
			}
		}
	}

	/// <summary>
	/// The tid of the relation card the player holds for a good relation; "" when it has none.
	/// </summary>
	public static string GoodBuffer(RoleFeel.SpeicialRelationType t)
	{
		switch (t)
		{
		case RoleFeel.SpeicialRelationType.Master:
			return "6101";
		case RoleFeel.SpeicialRelationType.Lover:
			return "6102";
		case RoleFeel.SpeicialRelationType.Relative:
			return "6103";
		}
		return string.Empty;
	}
}
