/*
 * Turns on the gameplay object and, at Start, tells its GameSpeechController to set up the game
 * and then run the first round.
 */
using UnityEngine;

public class GameISpeakManager : MonoBehaviour
{
	[SerializeField] private GameObject gameplay;

	private void Start()
	{
		StartGameplayPanel();
		StartFirstStep();
	}

	public void StartGameplayPanel()
	{
		gameplay.SetActive(true);
		gameplay.GetComponent<GameSpeechController>()?.StartGame();
	}

	public void StartFirstStep()
	{
		gameplay.GetComponent<GameSpeechController>()?.StartAStep();
	}
}
