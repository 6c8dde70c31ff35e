/*
 * Base for game subsystems: it keeps the GameSmall from GameBase.active at Init, exposes its
 * player, and offers empty lifecycle and save hooks for subclasses to override.
 */
using UnityEngine;
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;

public class GameSystem : BaseScript
{
	[HideInInspector]
	public GameSmall g;

	public Role player
	{
		get
		{
			return g.player;
		}
	}

	protected override void Init()
	{
		base.Init();
		// A g assigned beforehand is kept.
		if (!g)
		{
			g = (GameSmall)GameBase.active;
		}
	}

	public virtual void _Start()
	{
	}

	public virtual void _Stop()
	{
	}

	public virtual void _Update()
	{
	}

	public virtual void _UpdateRound()
	{
	}

	public virtual string Serialize(JsonObject d = null)
	{
		return string.Empty;
	}

	public virtual void Deserialize(string s, JsonObject d = null)
	{
	}
}
