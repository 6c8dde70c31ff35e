/// <summary>
/// One role's record about another role: how it feels about it and their special relations.
/// </summary>
public class RoleFeel
{
	/// <summary>
	/// Single-bit flags, so one record can hold several relations. Min and SupporterOut are the
	/// first and the last, for walking them with a left shift.
	/// </summary>
	[System.Flags]
	public enum SpeicialRelationType
	{
		Master = 1,
		Min = Master,
		Lover = 2,
		Relative = 4,
		SupporterOut = 8,
	}

	public int feel; // 好感度
	public SpeicialRelationType relation; // 特殊关系

	public int Feel
	{
		get
		{
			return feel;
		}
		set
		{
			feel = value;
		}
	}

	public SpeicialRelationType Relation
	{
		get
		{
			return relation;
		}
		set
		{
			relation = value;
		}
	}
}
