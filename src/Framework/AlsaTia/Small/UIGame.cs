/*
 * Game window that drives GameBase.active. Showing it starts a game with the window's Param as
 * startParam. Hiding it stops and resets the game, and in mode "0" returns to UILevel. Game events
 * are subscribed in Init and unsubscribed in Remove.
 */
using UnityEngine;

namespace Framework.AlsaTia.Small {
	public class UIGame : UIWindow {
		public TabCtrl tab;

		public void OnBtnPause(){
			GameBase game = GameBase.active;
			// Pauses only a started, unpaused game, then shows the UIPause window.
			if (!game.Paused && game.Started) {
				game.PauseGame(true);
				App.UI.Show ("UIPause");
			}
		}

		public override void OnShow () {
			tab.CurSel = 0;
			GameBase game = GameBase.active;
			game.startParam = Param;
			game.StartGame();
		}

		public override void OnHide() {
			GameBase game = GameBase.active;
			game.StopGame ();
			// Stop runs before the reset so the _Stop hooks see the running game.
			game.ResetGame ();
			if (GameBase.active.Mode == "0") {
				App.UI.Show("UILevel");
			}
		}

		void OnGamePause (System.Object p){
			OnBtnPause();
		}

		void OnGameReplay (System.Object p){
			GameBase game = GameBase.active;
			game.RestartGame();
		}

		void OnGameResume (System.Object p) {
			GameBase game = GameBase.active;
			game.PauseGame (false);
		}

		/// <summary>
		/// In mode "0" the next level id starts directly up to totalLevel; otherwise
		/// the current game restarts.
		/// </summary>
		void OnGameNext (System.Object p) {
			GameBase game = GameBase.active;
			if (game.Mode == "0") {
				UILevel level = (UILevel)Framework.App.UI.GetWindow ("UILevel", false);
				// For example, Id "4" with totalLevel 10 starts "5;0". Id "10" falls through to a
				// restart.
				int id = int.Parse (GameBase.active.Id) + 1;
				if (id <= level.totalLevel) {
					game.SetStartParam (id.ToString ());
					game.StartGame ();
					return;
				}
			}
			game.RestartGame ();
		}

		void OnGameStart(System.Object p) {
			tab.CurSel = 0;
			// Shows the guide 1.2 seconds after each start.
			Invoke ("DelayGuide", 1.2f);
		}

		void DelayGuide() {
			Framework.App.Data.Guide2(0);
		}

		void OnGameOver(System.Object[] p) {
			string result = (string)p [0];
			if (result == "1") {

			}
		}

		#region system
		
		protected override void Init () {
			base.Init ();
			Common.OnEvent ("game_pause", OnGamePause);
			Common.OnEvent ("game_replay", OnGameReplay);
			Common.OnEvent ("game_resume", OnGameResume);
			Common.OnEvent ("game_next", OnGameNext);
			Common.OnEvent ("game_start", OnGameStart);
			Common.OnEvent ("game_over", OnGameOver);
		}

		protected override void Remove () {
			base.Remove ();
			Common.OffEvent ("game_pause", OnGamePause);
			Common.OffEvent ("game_replay", OnGameReplay);
			Common.OffEvent ("game_resume", OnGameResume);
			Common.OffEvent ("game_next", OnGameNext);
			Common.OffEvent ("game_start", OnGameStart);
			Common.OffEvent ("game_over", OnGameOver);
		}

		#endregion
	}
}
