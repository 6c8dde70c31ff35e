/*
 * Runs one game's lifecycle of init, start, stop, over, pause and reset, and announces the main
 * steps through Common events such as "game_start", "game_over" and "game_reset". StartGame reads
 * the id and mode from startParam. It initializes on the first start and resets on later ones,
 * then calls the _Start hook. Subclasses change behaviour by overriding the underscore hooks, not
 * the public methods. Entities come from a GameObjectPool filled from the prefabs array or a
 * "prefab" child, and are tracked in a list that the base reset clears. Score changes made through
 * Score or AddCurScore emit events.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Framework.AlsaTia {
	public class GameBase : BaseScript {
		/// <summary>
		/// Set in Init to the most recently initialized instance. The static accessors read it
		/// through Unity's bool conversion, which is false while it is null or destroyed.
		/// </summary>
		public static GameBase active;
		public bool pauseWhenAppPaused = true;
		public string bgmId = string.Empty;
		public GameObject[] prefabs;
		public Transform[] positions;
		public Transform objs;
		public GameObject[] levels;

		protected int score;
		protected bool inited;
		protected bool started;
		protected bool paused;

		protected string id;
		protected string mode;

		[HideInInspector]
		public string startParam = string.Empty;

		//路径配置

		public string prefabDirEntity = "res://Prefab/Game/";

		protected GameObjectPool gameObjectPool = new GameObjectPool();
		protected List<GameObject> entities = new List<GameObject>();

		#region properties

		public int Score{
			get{ return score; }
			set{ SetCurScore(value); }
		}

		public static bool GameStarted{
			get{ return active && active.started; }
		}
		
		public bool Started{
			get{ return started; }
		}
		
		public bool Paused{
			get{ return paused; }
		}

		/// <summary>
		/// True before the first start as well as after a stop, because it is only the negation of
		/// started.
		/// </summary>
		public bool Over{
			get{ return !started; }
		}

		public string Id {
			get{ return id; }
			set{ id = value; }
		}

		public string Mode {
			get{ return mode; }
			set{ mode = value; }
		}

		public string Result{ get; set; }

		#endregion
		#region global
		
		public void InitGame(){
			if (!inited) {
				_Init();
				inited = true;
			}
		}
		
		public void RemoveGame(){
			if (inited) {
				_Remove();
				inited = false;
			}
		}

		/// <summary>
		/// The base _Reset clears entities and zeroes Score. StartGame calls this on every start
		/// after the first.
		/// </summary>
		public void ResetGame(){
			_Reset();
			Common.EmitEvent("game_reset");
		}

		public void SetStartParam(string id, string mode = "0") {
			// For example, SetStartParam("3") gives "3;0", which StartGame splits back into id "3"
			// and mode "0".
			startParam = id + ";" + mode;
		}

		public void StartGame(){
			if (!started) {
				if (!inited) {
					InitGame();
				} else {
					ResetGame();
				}
				// Split always returns at least one element, so an empty startParam gives id ""
				// and mode "0".
				string[] parts = startParam.Split (';');
				id = parts.Length > 0 ? parts [0] : "0";
				mode = parts.Length > 1 ? parts [1] : "0";
				// Set before _Start so the hook and the "game_start" listeners already see the
				// game as started.
				started = true;
				_Start();
				PlayBgm ();
				Common.EmitEvent("game_start");
			}
		}

		public void StopGame(){
			if (started) {
				_Stop();
				Framework.App.Sound.StopMusic();
				started = false;
			}
		}

		public void RestartGame(){
			StopGame();
			StartGame();
		}

		/// <summary>
		/// The Over guard makes a second call after the run ended do nothing. Result is set before
		/// _Over so the result window can read it, and StopGame runs last so _Over and the
		/// listeners still see started as true.
		/// </summary>
		public void GameOver(string result){
			if(!Over){
				Result = result;
				_Over(result);
				Common.EmitEvent("game_over", result);
				StopGame();
			}
		}

		public void PauseGame(bool pause = true) {
			// Acts only when the state changes, so repeated PauseGame(true) calls run _Pause once.
			if (paused != pause) {
				if (pause) {
					_Pause ();
				} else {
					_Resume();
				}
				paused = pause;
			}
		}

		#endregion
		#region entity

		public GameObject CreateEntity(string name){
			return gameObjectPool.New(name);
		}

		public T CreateEntity<T>(string name = "") {
			// With no name, the pool key is derived from T. The pooled object must carry a T, or
			// GetComponent returns null.
			if (name.Length == 0) {
				name = typeof (T).ToShortString();
			}
			GameObject go = CreateEntity(name);
			return go.GetComponent<T>();
		}

		public void DestroyEntity(GameObject go){
			gameObjectPool.Delete(go);
		}

		public void AddEntity(GameObject go) {
			// Duplicates are ignored.
			if (!entities.Contains (go)) {
				entities.Add (go);
			}
		}

		public void RemoveEntity(GameObject go) {
			// Only objects that were in the list and still exist are destroyed. They go to
			// Destroy, not back to the pool, unlike ClearEntities.
			if (entities.Remove (go) && go) {
				Destroy (go);
			}
		}

		public GameObject GetEntity(string name) {
			for (int i = 0, cnt = entities.Count; i != cnt; ++i) {
				GameObject entity = entities [i];
				if(entity && entity.name == name)
					return entity;
			}
			return null;
		}

		public void ClearEntities(){
			// Returns each live entity to the pool through DestroyEntity, then empties the list.
			for (int i = 0, cnt = entities.Count; i < cnt; ++i) {
				GameObject go = entities[i];
				if(go)DestroyEntity(go);
			}
			entities.Clear();
		}

		public virtual GameObject CreateLevel(string name){
			return CreateEntity(name);
		}

		protected virtual void InitEntityConfig(){
			//init prefab
			gameObjectPool.prefabDir = prefabDirEntity;
			// An empty prefabs array falls back to the children of a "prefab" child. Each prefab
			// is registered under its GameObject name.
			if(prefabs.Length == 0){
				Transform tr = transform.FindChild ("prefab");
				if (tr) {
					prefabs = tr.GetChildrenObject();
				}
			}
			for(int i = 0; i < prefabs.Length; ++i){
				GameObject go = prefabs [i];
				gameObjectPool.AddPrefab(go.name, go);
			}
			
			//init obj
			if(!objs) {
				objs = transform.FindChild ("obj");
			}
			// The container is deactivated and given to the pool as its Container.
			if (objs) {
				objs.gameObject.SetActive (false);
				gameObjectPool.Container = objs;
			}
		}

		public static int GetScore(string mode = "0"){
			return BaseDataSystem.GetScore (mode);
		}

		public static void SetScore(int score, string mode = "0") {
			BaseDataSystem.SetScore (score, mode);
		}

		public Transform GetPosition(int i){
			return positions [i];
		}

		public Transform GetPosition(string name) {
			for (int i = 0; i < positions.Length; ++i) {
				if(positions[i].name == name)return positions[i];
			}
			return null;
		}

		#endregion

		public void SetCurScore(int s) {
			score = s;
			Common.EmitEvent("game_score_set", s);
		}

		public void AddCurScore(int s) {
			// "game_score_add" carries the increment before the score changes, then
			// "game_score_set" carries the total. For example, with score 5, AddCurScore(3) emits
			// add 3, then set 8.
			Common.EmitEvent("game_score_add", s);
			SetCurScore(s + score);
		}

		public void PlayBgm () {
			if (bgmId.Length > 0) {
				Framework.App.Sound.PlayMusic (bgmId);
			}
		}

		protected void ShowResult() {
			Framework.App.UI.Show("UIResult", null, string.Empty, Result);
		}
		#region life

		protected virtual void _Init(){
		}

		protected virtual void _Remove(){
		}

		protected virtual void _Reset(){
			ClearEntities();
			Score = 0;
		}

		protected virtual void _Start(){
			log ("game start: mode {0}, id {1}", mode, id);
			// By default the level is whatever the pool creates under the id as its name.
			CreateLevel (id);
		}

		protected virtual void _Stop(){
		}

		protected virtual void _Pause() {
			// _Resume restores timeScale to 1, not to any earlier value.
			Time.timeScale = 0;
			Framework.App.Sound.Pause ();
		}

		protected virtual void _Resume() {
			Time.timeScale = 1;
			Framework.App.Sound.Resume();
		}

		protected virtual void _Over(string result){
			ShowResult ();
		}

		#endregion

		#region callback

		protected override void Init() {
			base.Init ();
			active = this;
			// Must run before the positions fallback, because it resolves objs, which holds the
			// "pos" child.
			InitEntityConfig ();
			if (positions.Length == 0 && objs) {
				Transform tr = objs.FindChild ("pos");
				if (tr) {
					positions = tr.GetChildren();
				}
			}
		}
		
		protected override void Remove() {
			base.Remove ();
			RemoveGame ();
		}

		#endregion
		#region system
		
		protected virtual void OnApplicationPause(bool paused){
			if (pauseWhenAppPaused) {
				// Only announces the pause when the app pauses during a started game. Listeners
				// such as UIGame's OnGamePause perform the actual pause.
				if (paused && started) {
					Common.EmitEvent("game_pause");
				}
			}
		}

		#endregion
	}
	
}
