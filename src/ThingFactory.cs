/*
 * Builds a Thing of the matching subclass from a tid's config row. SetParam stores one-shot
 * parameters that the next Create copies and then clears. Unique things get ids from a descending
 * counter; other things use their tid.
 */
using Framework;

public class ThingFactory
{
	private static int uid = 0;
	
	/// <summary>
	/// Pre-decrements, so ids run -1, -2 and so on.
	/// </summary>
	private static string Uid
	{
		get { return (--uid).ToString(); }
	}

	private static string param1 = string.Empty;
	private static string param2 = string.Empty;

	/// <summary>
	/// With one argument param2 keeps its earlier value. Arguments are cast to string.
	/// </summary>
	public static void SetParam(params object[] args)
	{
		param1 = (string)args[0];
		if (args.Length > 1)
		{
			param2 = (string)args[1];
		}
	}

	public static void ClearParam()
	{
		param1 = string.Empty;
		param2 = string.Empty;
	}

	public static Thing Create(string tid)
	{
		var json = App.Config.GetJson("thing", tid);
		var unique = json["unique"].AsInt() == 1;
		Thing thing = null;
		// Config type n becomes flag 1 << (n - 1). Special and unmatched values fall back to a
		// plain Thing.
		var type = (Thing.ThingType)(1 << (json["type"].AsInt() - 1));

		switch(type)
		{
			case Thing.ThingType.Skill:
				thing = new Skill();
				break;
			case Thing.ThingType.Equipment:
				thing = new Equipment();
				break;
			case Thing.ThingType.Item:
				thing = new Item();
				break;
			case Thing.ThingType.Pet:
				thing = new Pet();
				break;
			case Thing.ThingType.RoleState:
				thing = new RoleState();
				break;
			default:
				thing = new Thing();
				break;
		}

		if (thing != null)
		{
			thing.tid = tid;
			thing.type = type;
			if (unique)
			{
				thing.id = Uid;
			}
			else
			{
				thing.id = tid;
			}
			thing.param1 = param1;
			thing.param2 = param2;
			// Clearing here means a later Create without SetParam starts with empty params.
			ClearParam();
			thing.Init();
		}
		return thing;
	}
}
