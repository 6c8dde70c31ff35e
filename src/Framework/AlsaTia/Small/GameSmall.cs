/*
 * Builds a round-based life game on GameBase. Each start either resumes the run saved under Record
 * key "rec0" or creates a new player. Each NextRound picks a place, logs events, checks scheduled
 * fights and updates the child GameSystems. Scheduled fights come from the "fight" config as a
 * list walked by curFight. Save writes the player, places, systems, counters and stats into one
 * JSON string, and Load reads the same shape back. The run is saved when the app pauses or quits,
 * and the record is cleared on reset and game over.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Framework.AlsaTia.Small {
	public class GameSmall : GameBase {
		/// <summary>
		/// One "fight" config entry. When the round equals roundAppoint, the player is appointed a
		/// fight, with roundFight passed to Appoint. role holds ';'-separated candidate role ids.
		/// </summary>
		public class FightAppoint{
			public int roundAppoint;
			public int roundFight;
			public string role;
		}

		public Role player;
		public List<string> placeIds;
		public Place place;

		/// <summary>
		/// Starts at -1 so the first NextRound brings it to 0.
		/// </summary>
		public int round = -1;
		private string placeId;

		/// <summary>
		/// Index into fightAppoint. NextFight never moves it past the last entry.
		/// </summary>
		private int curFight;
		private List<FightAppoint> fightAppoint = new List<FightAppoint>();

		public int errorBonusMoney = 10000;

		/// <summary>
		/// Filled from child components in _Init. Save and Load match saved entries to systems by
		/// this list's order.
		/// </summary>
		private List<GameSystem> systems;

		/// <summary>
		/// Counters such as "win", "lose" and "poison". They are cleared at each start and saved
		/// with the run.
		/// </summary>
		private Dictionary<string, int> stats = new Dictionary<string, int>();

		#region editor

		[ContextMenu("ClearRecord")]
		public void _ClearRecord() {
			ClearRecord ();
		}

		#endregion

		/// <summary>
		/// Slot i is stored as a JSON string under Record key "rec" + i.
		/// </summary>
		public void Save(int i = 0) {
			JsonObject r = new JsonObject();
			JsonObject child;

			child = new JsonObject();
			player.Serialize(child);
			r["player"] = child;

			JsonArray arr = new JsonArray();
			r["placeIds"] = arr;
			foreach (string c in placeIds) {
				arr.Add(c);
			}

			child = new JsonObject();
			place.Serialize(child);
			r["place"] = child;
			r["placeId"] = placeId;

			r["round"] = round;
			r["curFight"] = curFight;

			arr = new JsonArray();
			r["system"] = arr;
			foreach (GameSystem sys in systems) {
				child = new JsonObject();
				sys.Serialize(child);
				arr.Add(child);
			}

			child = new JsonObject();
			r["stats"] = child;
			foreach (KeyValuePair<string, int> kv in stats) {
				child[kv.Key] = kv.Value;
			}
		
			string s = r.ToString();
			Record.Set("rec" + i, s);
		}

		public bool Load(int i = 0) {
			string s = Record.Get("rec" + i, string.Empty);
			// An empty record means there is no saved run. A fresh player is created and the
			// method returns false. Cast or parse errors propagate to InitPlayer.
			if (s.Length > 0) {
				JsonObject r = JSON.DeserializeObject<JsonObject>(s);

				player = new Role();
				player.Deserialize(string.Empty, (JsonObject)r["player"]);

				JsonArray arr = (JsonArray)r["placeIds"];
				// The saved list replaces the one read from config.
				placeIds.Clear();
				foreach (object c in arr) {
					string id = c.AsString();
					placeIds.Add(id);
				}

				arr = (JsonArray)r["system"];
				// Saved entries beyond the current systems are skipped. Systems with no saved
				// entry keep their state.
				for (int idx = 0; idx < arr.Count; ++idx) {
					if(idx < systems.Count)
						systems[idx].Deserialize(string.Empty, (JsonObject)arr[idx]);
				}

				place = new Place();
				place.Deserialize(string.Empty, (JsonObject)r["place"]);
				placeId = r["placeId"].AsString();

				round = r["round"].AsInt();
				curFight = r["curFight"].AsInt();

				JsonObject stat = (JsonObject)r["stats"];
				foreach(KeyValuePair<string, object> kv in stat){
					// Merges into stats, which _Start has already cleared.
					stats[kv.Key] = kv.Value.AsInt();
				}

				return true;
			}
			_InitPlayer();

			return false;
		}

		public void ClearRecord(int i = 0) {
			Record.Set("rec" + i, string.Empty);
		}

		/// <summary>
		/// A run that has ended clears its record so it can't be resumed; before any start the record
		/// is kept.
		/// </summary>
		public void SaveCurrent() {
			if (!Over) {
				Save ();
			} else if (inited) {
				ClearRecord ();
			}
		}

		void OnApplicationQuit() {
			SaveCurrent ();
		}
		
		protected override void OnApplicationPause(bool pause) {
			base.OnApplicationPause (pause);
			// Saves on every pause callback, including the one with pause false, while the run is
			// not over.
			SaveCurrent ();
		}

		void InitPlayer() {
			// If loading fails, the record is cleared, a fresh player is created, and the player
			// is told about and credited with errorBonusMoney.
			try {
				Load();
				player.IsPlayer = true;
			} catch(Exception ex) {
				ClearRecord();
				Debug.LogErrorFormat("init player failed:" + ex.Message);
				Debug.LogWarning(ex.StackTrace);
				_InitPlayer();
				UIDialog.ShowDialog1(G.F(2057, errorBonusMoney));
				player.Money += errorBonusMoney;
			}
		}

		void _InitPlayer() {
			// New runs start with the player created from id "-2", three of each ad type, and a
			// first round at a random place.
			player = BaseObject.Create<Role>("-2");
			player.IsPlayer = true;
			Framework.App.Data.SetAdsTimes(AdsType.Inter, 3);
			Framework.App.Data.SetAdsTimes(AdsType.Video, 3);
			NextRound(string.Empty);
		}

		#region setget

		public string PlaceId {
			get{ return placeId; }
			set{ SetPlaceId(value); }
		}

		private void SetPlaceId(string id){
			placeId = id;
			place = BaseObject.Create<Place>(id);
		}

		#endregion
		#region state

		/// <summary>
		/// An empty place picks a random id from placeIds without ageing the player. A named place
		/// ages the player one year. The thing update, the fight checks and the system updates all
		/// run between EventLog.Begin and End, so anything they log belongs to this round.
		/// </summary>
		public void NextRound(string place = "") {
			round++;
			if (place.Length == 0) {
				place = placeIds [Common.RandomValue (placeIds.Count)];
			} else {
				player.Age += 1;
			}
			PlaceId = place;
			player.RoundAppointValue = -1;

			//创建本回合事件日志
			EventLog.Begin();
			{
				string msg = G.F(2001, this.place.Name);
				EventLog.Log(msg, G.S(2002));
			}
			
			player.UpdateThingRound();

			CheckFight();
			UpdateRoundSystem();
			Common.EmitEvent("next_round", round);
			
			//保存本局事件日志
			EventLog.End();
		}

		public void NextFight(bool newRound = true) {
			if (curFight + 1 < fightAppoint.Count) {
				curFight++;
			}
			// Passing true immediately checks the newly current entry against this round.
			if (newRound) {
				CheckFightAppoint ();
			}
		}

		#endregion

		#region fight

		void InitFight() {
			JsonObject jobj = Framework.App.Config.GetJson("fight");

			// Entries keep config order, which is the order curFight walks.
			for (int idx = 0; idx < jobj.Count; ++idx) {
				JsonObject obj = (JsonObject)jobj[idx];
				FightAppoint fa = new FightAppoint();
				
				fa.roundAppoint = obj["round_appoint"].AsInt();
				fa.roundFight = obj["round_fight"].AsInt();
				fa.role = obj["role"].AsString();
				
				fightAppoint.Add(fa);
			}
		}

		void CheckFight(){
			CheckFightAppoint ();
			// Runs every unfought appointment whose round has arrived. A result of 0 moves on to
			// the next scheduled fight; any other result ends the game with "fight".
			List<RoleAppoint> appoints = player.GetAppointsExcept(int.MaxValue);
			for (int i = 0; i < appoints.Count; ++i) {
				RoleAppoint ra = appoints[i];
				if(!ra.Fighted && round >= ra.round){
					int result = player.FightAppointed(ra);
					if(result == 0) {
						NextFight(true);
					} else {
						GameBase.active.GameOver("fight");
					}
				}
			}
		}

		void CheckFightAppoint(){
			FightAppoint fa = fightAppoint [curFight];
			if (round == fa.roundAppoint) {
				string[] roles = fa.role.Split (';');
				// One of the ';'-separated role ids is chosen with Common.RandomValue, so "a;b"
				// picks either a or b.
				string rid = roles [Common.RandomValue (roles.Length)];
				Role role = RoleSystem.active.GetRole (rid);
				string result = player.Appoint (role, fa.roundFight);
				// An empty result from Appoint goes to the event log as bad news. Otherwise the
				// result is shown in a dialog.
				if (result.Length <= 0) {
					string msg = G.F(2031, role.Name);
					EventLog.Bad(msg, G.S(2032));
				} else {
					string msg = G.F(2005, role.Name, result);
					UIDialog.ShowDialog1(msg, G.S(2004));
				}
			}
		}

		#endregion
		#region system

		void InitSystem() {
			// Unity's GetComponentsInChildren also includes components on this object itself.
			systems = new List<GameSystem>(GetComponentsInChildren<GameSystem>());
		}

		void StartSystem() {
			foreach (GameSystem sys in systems) {
				sys._Start();
			}
		}

		void StopSystem() {
			foreach (GameSystem sys in systems) {
				sys._Stop();
			}
		}

		void UpdateSystem() {
			foreach (GameSystem sys in systems) {
				sys._Update();
			}
		}

		void UpdateRoundSystem(){
			foreach (GameSystem sys in systems) {
				sys._UpdateRound();
			}
		}

		#endregion stat

		public static void AddStat(string k, int v = 1) {
			// Goes through the static GameBase.active cast to GameSmall. Missing keys count from
			// 0.
			GameSmall game = (GameSmall)GameSmall.active;
			int sv = game.GetStat(k);
			game.SetStat(k, sv + v);
		}

		public void SetStat(string k, int v) {
			stats[k] = v;
		}

		public int GetStat(string k) {
			if (stats.ContainsKey(k))
				return stats[k];
			return 0;
		}

		#region system
		
		protected override void Init() {
			base.Init ();
		}
		
		protected override void Active() {
			base.Active ();
			Common.OnEvent("role_set_thing", OnRoleSetThing);
		}

		protected override void Remove() {
			base.Remove ();
			Common.OffEvent("role_set_thing", OnRoleSetThing);
		}

		protected override void UpdateLogic() {
			base.UpdateLogic ();
			// Systems tick only while a game is started.
			if (Started) {
				UpdateSystem ();
			}
		}

		protected override void _Init() {
			// Runs once through InitGame before the first start. The place ids are the keys of the
			// "place" config.
			JsonObject jobj = Framework.App.Config.GetJson("place");
			placeIds = new List<string> (jobj.Keys);
			InitFight ();
			
			InitSystem();
		}

		protected override void _Start() {
			// Stats are cleared before InitPlayer so that the stats a Load restores survive.
			stats.Clear();
			InitPlayer();
			StartSystem();
			PlayMusic();
		}
		
		protected override void _Stop() {
			StopSystem();
			// Breaks the self-rescheduling PlayMusic chain.
			CancelInvoke("PlayMusic");
		}
		
		protected override void _Reset() {
			base._Reset ();
			curFight = 0;
			round = -1;
			// Under this class, any reset, including UIGame hiding, discards the saved run.
			ClearRecord();
			CancelInvoke("SaveCurrent");
		}

		protected override void _Over(string result) {
			string diedDesc = string.Empty;
			switch (result) {
				case "age":
					diedDesc = G.S(3027);
					break;
				case "health":
					diedDesc = G.S(3028);
					break;
				case "fight":
					diedDesc = G.F(3029, player.lastFighter.Name);
					break;
			}

			//评级
			Score = player.Power;

			//技能
			List<Thing> things = player.GetThings(Thing.ThingType.Skill);
			Skill highestSkill = null;
			int highestPower = int.MinValue;
			foreach (Thing thing in things) {
				Skill skill = (Skill)thing;
				int power = skill.UpdatePower();
				// Only positive powers count, so if every skill's power is 0 or less, bestSkill
				// stays empty.
				if(power > highestPower && power > 0) {
					highestPower = power;
					highestSkill = skill;
				}
			}
			string bestSkill = string.Empty;
			if(highestSkill != null) {
				bestSkill = G.F(3030, highestSkill.Name);
			}

			//装备
			string bestEquipment = string.Empty;
			List<Thing> thingsEquipment = player.GetThings(Thing.ThingType.Equipment);
			if(thingsEquipment != null && thingsEquipment.Count > 0) {
				foreach (Thing thing in thingsEquipment) {
					Equipment e = (Equipment)thing;
					// Reports the first equipped item found, not the strongest.
					if(e.IsOn) {
						bestEquipment = G.F(3031, e.Name);
						break;
					}
				}
			}

			int firstRank = 4001, lastRank = 4050;
			int maxPower = 1000000;
			// cnt is 50. For example, Power 500000 gives 500000*50/1000000 = 25, which selects
			// string 4026. Power at or above 1000000 clamps to 49, giving 4050, and negative power
			// gives 4001.
			int cnt = lastRank - firstRank + 1, idx = Mathf.Clamp (player.Power * cnt / maxPower, 0, cnt - 1);
			string rank = G.S(firstRank + idx);

			int winTimes = GetStat("win");
			int loseTimes = GetStat("lose");
			int poisonTimes = GetStat("poison");
			string relDesc = string.Empty;
			{
				List<string> rels = new List<string>();
				RelationSystem rs = RelationSystem.active;
				RoleRelation r = rs.GetRelation (player.tid, false);
				if (r == null || !r.HasRelationRoles()) {
					relDesc = G.S(3032);
				} else {
#pragma warning disable
					int i2 = 0;
					// Steps by doubling the enum value. i2 counts the steps, so each relation type
					// uses its own format string 3034 + i2.
					for (RoleFeel.SpeicialRelationType sp = RoleFeel.SpeicialRelationType.Min; sp <= RoleFeel.SpeicialRelationType.SupporterOut; sp = (RoleFeel.SpeicialRelationType)((int)sp << 1)) {
						List<string> roleIds = r.GetRoles (sp);
						if(roleIds.Count > 0){
							rels.Add(G.F(3034 + i2, roleIds.Count, RoleTools.SpeicialRelationTypeString(sp)));
						}
						i2++;
					}
#pragma warning restore
					
					relDesc = G.F(3033, string.Join(",", rels.ToArray()));
				}			
			}
			string resultText = G.F(3026, Framework.App.Data.UserName, player.Age, diedDesc, things.Count, bestSkill, bestEquipment, rank, player.Power, winTimes, loseTimes, poisonTimes, relDesc);
			Result = resultText;
			UIContainer container = Framework.App.UI.GetContainer (UIShowLevel.Default);
			// Hides open dialogs in the default container before base._Over shows the result
			// window.
			foreach (UIDialog dialog in container.transform.GetComponentsInChildren<UIDialog>()) {
				dialog.Hide();
			}
			base._Over(resultText);
			// Clears the record so the finished run cannot be resumed.
			ClearRecord ();
			CancelInvoke("SaveCurrent");
		}

		void PlayMusic() {
			int i = 101 + Common.RandomValue(6);
			AudioSource source = Framework.App.Sound.PlayMusic(i);
			// No source while music is off.
			if (!source) {
				return;
			}
			// The next track is scheduled 2 seconds after this clip ends. The earlier pending call
			// is cancelled first, so only one chain runs.
			float t = source.clip.length + 2;
			CancelInvoke("PlayMusic");
			Invoke("PlayMusic", t);
		}

		void TestResult() {
			GameBase.active.GameOver("age");
		}

		void OnRoleSetThing(System.Object[] args) {
			Role role = (Role)args[0];
			Thing thing = (Thing)args[1];
			// args holds the role, the thing and an optional amount. A positive amount of a poison
			// state counts as a "poison" stat, and a positive amount of money plays effect 7.
			if (player == role && thing != null && args.Length > 2) {
				int v = (int)args[2];
				if (v > 0) {
					if ((thing.type & Thing.ThingType.RoleState) != 0) {
						RoleState rs = (RoleState)thing;
						if (rs.IsPoison) {
							GameSmall.AddStat("poison");
						}
					}

					if(thing.tid == Thing.moneyId) {
						Framework.App.Sound.PlayEffect(7);
					}
				}
			}
		}

		#endregion
	}
}
