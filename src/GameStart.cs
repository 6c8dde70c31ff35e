using System.Collections;
using UnityEngine;
using Framework;

/// <summary>
/// The first object of the game: launches the app, and once it has started creates the game object
/// with its systems and shows the start screen.
/// </summary>
public class GameStart : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return App.WaitStart();
		Instantiate(Resources.Load("Game")).name = "Game";
		App.UI.Show("UIStart");
	}
}
