/*
 * Loads the "event" config rows into EventData triggers and, each round, shuffles them, filters
 * them by per-event run counts and any pending choice, and fires those whose semicolon-joined
 * Condition list holds and whose chance roll passes. DoEvent reads a row's type and applies it:
 * item change, stat change, appointment, two-button choice, relation change, branching into other
 * events, or fight, message and variable setting. Every run is logged through EventLog and counted
 * toward the row's limit. A choice parks its id in ChoiceEvent until a button clears it.
 * Variables, run counts and the pending choice are saved, restored, and cleared on _Stop.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Framework;
using Framework.AlsaTia;
using System.Linq;
using Framework.AlsaTia.Small;

public class GameEventSystem : GameSystem
{
	/// <summary>
	/// Set in Init; Condition reads "v" operands through it.
	/// </summary>
	public static GameEventSystem active;
	/// <summary>
	/// Holds only rows with id above 100 and a positive chance or a place chance, and is reordered
	/// by every CheckEvent pass.
	/// </summary>
	List<EventData> eventData = new List<EventData>();
	/// <summary>
	/// Event id to number of DoEvent runs, kept only for rows whose configured limit is positive.
	/// </summary>
	Dictionary<string, int> eventLimit = new Dictionary<string, int>();
	/// <summary>
	/// Id of the choice already shown in this session. It is not saved, so after loading it differs
	/// from choiceEvent and _Start shows the restored choice again.
	/// </summary>
	string currentChoiceEvent = string.Empty;
	string choiceEvent = string.Empty;
	/// <summary>
	/// Named integers written by type 7 subtype 2 and read by "v" condition operands.
	/// </summary>
	Dictionary<string, int> variables = new Dictionary<string, int>();

	#region Condition
	/// <summary>
	/// One "left operator right" test from the config text, evaluated by converting it to bool.
	/// </summary>
	class Condition
	{
		/// <summary>
		/// Every value after None equals its OperatorTag index plus one, which the constructor
		/// relies on.
		/// </summary>
		public enum Operator
		{
			None = 0,
			Min,
			GreaterEqual = Min,
			LessEqual,
			NotEqual,
			Greater,
			Less,
			Equal,
			NotContain,
			Contain,
			Max,
		}
		/// <summary>
		/// The constructor takes the first tag in this order found anywhere in the text, so the
		/// two-character tags must precede "&gt;", "&lt;", "=" and ":". For example, "v3&gt;=2"
		/// matches "&gt;=" rather than "&gt;".
		/// </summary>
		public static string[] OperatorTag = new string[] {
			">=", "<=", "!=", ">", "<", "=", "!:", ":"
		};
		/// <summary>
		/// GetValue matches any substring of this text, so a name such as "al" is also caught and
		/// reads only its first letter.
		/// </summary>
		static string rolePropNames = "palhi";
		public string a;
		public string b;
		public Operator opr;

		/// <summary>
		/// If no tag is found, opr stays None, the whole text becomes a, and b stays null.
		/// </summary>
		public Condition(string c)
		{
			for (int i = 0; i < OperatorTag.Length; ++i)
			{
				var t = OperatorTag[i];
				var n = c.IndexOf(t);
				if (n != -1)
				{
					// For "v3>=2", ">=" is at index 2, so opr is GreaterEqual, a is "v3" and b is
					// "2".
					opr = (Operator)(1 + i);
					a = c.Substring(0, n);
					b = c.Substring(n + t.Length);
					break;
				}
			}
			if (opr == Operator.None)
			{
				a = c;
			}
		}

		/// <summary>
		/// Each read re-resolves the operand, so a "d" dice operand rolls again on every access.
		/// </summary>
		public int ValueA
		{
			get { return GetValue(a); }
		}
		public int ValueB
		{
			get { return GetValue(b); }
		}

		/// <summary>
		/// Role property letters are checked first, then the first character selects the source.
		/// For example, "m" reads the money count, "t12" reads the count of thing 12, "c5" gives 5,
		/// "d6" rolls Common.RandomValue(6), and unprefixed text is parsed as a number.
		/// </summary>
		public int GetValue(string name)
		{
			var g = (GameSmall)GameBase.active;
			var role = g.player;
			int index = rolePropNames.IndexOf(name);
			if (index != -1)
			{
				var s = rolePropNames.Substring(index, 1);
				return role.GetProp(s);
			}

			// Only the "m" and "t" cases break out to the thing-count lookup at the end; the other
			// cases return directly.
			var thingId = name;
			switch (name.Substring(0, 1))
			{
				case "m":
					thingId = Thing.moneyId;
					break;
				// Returns 0 when the player has no relation record or no entry for that role.
				case "r": // 关系值
					var roleId = name.Substring(1);
					var relation = RelationSystem.active.GetRelation(role.tid, false);
					if (relation != null)
					{
						var feel = relation.GetFeel(roleId, false);
						if (feel != null)
						{
							return (int)feel.relation;
						}
					}
					return 0;
				case "f": // 对方对我的好感度
					var roleId2 = name.Substring(1);
					var relation2 = RelationSystem.active.GetRelation(role.tid, false);
					if (relation2 != null)
					{
						var feel2 = relation2.GetFeel(roleId2, false);
						if (feel2 != null)
						{
							return feel2.feel;
						}
					}
					return 0;
				// The digits after "n" give the special relation type, and the result is how many
				// roles the player holds in it.
				case "n": // 特殊关系数量
					var relation3 = RelationSystem.active.GetRelation(role.tid, false);
					if (relation3 != null)
					{
						var type = name.Substring(1).AsInt();
						return relation3.GetRoles((RoleFeel.SpeicialRelationType)type).Count;
					}
					return 0;
				case "c": // 常量
					return name.Substring(1).AsInt();
				case "v": // 变量
					return GameEventSystem.active.GetVar(name.Substring(1), 0);
				case "t": // 道具
					thingId = thingId.Substring(1);
					break;
				case "d": // 骰子
					return Common.RandomValue(name.Substring(1).AsInt());
				default:
					return name.AsInt();
			}
			return role.GetThingCount(thingId);
		}

		/// <summary>
		/// None is true for any nonzero value. Contain and NotContain test bit overlap, so "6:4" is
		/// true because 6&amp;4 is 4, and "6!:1" is true because 6&amp;1 is 0.
		/// </summary>
		public static implicit operator bool(Condition a)
		{
			var r = true;
			switch (a.opr)
			{
				case Operator.None:
					r = a.ValueA != 0;
					break;
				case Operator.GreaterEqual:
					r = a.ValueA >= a.ValueB;
					break;
				case Operator.LessEqual:
					r = a.ValueA <= a.ValueB;
					break;
				case Operator.NotEqual:
					r = a.ValueA != a.ValueB;
					break;
				case Operator.Greater:
					r = a.ValueA > a.ValueB;
					break;
				case Operator.Less:
					r = a.ValueA < a.ValueB;
					break;
				case Operator.Equal:
					r = a.ValueA == a.ValueB;
					break;
				case Operator.NotContain:
					r = (a.ValueA & a.ValueB) == 0;
					break;
				case Operator.Contain:
					r = (a.ValueA & a.ValueB) != 0;
					break;
			}
			return r;
		}
	}
	#endregion

	/// <summary>
	/// Trigger for one configured event: base chance, optional per-place chance overrides, an
	/// AND-ed condition list and a run limit.
	/// </summary>
	class EventData
	{
		public string id;
		public float chance;
		public Condition[] conds;
		public int limit;
		Dictionary<string, float> placeChances = null;

		/// <summary>
		/// placeChance has the form "place-chance;place-chance", so "3-0.5;7-1" gives place 3 a
		/// chance of 0.5. Each segment needs a "-".
		/// </summary>
		public EventData(string id, float chance, string cond, string placeChance = "", int limit = 0)
		{
			this.id = id;
			this.chance = chance;
			this.limit = limit;
			this.InitCondition(cond);
			if (!string.IsNullOrEmpty(placeChance))
			{
				this.placeChances = new Dictionary<string, float>();
				var a = placeChance.Split(';');
				foreach (var i in a)
				{
					var b = i.Split('-');
					this.placeChances[b[0]] = b[1].AsFloat();
				}
			}
		}

		/// <summary>
		/// The chance is rolled only after every condition passes. A listed current PlaceId
		/// replaces the base chance instead of combining with it.
		/// </summary>
		public bool Check()
		{
			if (CheckCondition())
			{
				var c = chance;
				var g = (GameSmall)GameBase.active;
				if (this.placeChances != null && placeChances.ContainsKey(g.PlaceId))
				{
					c = placeChances[g.PlaceId];
				}
				return Common.RandomCheck(c);
			}
			return false;
		}

		/// <summary>
		/// Empty text leaves conds null, which CheckCondition treats as passing. Split always
		/// returns at least one piece, so a non-empty text yields at least one Condition.
		/// </summary>
		void InitCondition(string c)
		{
			if (c.Length > 0)
			{
				var cs = c.Split(';');
				if (cs.Length > 0)
				{
					this.conds = new Condition[cs.Length];
					for (int i = 0; i < cs.Length; i++)
						conds[i] = new Condition(cs[i]);
				}
			}
		}

		/// <summary>
		/// Stops at the first false condition, so later operands (including dice) are not
		/// evaluated.
		/// </summary>
		public bool CheckCondition()
		{
			if (conds != null && conds.Length > 0)
			{
				var r = true;
				var cs = this.conds;
				foreach (var c in cs)
				{
					if (!c)
					{
						r = false;
						break;
					}
				}
				return r;
			}
			return true;
		}
	}

	/// <summary>
	/// Sets active before loading the config, so Condition lookups work once events exist.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		GameEventSystem.active = this;

		this.InitEvent();
	}

	public override void _UpdateRound()
	{
		CheckEvent();
	}

	/// <summary>
	/// Shows a pending choice restored by Deserialize. The currentChoiceEvent check keeps a choice
	/// already on screen from being shown twice.
	/// </summary>
	public override void _Start()
	{
		base._Start();
		if (!string.IsNullOrEmpty(ChoiceEvent) && currentChoiceEvent != ChoiceEvent)
		{
			DoEvent(ChoiceEvent);
		}
	}

	/// <summary>
	/// Clears session state only; the eventData loaded from config is kept for the next session.
	/// </summary>
	public override void _Stop()
	{
		base._Stop();
		choiceEvent = string.Empty;
		currentChoiceEvent = string.Empty;
		eventLimit.Clear();
		this.variables.Clear();
	}

	/// <summary>
	/// Rows with id 100 or less are never added, and rows with no chance anywhere are skipped.
	/// Skipped rows can still run by id through DoEvent, for example from type 6 branches or choice
	/// outcomes.
	/// </summary>
	void InitEvent()
	{
		var list = App.Config.GetJson("event");
		for (int i = 0; i < list.Count; i++)
		{
			var item = (JsonObject)list[i];
			var tid = item["id"].AsInt();
			if (tid > 100)
			{
				float chance = item["param1"].AsFloat();
				string placeChance = item["place_chance"].AsString();
				if (chance > 0 || placeChance != string.Empty)
					eventData.Add(new EventData(item["id"].AsString(), chance
						, item["cond"].AsString()
						, placeChance
						, item["limit"].AsInt()));
			}
		}
	}

	/// <summary>
	/// Choice events are recognised purely by an id starting with "4".
	/// </summary>
	bool IsChoiceEvent(string id)
	{
		return id != null && id.StartsWith("4");
	}

	/// <summary>
	/// Does nothing while GuideStep is 0.
	/// </summary>
	void CheckEvent()
	{
		if (App.Data.GuideStep == 0)
			return;

		// Choice events sort last, so stat and item events of the same round apply first; one
		// random key drawn per event shuffles the rest.
		eventData = eventData.OrderBy(e => IsChoiceEvent(e.id) ? 1 : 0).ThenBy(e => UnityEngine.Random.Range(0f, 1f)).ToList();
		
		for (int i = 0; i < eventData.Count; i++)
		{
			var item = eventData[i];
			// A limit of 0 means unlimited; otherwise the event fires only while its run count is
			// below the limit.
			if (item.limit == 0 || !eventLimit.ContainsKey(item.id) || eventLimit[item.id] < item.limit)
			{
				// Once a type 4 event sets ChoiceEvent during this pass, the remaining choice-id
				// events of the pass are skipped.
				if (ChoiceEvent == string.Empty || !IsChoiceEvent(item.id))
				{
					if (item.Check())
					{
						DoEvent(item.id);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs one event row by id inside its own EventLog Begin/End block, recursing for branches and
	/// choice outcomes. Ends by counting the run whenever the row's limit is positive, even if the
	/// chosen case changed nothing.
	/// </summary>
	void DoEvent(string id)
	{
		// Once the game is over, the event neither runs nor counts toward its limit.
		if (g.Over)
		{
			return;
		}

		EventLog.Begin();
		var jo = App.Config.GetJson("event", id);
		string s = string.Empty;
		var p0 = jo["param0"].AsInt();
		int type = jo["type"].AsInt();
		switch (type)
		{
			// Item change. param2 lists thing ids (one is picked), param3 gives "min;max"
			// inclusive, param4 1 makes the step a percentage of the player's count, param5 1
			// swaps good/bad logging, and param6 lists target roles or "0" for the player.
			case 1:
				string[] tids = jo["param2"].AsString().Split(';');
				string thingId = tids[Common.RandomValue(tids.Length, 0)]; // 资源模板id
				var segs = jo["param3"].AsString().Split(';');
				int step = segs[0].AsInt();
				if (segs.Length > 1)
					step = UnityEngine.Random.Range(step, segs[1].AsInt() + 1);
				bool percent = jo["param4"].AsInt() == 1;
				int count = player.GetThingCount(thingId);
				if (percent)
				{
					// Integer division truncates. With count 40 and step -10 the result is -4, but
					// with count 5 it is 0, which skips both the log and any change.
					step = UnityEngine.Mathf.Abs(count) * step / 100;
				}

				var json = App.Config.GetJson("thing", thingId);
				var name = BaseObjectUtil.Name(json);
				// Logging needs both a nonzero step and a text id, but AddThing below still runs
				// when p0 is 0.
				if (step != 0 && p0 != 0)
				{
					s = G.F(p0, name, step >= 0 ? "+" + step : step.ToString());
					bool b = step > 0;
					if (jo["param5"].AsInt() == 1)
						b = !b;
					if (b)
					{
						EventLog.Good(s, G.S(2053));
					}
					else
					{
						EventLog.Bad(s, G.S(2053));
					}
				}

				// Each listed role gets the same step, and the removal cap uses the player's
				// count.
				var victim = jo["param6"].AsString();
				var role = player;
				if (victim != "0")
				{
					var victims = victim.Split(';');
					foreach (var r in victims)
					{
						role = RoleSystem.active.GetRole(r);
						AddThing(role, thingId, step, count);
					}
				}
				else
				{
					AddThing(role, thingId, step, count);
				}
				break;
			// AddProp returns the amount actually applied, and that amount is what gets logged.
			// param4 1 is passed on as its flag.
			case 2: // 能力变化
				var segs2 = jo["param3"].AsString().Split(';');
				int a = segs2[0].AsInt();
				if (segs2.Length > 1)
					a = UnityEngine.Random.Range(a, segs2[1].AsInt() + 1);
				a = player.AddProp(jo["param2"].AsString(), a, jo["param4"].AsInt() == 1);
				s = G.F(p0, a >= 0 ? "+" + a : a.ToString());

				// param5 1 makes a gain log as bad and a loss as good.
				if (jo["param5"].AsInt() == 1)
				{
					a *= -1;
				}
				if (a > 0)
				{
					EventLog.Good(s, G.S(2054));
				}
				else
				{
					EventLog.Bad(s, G.S(2054));
				}
				break;
			// A period of -1 appoints with no end round; otherwise the appointment ends at g.round
			// plus period. Appoint returns an empty message on success, and only success is
			// logged.
			case 3:// 任命
				var posts = jo["param2"].AsString().Split(';');
				var post = posts[Common.RandomValue(posts.Length, 0)];
				int period = jo["param3"].AsInt();
				string msg = string.Empty;
				if (period == -1)
				{
					msg = player.Appoint(post);
					if (msg.Length == 0)
					{
						var appoint = player.GetAppoint(post);
						s = G.F(p0, appoint.role.Name);
					}
				}
				else
				{
					var endRound = g.round + period;
					msg = player.Appoint(post, endRound);
					if (msg.Length == 0)
					{
						var appoint = player.GetAppoint(post, endRound);
						s = G.F(p0, appoint.role.Name, period);
					}
				}

				if (msg.Length == 0)
				{
					EventLog.Bad(s, G.S(2055));
				}

				break;
			// param2 and param3 each hold "labelTextId;follow-up events" for one button.
			case 4: // 选择事件
				var text = G.S(p0);
				var ss0 = jo["param2"].AsString().Split(';');
				var name0 = G.S(ss0[0]);
				var eid0 = GetChoiceEvent(ss0);

				var ss1 = jo["param3"].AsString().Split(';');
				var name1 = G.S(ss1[0]);
				var eid1 = GetChoiceEvent(ss1);

				int lookup = jo["param4"].AsInt();
				// lookup 1 picks a role from param5 and offers names from the five roles before it
				// and the five after it in AllRoleData. The role must be found and have five rows
				// on each side. param6 swaps which side goes on which button.
				if (lookup == 1)
				{
					var arr = jo["param5"].AsString().Split(';');
					var killed = arr[Common.RandomValue(arr.Length, 0)]; // 被杀中层
					var joKilled = App.Config.GetJson("role", killed);
					text = G.F(text, BaseObjectUtil.Name(joKilled));
					var roles = RoleSystem.active.AllRoleData;
					var index = roles.FindIndex((o) => { return o["id"].AsString() == killed; });
					var candidates = roles.GetRange(index - 5, 5);
					var jo1 = candidates[Common.RandomValue(candidates.Count, 0)];
					candidates = roles.GetRange(index + 1, 5);
					var jo2 = candidates[Common.RandomValue(candidates.Count, 0)];
					if (jo["param6"].AsInt() == 0)
					{
						name0 = BaseObjectUtil.Name(jo2);
						name1 = BaseObjectUtil.Name(jo1);
					}
					else
					{
						name1 = BaseObjectUtil.Name(jo2);
						name0 = BaseObjectUtil.Name(jo1);
					}
				}
				// Set before the prompt so CheckEvent blocks other choice events until a button
				// clears it. Each button clears both fields, then runs its follow-up ids in a
				// fresh log block.
				ChoiceEvent = id;
				currentChoiceEvent = id;
				EventLog.Warn(text, G.S(2095)
					, name0, () => {
						ChoiceEvent = string.Empty;
						currentChoiceEvent = string.Empty;
						EventLog.Begin();
						EventLog.Log(G.F(2461, name0), G.S(2095));
						foreach (var item in eid0)
							DoEvent(item);
						EventLog.End();
					}
					, name1, () => {
						ChoiceEvent = string.Empty;
						currentChoiceEvent = string.Empty;
						EventLog.Begin();
						EventLog.Log(G.F(2461, name1), G.S(2095));
						foreach (var item in eid1)
							DoEvent(item);
						EventLog.End();
					});
				break;
			// Relation change. param2 names observers and param3 names targets, and each may be a
			// ";" list from which one entry is picked. param4 is added to the target's feel toward
			// the observer, and param5 edits the observer's relation flags toward the target.
			case 5://好感变化
				var sv = jo["param2"].AsString();
				var vs = jo["param3"].AsString();
				var v = jo["param4"].AsInt();
				var t = jo["param5"].AsInt(); // 特殊关系类型
				var svs = sv.Split(';');
				if (svs.Length > 1)
					sv = svs[Common.RandomValue(svs.Length, 0)];
				svs = vs.Split(';');
				if (svs.Length > 1)
					vs = svs[Common.RandomValue(svs.Length, 0)];
				// Specs below 100 are place ids, expanded to every role there.
				var roleIds = this.GetRoles(sv);
				var feelIds = this.GetRoles(vs);
				foreach (var roleId in roleIds)
				{
					var relation = RelationSystem.active.GetRelation(roleId);
					foreach (var feelId in feelIds)
					{
						var roleFeel = relation.GetFeel(feelId);
						var feel = v;
						if (v != 0)
						{
							var relation2 = RelationSystem.active.GetRelation(feelId); // 监控对象对观察对象的反向好感
							var feel2 = relation2.GetFeel(roleId);
							feel2.Feel += v;
						}

						var oldRelation = roleFeel.Relation;
						var relationTypeId = -1;
						// For example, t 4 adds flag 4, -4 removes flag 4, -1000 clears all flags,
						// and -105 sets the flags to exactly 5.
						if (t > 0)
						{
							relationTypeId = t;
							// 追加关系
							roleFeel.Relation = roleFeel.Relation | (RoleFeel.SpeicialRelationType)t;
						}
						else if (t < 0)
						{
							var alt = -t;
							if (alt == 1000) // 全
							{
								// 清空关系
								roleFeel.Relation = 0;
								// After clearing, relationTypeId is 0 rather than -1, so the
								// change is still logged.
								relationTypeId = (int)roleFeel.Relation;
							}
							else
							{
								if (alt < 100)
								{
									// 删除关系
									roleFeel.Relation = roleFeel.Relation & ~(RoleFeel.SpeicialRelationType)alt;
									relationTypeId = alt;
								}
								else
								{
									roleFeel.Relation = (RoleFeel.SpeicialRelationType)(alt - 100);
									relationTypeId = (int)roleFeel.Relation;
								}
							}
						}
						// When t is 0, only the feel changes and nothing is logged.
						if (relationTypeId != -1)
						{
							var rt = (RoleFeel.SpeicialRelationType)relationTypeId;
							if (p0 == 0)
								p0 = 3007;
							s = G.F(p0
								, Role.GetName(feelId)
								, Role.GetName(roleId)
								, RoleTools.SpeicialRelationTypeString(rt)
								, feel > 0 ? "+" + feel : feel.ToString());

							bool isGood = RoleTools.IsGood(rt);
							// Only removals (-1 to -99) invert IsGood; adds, clears and exact sets
							// keep it.
							if (t < 0 && t > -100)
							{
								isGood = !isGood;
							}
							if (isGood)
							{
								EventLog.Good(s, G.S(3009));
							}
							else
							{
								EventLog.Bad(s, G.S(3009));
							}

							// For the player as observer, the flags are compared before and after.
							// Cards tied to removed flags are taken away, and cards for added
							// flags are granted, with each resulting power change logged.
							if (roleId == player.tid)
							{
								List<RoleFeel.SpeicialRelationType> removed = null;
								List<RoleFeel.SpeicialRelationType> added = null;
								RoleTools.DiffFrom(roleFeel.Relation, oldRelation, ref added, ref removed);
								foreach (var removedType in removed) // NOTE：好感度变化带来的卡片更新
								{
									var goodBuffer = RoleTools.GoodBuffer(removedType);
									if (goodBuffer.Length > 0)
									{
										var thingList = player.GetThings(goodBuffer);
										foreach (var thing in thingList)
										{
											// Removes only the first card whose param1 is this
											// target and whose param2 is the removed type.
											if (thing.param1 == feelId && thing.param2.AsInt() == (int)removedType)
											{
												var powerBefore = player.Power;
												player.RemoveThing(thing.id);
												var change = player.Power - powerBefore;
												EventLog.Bad(G.F(3014, thing.Name, change >= 0 ? "+" + change : change.ToString()), G.S(2083));
												break;
											}
										}
									}
								}
								foreach (var addedType in added)
								{
									var goodBuffer = RoleTools.GoodBuffer(addedType);
									if (goodBuffer.Length > 0)
									{
										// The target id and type passed to SetParam right before
										// AddThing are the same param1/param2 pair the removal
										// loop searches for.
										ThingFactory.SetParam(feelId, ((int)addedType).ToString());
										var powerBefore = player.Power;
										var thing = player.AddThing(goodBuffer, 1);
										var change = player.Power - powerBefore;
										EventLog.Good(G.F(3013, thing.Name
											, change >= 0 ? "+" + change : change.ToString()), G.S(2083));
									}
								}
							}
						}
					}
				}
				break;
			// Branching. param6 "0" runs param2 through param5 in order; any other text is a
			// condition that selects one of them.
			case 6:
				if (p0 > 0)
				{
					EventLog.Good(G.S(p0), G.S(3023));
				}
				var cond = jo["param6"].AsString();
				// Empty or "0" slots are skipped.
				if (cond == "0") // NOTE：发生所有事件
				{
					for (int i = 2; i <= 5; i++)
					{
						var eventId = jo["param" + i].AsString();
						if (eventId.Length > 0 && eventId != "0")
							DoEvent(eventId);
					}
				}
				else
				{
					// Chance 0 is irrelevant because only the conditions are used. A non-empty
					// param6 guarantees conds is not null here.
					var ed = new EventData(id, 0, cond);
					int index = 0;
					// A real comparison branches to param2 when true or param3 when false; a bare
					// value selects param2 to param5 by its value modulo 4, a negative value
					// counting back from param5.
					if (ed.conds.Length > 1 || ed.conds[0].opr != Condition.Operator.None)
					{
						if (ed.CheckCondition())
						{
							index = 0;
						}
						else
							index = 1;
					}
					else
					{
						var c = ed.conds[0];
						// A bare value of 6 gives index 2 (param4), and -1 gives (-1 % 4 + 4) % 4
						// = 3 (param5).
						index = (c.ValueA % 4 + 4) % 4;
					}
					var eventId = jo["param" + (2 + index)].AsString();
					if (eventId.Length > 0 && eventId != "0")
						DoEvent(eventId);
				}
				break;
			// Subtype 0 starts a fight named by param3, subtype 1 logs p0 as good when param3 is 0
			// and bad otherwise, and subtype 2 sets variables.
			case 7:
				var subtype = jo["param2"].AsInt();
				switch (subtype)
				{
					case 0:
						player.Fight(jo["param3"].AsString());
						break;
					case 1:
						{
							if (jo["param3"].AsInt() == 0)
							{
								EventLog.Good(G.S(p0), G.S(3025));
							}
							else
							{
								EventLog.Bad(G.S(p0), G.S(3025));
							}
						}
						break;
					case 2:
						// NOTE：这个type用于支持可变的效果,比如卡牌效果
						for (int i = 3; i <= 5; i++)
						{
							var param = jo["param" + i].AsString();
							if (param != "0")
							{
								var parts = param.Split(';');
								// Each non-"0" slot must be "name;value".
								SetVar(parts[0], parts[1].AsInt());								
							}
						}
						if (p0 != 0)
						{
							if (jo["param6"].AsInt() == 0)
							{
								EventLog.Good(G.S(p0), G.S(3025));
							}
							else
							{
								EventLog.Bad(G.S(p0), G.S(3025));
							}
						}
						break;
				}
				break;
		}
		// Reads the limit from config rather than EventData, so nested and choice-outcome runs are
		// counted too.
		if (jo["limit"].AsInt() > 0)
		{
			var c = 1;
			if (eventLimit.ContainsKey(id))
			{
				c = eventLimit[id] + 1;
			}
			eventLimit[id] = c;
		}
		EventLog.End();
	}

	/// <summary>
	/// A positive n adds. Otherwise |n| is removed, capped at count for non-Special things, where
	/// count is taken from the role's stack when the caller passes -1.
	/// </summary>
	void AddThing(Role role, string tid, int n, int count = -1)
	{
		if (n > 0)
		{
			role.AddThing(tid, n);
		}
		else
		{
			var t = role.GetThing(tid);
			if (count == -1)
				count = t == null ? 0 : t.count;
			var r = UnityEngine.Mathf.Abs(n);
			// With count 3 and n -5, a normal thing loses 3 while a Special thing is asked to
			// remove 5. With no thing held there is no cap, and n 0 still calls RemoveThing with
			// 0.
			if (t != null && t.type != Thing.ThingType.Special && r > count)
			{
				r = count;
			}
			role.RemoveThing(tid, r);
		}
	}

	/// <summary>
	/// arr[0] is the button label and the rest are event ids with an optional "-weight".
	/// "5;401-3;402" weights 401 at 3 and 402 at 1 and returns one pick, while "5;401;402" returns
	/// both ids to run in order.
	/// </summary>
	string[] GetChoiceEvent(string[] arr)
	{
		if (arr.Length > 2)
		{
			var ids = new string[arr.Length - 1];
			var weights = new int[arr.Length - 1];
			var weighted = false;
			for (int i = 1; i < arr.Length; i++)
			{
				var ss = arr[i].Split('-');
				ids[i - 1] = ss[0];
				if (!weighted)
					weighted = ss.Length > 1;
				// Once any entry carries a weight, entries without one count as weight 1.
				weights[i - 1] = ss.Length <= 1 ? 1 : ss[1].AsInt();
			}

			if (weighted)
			{
				var picked = Common.RandomIndex(weights.Length, 1, weights);
				return new string[]{ ids[picked[0]] };
			}
			else
			{
				return ids;
			}
		}
		// With a single id the text is returned as-is, without splitting off a weight.
		return new string[] { arr[1] };
	}
	
	public string ChoiceEvent
	{
		get
		{
			return choiceEvent;
		}
		set
		{
			if (choiceEvent != value)
			{
				// Replacing one pending choice with another only warns; the new value still
				// replaces the old.
				if (!string.IsNullOrEmpty(choiceEvent) && !string.IsNullOrEmpty(value))
				{
					Debug.LogWarning("choiceEvent is not null:" + choiceEvent);
				}
				choiceEvent = value;
			}
		}
	}

	public void SetVar(string k, int v)
	{
		this.variables[k] = v;
	}

	/// <summary>
	/// Returns v when k was never set in this session or restored by Deserialize.
	/// </summary>
	public int GetVar(string k, int v = 0)
	{
		if (this.variables.ContainsKey(k))
			return variables[k];
		return v;
	}

	/// <summary>
	/// "-2" is kept as a single id. Any other id below 100 is a place id expanded to that place's
	/// role ids, and larger ids are single role ids.
	/// </summary>
	public List<string> GetRoles(string id)
	{
		List<string> roles = null;
		if (id == "-2") // NOTE：表示破坏分子
		{
			roles = new List<string>();
			roles.Add(id);
		}
		else if (id.AsInt() < 100)
		{
			roles = RoleSystem.GetPlaceRoles(id).Select((o) => {
				return o["id"].AsString();
			}).ToList();
		}
		else
		{
			roles = new List<string>();
			roles.Add(id);
		}
		return roles;
	}
	
	/// <summary>
	/// Without an object it builds one and returns its JSON text; given a parent object it fills it
	/// and returns an empty string.
	/// </summary>
	public override string Serialize(JsonObject d = null)
	{
		var useRet = false;
		if (d == null)
		{
			d = new JsonObject();
			useRet = true;
		}

		base.Serialize(d);
		// Only the pending choice id is saved, not currentChoiceEvent, so _Start shows the choice
		// again after loading.
		d["choiceEvent"] = choiceEvent;
		var ev = new JsonObject();
		d["var"] = ev;
		foreach (var kv in variables)
		{
			ev[kv.Key] = kv.Value;
		}

		ev = new JsonObject();
		d["limit"] = ev;
		foreach (var kv in eventLimit)
		{
			ev[kv.Key] = kv.Value;
		}

		if (useRet)
			return d.ToString();
		return string.Empty;
	}

	/// <summary>
	/// Expects "var" and "limit" objects. Entries are merged into the current dictionaries rather
	/// than replacing them, and the base class reads its part last.
	/// </summary>
	public override void Deserialize(string s, JsonObject d = null)
	{
		if (d == null)
		{
			d = JSON.DeserializeObject<JsonObject>(s);
		}

		this.choiceEvent = d["choiceEvent"].AsString();
		var ev = (JsonObject)d["var"];
		foreach (var kv in ev)
		{
			this.variables[kv.Key] = kv.Value.AsInt();
		}

		ev = (JsonObject)d["limit"];
		foreach (var kv in ev)
		{
			this.eventLimit[kv.Key] = kv.Value.AsInt();
		}
		base.Deserialize(s, d);
	}
}
