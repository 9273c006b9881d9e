/*
 * Menu controller: each mode loader writes Game's static board size, cell size and win-animation
 * offsets before loading MainScene, while the tutorial loader only sets its flag. The sound button
 * flips Game.MuteSound and saves the choice under a PlayerPrefs key.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class LoadScene : MonoBehaviour
{
	public Button SoundButton;
	public Sprite muteSound;
	public Sprite enableSound;
	private const string MuteSound = "MUTE_SOUND";

	public void SceneLoader()
	{
		Game.IsTutorial = false;
		Game.width = 17;
		Game.height = 8;
		Game.UnitWidth = 66;
		Game.UnitHeight = 96;
		Game.WinOffsetX = 3;
		Game.WinOffsetY = 3;
		SceneManager.LoadScene("MainScene");
	}

	private void RefreshSound()
	{
		Image image = SoundButton.GetComponent<Image>();
		// With nothing saved, the default 1 starts the game muted.
		Game.MuteSound = PlayerPrefs.GetInt(MuteSound, 1) == 1;
		if (Game.MuteSound)
		{
			image.sprite = muteSound;
		}
		else
		{
			image.sprite = enableSound;
		}
	}

	public void ToggleSound()
	{
		Game.MuteSound = !Game.MuteSound;
		PlayerPrefs.SetInt(MuteSound, Game.MuteSound ? 1 : 0);			
		RefreshSound();
	}

	private void Awake()
	{
		RefreshSound();
	}

	private void Start()
	{		
		RefreshSound();
	}

	public void SceneEasyLoader()
	{
		Game.IsTutorial = false;
		Game.width = 12;
		Game.height = 6;
		Game.UnitWidth = 88;
		Game.UnitHeight = 128;
		Game.WinOffsetX = 0;
		Game.WinOffsetY = 1;
		SceneManager.LoadScene("MainScene");
	}

	public void SceneTutorialLoader()
	{
		Game.IsTutorial = true;
		SceneManager.LoadScene("MainScene");
	}

	public void ExitGame()
	{
		Application.Quit();
	}
}
