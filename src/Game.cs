/*
 * Runs a tile-matching board of width × height Pai tiles, where type 34 marks an empty cell. The
 * player selects two tiles of the same type, and they are cleared when Match finds a straight or
 * one-corner path through empty cells. TestMove slides dragged tiles along a row or column only
 * when its checks find the slide would line up a pair. After board changes diedGame looks for a
 * pair, either as the board stands or after a simulated slide, stores it in the solution fields
 * for ShowHints, and reports a dead board so Start or the modal can reshuffle. Score is elapsed
 * seconds plus hint penalties, so lower is better, and the best score per mode is kept in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class Game : MonoBehaviour, IBoard
{
	/// <summary>
	/// Set by the menu before MainScene loads; when true, Start builds the fixed 4×3 tutorialMap
	/// board and SetSelection declares a win after 6 cleared tiles.
	/// </summary>
	public static bool IsTutorial = false;
	public static bool MuteSound = false;
	public Pai pai;
	/// <summary>
	/// Indexed [x, y], with x across width and y across height; every cell holds a Pai, and an
	/// empty cell is a tile of type 34 rather than a null entry.
	/// </summary>
	public Pai[,] board;
	private ModalPanel ModalPanel;

	/// <summary>
	/// -1 in both means nothing is selected; SetSelection and ClearSelection keep the pair in step.
	/// </summary>
	public int SelectedX = -1;
	public int SelectedY = -1;
	private int hintCount = 5;
	/// <summary>
	/// 24 {x, y} cells that Win paints one by one, each shifted by WinOffsetX/WinOffsetY, so those
	/// offsets must keep x + 11 and y + 3 inside the board (hard mode: 3 + 11 = 14 &lt; 17).
	/// </summary>
	private int[,] WinLayout = new int[, ] { { 0, 1 }, { 0, 2 }, { 0, 3 }, { 1, 0 }, { 2, 1 }, { 2, 2 }, { 3, 0 }, { 4, 1 }, { 4, 2 },
		{ 4, 3 }, { 6, 0 }, { 6, 1 }, { 6, 2 }, { 6, 3 }, { 8, 0 }, { 8, 1 }, { 8, 2 }, { 8, 3 }, { 9, 2 }, { 10, 1 },
		{ 11, 0 }, { 11, 1 }, { 11, 2 }, { 11, 3 }
	};
	/// <summary>
	/// Static, so values written by the menu or by a tutorial run persist across scene loads until
	/// a loader overwrites them; SetScore and UpdateBestScore read width 17 or 12 to pick the hard
	/// or easy best-score key.
	/// </summary>
	public static int width = 17;
	public static int height = 8;
	public static int UnitWidth = 66;
	public static int UnitHeight = 96;
	public static int WinOffsetX = 5;
	public static int WinOffsetY = 3;
	public Button HintButton;
	public Text ScoreText;
	public Text TutorialText;
	private int clearedPai;
	private bool isWin;
	public AudioClip winSound;
	public AudioClip selectSound;
	public AudioClip matchSound;
	public AudioClip cannotMoveSound;
	private AudioSource source;

	/// <summary>
	/// Moment of the last scored action; UpdateScore adds the whole seconds since it, the ad reward
	/// moves it 30 s later, and focus changes shift it so time spent away is not counted.
	/// </summary>
	private DateTime actionTime = DateTime.Now;
	/// <summary>
	/// Lower is better: elapsed seconds plus 15 per hint, and UpdateBestScore only stores a value
	/// below the saved one.
	/// </summary>
	private int score;

	public const string BestHardScore = "BEST_HARD_SCORE";
	public const string BestEasyScore = "BEST_EASY_SCORE";

	/// <summary>
	/// Read as tutorialMap[x, y] for the 4×3 tutorial, so each inner array is one column; entries
	/// of 34 start empty.
	/// </summary>
	private int[,] tutorialMap = new int[, ] { { 34, 1, 34 }, { 1, 2, 2 }, { 34, 10, 3 }, { 34, 3, 11 } };

	/// <summary>
	/// Cell copy used by diedGame's simulation, where type -1 means empty; the same instance sits
	/// in both the grid and the per-type lists, so moving it updates both.
	/// </summary>
	private class Coordinate
	{
		public int X;
		public int Y;
		public int type;

		public Coordinate(int x, int y, int type = -1)
		{
			X = x;
			Y = y;
			this.type = type;
		}
	}

	private void Awake()
	{
		source = GetComponent<AudioSource>();
		ModalPanel = ModalPanel.Instance();
	}

	/// <summary>
	/// Yes reshuffles the live tiles once and reruns diedGame to refresh the hint pair; No returns
	/// to the Entry scene.
	/// </summary>
	public void NotifyDiedGame()
	{
		ModalPanel.MessageBox(
			null,
			"Exit or Resuffle",
			"No valid move, choose Yes to reshuffle and No to Exit",
			() => { reshuffle(); diedGame(); },
			() => HomeSceneLoader(),
			null,
			null,
			false,
			"YesNo");
	}

	public void HomeSceneLoader()
	{
		SceneManager.LoadScene("Entry");
	}

	/// <summary>
	/// Only a finished ad pays out: five fresh hints and a 30-second shift of actionTime, which
	/// lowers the next UpdateScore delta by 30.
	/// </summary>
	void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
				hintCount = 5;
				actionTime = actionTime.AddSeconds(30);
				UpdateHint();
				break;
			case ShowResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				break;
			case ShowResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				break;
		}
	}

	/// <summary>
	/// With no hints left this only tries to show a rewarded ad; otherwise it uses the pair last
	/// stored by diedGame, shakes both tiles and charges 15 points and one hint.
	/// </summary>
	public void ShowHints()
	{
		if (hintCount == 0)
		{
			if (Advertisement.IsReady("rewardedVideo"))
			{
				var options = new ShowOptions { resultCallback = HandleShowResult };
				Advertisement.Show("rewardedVideo", options);
			}
			return;
		}
		// All four are -1 when the last diedGame search found no pair, so the player is offered a
		// reshuffle instead.
		if (solutionx1 > -1 && solutiony1 > -1 && solutionx2 > -1 && solutiony2 > -1)
		{
			board[solutionx1, solutiony1].ShakePai();
			board[solutionx2, solutiony2].ShakePai();
			score += 15;
			hintCount -= 1;
		}
		else
		{
			NotifyDiedGame();
		}
		SetScore(score.ToString());
		UpdateHint();
	}

	/// <summary>
	/// A win disables the button; at zero hints it keeps its state but shows the ad label, so
	/// ShowHints can offer the rewarded video.
	/// </summary>
	private void UpdateHint()
	{
		if (isWin)
		{
			HintButton.interactable = false;
			return;
		}
		if (hintCount <= 0)
		{
			HintButton.GetComponentInChildren<Text>().text = "View Ads";
			return;
		}
		HintButton.interactable = true;
		HintButton.GetComponentInChildren<Text>().text = "Hint (" + hintCount.ToString() + ")";
	}

	/// <summary>
	/// Two passes: the first paints the WinLayout cells with type 31, then the second blanks them
	/// back to 34, advancing one cell per 0.2 s of frame time.
	/// </summary>
	private IEnumerator Win()
	{
		//Set IMG
		float elapsed = 0f;
		while (elapsed < 5)
		{
			elapsed += Time.deltaTime;
			// Convert.ToInt32 rounds to the nearest integer with halves to even, so pointer
			// becomes 1 just after 0.1 s and 24 at about 4.7 s, where the loop stops before
			// indexing past the 24 entries.
			int pointer = System.Convert.ToInt32(elapsed / 0.2);
			if (pointer >= 24)
			{
				break;
			}
			Pai temp = board[WinLayout[pointer, 0] + WinOffsetX, WinLayout[pointer, 1] + WinOffsetY];
			if (temp.GetPaiType() != 31)
			{
				temp.SetPaiType(31);
			}
			yield return null;
		}

		//Set Empty
		elapsed = 0f;
		while (elapsed < 5)
		{
			elapsed += Time.deltaTime;
			int pointer = System.Convert.ToInt32(elapsed / 0.2);
			if (pointer >= 24)
			{
				break;
			}
			Pai temp = board[WinLayout[pointer, 0] + WinOffsetX, WinLayout[pointer, 1] + WinOffsetY];
			if (temp.GetPaiType() != 34)
			{
				temp.SetPaiType(34);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Logs one line per board row, with y as the outer loop, using each Pai's ToString.
	/// </summary>
	public void DebugBoard()
	{
		StringBuilder builder = new StringBuilder();
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				builder.Append(" (" + board[x, y].ToString() + ")");
			}
			builder.AppendLine();
		}
		Debug.Log(builder.ToString());
	}

	/// <summary>
	/// Ignores empty cells and toggles off a re-clicked tile. With a tile already selected it
	/// either clears the pair on a Match or moves the selection to the new tile.
	/// </summary>
	public void SetSelection(int x, int y)
	{
		if (board[x, y].GetPaiType() == 34) //Empty pai
		{
			return;
		}
		if ((SelectedX == x) && (SelectedY == y))
		{
			ClearSelection();
			return;
		}
		if ((SelectedX >= 0) && (SelectedY >= 0))
		{
			// Match tries the corner (x, y1) first and gives its answer whenever that corner is
			// empty, so swapping the arguments tests the other corner; the swapped call only
			// matters when the tiles share neither row nor column.
			if (Match(SelectedX, SelectedY, x, y) || ((SelectedX != x) && (SelectedY != y) && (Match(x, y, SelectedX, SelectedY))))
			{
				board[SelectedX, SelectedY].SetPaiType(34);
				board[x, y].SetPaiType(34);
				clearedPai += 2;
				UpdateScore();
				ClearSelection();

				// A full win needs every cell cleared, e.g. 136 tiles on the 17×8 board; in the
				// tutorial 6 cleared tiles ends the game instead.
				if (clearedPai == width * height)
				{
					source.PlayOneShot(winSound, 1.0f);
					StartCoroutine(Win());
					UpdateBestScore();
					SetScore("Win! " + score.ToString());
					isWin = true;
					UpdateHint();
				}
				else if (IsTutorial && clearedPai == 6)
				{
					source.PlayOneShot(winSound, 1.0f);
					SetScore("Win! ");
					isWin = true;
					UpdateHint();
				}
				else
				{
					source.PlayOneShot(matchSound, 1.0f);
					// Refreshes the stored hint pair after the board changed; the dead-board
					// result is not acted on here.
					diedGame();
				}
				return;
			}
			else
			{
				ClearSelection();
			}
		}
		SelectedX = x;
		SelectedY = y;
		board[SelectedX, SelectedY].Select();
		source.PlayOneShot(selectSound, 1.0f);
	}

	private void ClearSelection()
	{
		board[SelectedX, SelectedY].Unselect();
		SelectedX = -1;
		SelectedY = -1;
	}

	/// <summary>
	/// Adds the seconds since actionTime, rounded by Convert.ToInt32; e.g. a match 12.6 s after the
	/// last action adds 13.
	/// </summary>
	public void UpdateScore()
	{
		DateTime currentActionTime = DateTime.Now;
		int delta = System.Convert.ToInt32((currentActionTime - actionTime).TotalSeconds);
		score += delta;
		SetScore(score.ToString());
		actionTime = currentActionTime;
	}

	/// <summary>
	/// The PlayerPrefs default 99999 means no best is saved yet, so the best suffix only appears
	/// once a mode has been won; other widths, such as the tutorial's 4, show only the text.
	/// </summary>
	private void SetScore(string scoreText)
	{
		if (width == 17)
		{
			int scoreHardHigh = PlayerPrefs.GetInt(Game.BestHardScore, 99999);
			if (scoreHardHigh < 99999)
			{
				ScoreText.text = scoreText + " / Best " + scoreHardHigh.ToString();
				return;
			}
		}
		else if (width == 12)
		{
			int scoreEasyHigh = PlayerPrefs.GetInt(Game.BestEasyScore, 99999);
			if (scoreEasyHigh < 99999)
			{
				ScoreText.text = scoreText + " / Best " + scoreEasyHigh.ToString();
				return;
			}
		}
		ScoreText.text = scoreText;
	}

	/// <summary>
	/// Keeps the lower score per mode, keyed by board width 17 (hard) or 12 (easy); other widths
	/// save nothing.
	/// </summary>
	private void UpdateBestScore()
	{
		if (width == 17)
		{
			int scoreHardHigh = PlayerPrefs.GetInt(Game.BestHardScore, 99999);
			if (score < scoreHardHigh)
			{
				PlayerPrefs.SetInt(Game.BestHardScore, score);
			}
			return;
		}
		else if (width == 12)
		{
			int scoreEasyHigh = PlayerPrefs.GetInt(Game.BestEasyScore, 99999);
			if (score < scoreEasyHigh)
			{
				PlayerPrefs.SetInt(Game.BestEasyScore, score);
			}
		}
	}

	//Just use the well known Fisher- Yates shuffle
	private void shuffle()
	{
		// Permutes indices 0..n-1 and gives each cell index/4 as its type, so each type appears
		// exactly four times (types 0..33 on 136 cells); e.g. index 9 becomes type 2.
		int[] tempShuffle = new int[height * width];
		int n = tempShuffle.Length;
		int temp;
		int rnd;
		for (int i = 0; i < height * width; i++)
		{
			tempShuffle[i] = i;
		}
		System.Random random = new System.Random();
		while (n > 0)
		{
			rnd = random.Next(n--);
			temp = tempShuffle[n];
			tempShuffle[n] = tempShuffle[rnd];
			tempShuffle[rnd] = temp;
		}
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				int type = tempShuffle[y * width + x] / 4;
				board[x, y].SetPaiType(type);
			}
		}
	}

	private void Start()
	{
		source.mute = MuteSound;
		score = 0;
		SetScore(score.ToString());
		actionTime = DateTime.Now;

		if (board != null)
		{
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Destroy(board[x, y]);
				}
			}
			board = null;
		}

		hintCount = 5;
		UpdateHint();
		TutorialText.enabled = false;
		if (IsTutorial)
		{
			// The tutorial overwrites the static size, which then stays 4×3 for later loads unless
			// a menu loader resets it.
			width = 4;
			height = 3;
			TutorialText.enabled = true;
		}
		board = new Pai[width, height];
		Canvas canvas = GetComponent<Canvas>();
		// Centres the grid horizontally and puts originY + height × UnitHeight 80 px below
		// Screen.height; e.g. hard mode on a 1920-px-wide screen gives (1920 - 17 × 66) / 2 = 399.
		int originX = (UnityEngine.Screen.width - width * UnitWidth) / 2;
		int originY = UnityEngine.Screen.height - height * UnitHeight - 80;
		int type;
		if (IsTutorial)
		{
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Pai tempPai = Instantiate(pai, new Vector3(x * UnitWidth + originX, y * UnitHeight + originY, 0), Quaternion.identity);
					tempPai.SetPaiType(tutorialMap[x, y]);
					tempPai.X = x;
					tempPai.Y = y;
					tempPai.motherboard = this;
					board[x, y] = tempPai;
					tempPai.transform.SetParent(canvas.transform);
				}
			}
		}
		else
		{
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Pai tempPai = Instantiate(pai, new Vector3(x * UnitWidth + originX, y * UnitHeight + originY, 0), Quaternion.identity);
					// Sequential types, four per type, which shuffle overwrites right after the
					// loop.
					type = (x + y * width) / 4;
					tempPai.SetPaiType(type);
					tempPai.X = x;
					tempPai.Y = y;
					tempPai.motherboard = this;
					board[x, y] = tempPai;
					tempPai.transform.SetParent(canvas.transform);
				}
			}

			shuffle();
		}
		// Reshuffles until diedGame finds a pair, which also leaves that pair in the solution
		// fields for the first hint.
		while (diedGame())
		{
			reshuffle();
		}
	}

	public Pai[,] GetBoard()
	{
		return board;
	}

	private void Update()
	{

	}

	private int sleepDelta;

	/// <summary>
	/// Losing focus records the seconds since actionTime; regaining it sets actionTime to now minus
	/// that amount, so the next UpdateScore skips the time away.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus)
		{
			actionTime = DateTime.Now.AddSeconds(-1 * sleepDelta);
		}
		else
		{
			sleepDelta = System.Convert.ToInt32((DateTime.Now - actionTime).TotalSeconds);
		}
	}

	public bool InRange(int x, int y)
	{
		return (0 <= x) && (x < width) && (0 <= y) && (y < height);
	}

	/// <summary>
	/// GetSmall and GetLarge give the inclusive bounds of the cells strictly between two
	/// coordinates: 2 and 5 give 3..4, while adjacent 2 and 3 give 3..2, an empty range that counts
	/// as clear.
	/// </summary>
	private int GetSmall(int x1, int x2)
	{
		int small = x1;
		if (x2 < small) small = x2;
		return small + 1;
	}

	private int GetLarge(int x1, int x2)
	{
		int large = x1;
		if (x2 > large) large = x2;
		return large - 1;
	}

	//Check if two pai can link
	public bool Match(int x, int y, int x1, int y1)
	{
		// Links same-typed tiles by a straight run of empty cells or by one turn through an empty
		// corner; the two end tiles themselves are not checked for emptiness.
		if ((!InRange(x, y)) || (!(InRange(x1, y1))))
		{
			return false;
		}
		if (board[x, y].GetPaiType() != board[x1, y1].GetPaiType())
		{
			return false;
		}
		int large;
		bool pathClear;
		int i;
		if (x == x1)
		{
			large = GetLarge(y, y1);
			pathClear = true;
			for (i = GetSmall(y, y1); i <= large; i++)
			{
				if (board[x, i].GetPaiType() != 34)
				{
					pathClear = false;
					break;
				}
			}
			return pathClear;
		}
		if (y == y1)
		{
			large = GetLarge(x, x1);
			pathClear = true;
			for (i = GetSmall(x, x1); i <= large; i++)
			{
				if (board[i, y].GetPaiType() != 34)
				{
					pathClear = false;
					break;
				}
			}
			return pathClear;
		}
		// Corner (x, y1): column x between the rows, then row y1 between the columns; if this
		// corner is empty its result is final and the other corner is not tried.
		int cornerX = x;
		int cornerY = y1;
		if (board[cornerX, cornerY].GetPaiType() == 34)
		{
			bool cornerPathClear = true;
			int last = GetLarge(y, y1);
			for (int j = GetSmall(y, y1); j <= last; j++)
			{
				if (board[x, j].GetPaiType() != 34)
				{
					cornerPathClear = false;
					break;
				}
			}
			if (!cornerPathClear)
			{
				return cornerPathClear;
			}
			last = GetLarge(x, x1);
			for (int j = GetSmall(x, x1); j <= last; j++)
			{
				if (board[j, y1].GetPaiType() != 34)
				{
					cornerPathClear = false;
					break;
				}
			}
			return cornerPathClear;
		}
		// Corner (x1, y): column x1 between the rows, then row y between the columns.
		cornerX = x1;
		cornerY = y;
		if (board[cornerX, cornerY].GetPaiType() == 34)
		{
			bool cornerPathClear = true;
			int last = GetLarge(y, y1);
			for (int k = GetSmall(y, y1); k <= last; k++)
			{
				if (board[x1, k].GetPaiType() != 34)
				{
					cornerPathClear = false;
					break;
				}
			}
			if (!cornerPathClear)
			{
				return cornerPathClear;
			}
			last = GetLarge(x, x1);
			for (int k = GetSmall(x, x1); k <= last; k++)
			{
				if (board[k, y].GetPaiType() != 34)
				{
					cornerPathClear = false;
					break;
				}
			}
			return cornerPathClear;
		}
		return false;
	}

	/// <summary>
	/// Slides the dragged tiles by whole cells along one axis, but only when the move would set up
	/// a pair; otherwise nothing changes and a refusal sound plays.
	/// </summary>
	public void TestMove(List<Pai> pais, bool vertical, UnityEngine.Vector2 delta)
	{
		if (pais.Count == 0)
		{
			return;
		}
		if (vertical)
		{
			// Converts the drag to cells with a quarter-cell bias, so a step needs three quarters
			// of a cell: with UnitHeight 96, dy 72 gives (72 + 24) / 96 = 1, dy 70 gives 0, and dy
			// -80 gives (-80 - 24) / 96 = -1.
			int row = (int)(Math.Floor(delta.y) + UnitHeight / 4) / UnitHeight;
			if (delta.y < 0)
			{
				row = (int)(Math.Floor(delta.y) - UnitHeight / 4) / UnitHeight;
			}
			bool isFind = false;
			// Puts the tile leading in the move direction first, so each swap below moves a tile
			// into a cell already vacated rather than onto a tile that has not moved yet; the last
			// |row| entries are then the trailing tiles whose cells empty out.
			if (row < 0)
			{
				pais.Sort((p1, p2) => p1.Y.CompareTo(p2.Y)); //increasing
			}
			else
			{
				pais.Sort((p1, p2) => p2.Y.CompareTo(p1.Y)); //decreasing
			}
			// In each tile's destination row, looks right then left past empty cells to the first
			// tile; a tile of the same type there means the move creates a straight link.
			foreach (Pai p in pais)
			{
				int type = p.GetPaiType();
				int indexY = p.Y + row;
				for (int x = p.X + 1; x < width; x++)
				{
					if (board[x, indexY].GetPaiType() == type)
					{
						isFind = true;
						break;
					}
					if (board[x, indexY].GetPaiType() != 34)
					{
						break;
					}
				}
				if (isFind)
				{
					break;
				}
				for (int x = p.X - 1; x >= 0; x--)
				{
					if (board[x, indexY].GetPaiType() == type)
					{
						isFind = true;
						break;
					}
					if (board[x, indexY].GetPaiType() != 34)
					{
						break;
					}
				}
				if (isFind)
				{
					break;
				}
			}
			// Otherwise checks the cells the trailing tiles leave: if the nearest live tiles on
			// both sides in that row share a type, emptying the cell joins them.
			if (!isFind)//Check new adjacent condition
			{
				int numberOfPai = pais.Count;
				for (int i = numberOfPai - 1; (i >= numberOfPai - Math.Abs(row)) && (i >= 0); i--)
				{
					int firstAfter = -1;
					int firstBefore = -1;
					for (int x = pais[i].X + 1; x < width; x++)
					{
						if (board[x, pais[i].Y].GetPaiType() < 34)
						{
							firstAfter = board[x, pais[i].Y].GetPaiType();
							break;
						}
					}
					for (int x = pais[i].X - 1; x >= 0; x--)
					{
						if (board[x, pais[i].Y].GetPaiType() < 34)
						{
							firstBefore = board[x, pais[i].Y].GetPaiType();
							break;
						}
					}
					if ((firstAfter != -1) && (firstAfter == firstBefore))
					{
						isFind = true;
						break;
					}
				}
			}
			//Match found if (fixed flag)
			if (isFind)
			{
				// Exchanges types rather than Pai objects, so board positions and each Pai's X/Y
				// stay fixed; diedGame then refreshes the hint pair.
				foreach (Pai p in pais)
				{
					Pai tempPai = board[p.X, p.Y + row];
					int type = tempPai.GetPaiType();
					tempPai.SetPaiType(p.GetPaiType());
					p.SetPaiType(type);
				}
				diedGame();
			}
			else
			{
				source.PlayOneShot(cannotMoveSound, 1.0f);
				return;
			}
		}
		else
		{
			// Same procedure as the vertical branch, using columns and UnitWidth and scanning up
			// and down the destination column instead.
			int column = (int)(Math.Floor(delta.x) + UnitWidth / 4) / UnitWidth;
			if (delta.x < 0)
			{
				column = (int)(Math.Floor(delta.x) - UnitWidth / 4) / UnitWidth;
			}
			bool isFind = false;
			if (column < 0)
			{
				pais.Sort((p1, p2) => p1.X.CompareTo(p2.X)); //increasing
			}
			else
			{
				pais.Sort((p1, p2) => p2.X.CompareTo(p1.X)); //decreasing
			}
			//For each pai, check free path.
			foreach (Pai p in pais)
			{
				//If on the path have same type, flag will be set
				int type = p.GetPaiType();
				int indexX = p.X + column;
				for (int y = p.Y + 1; y < height; y++)
				{
					if (board[indexX, y].GetPaiType() == type)
					{
						isFind = true;
						break;
					}
					if (board[indexX, y].GetPaiType() != 34)
					{
						break;
					}
				}
				if (isFind)
				{
					break;
				}
				for (int y = p.Y - 1; y >= 0; y--)
				{
					if (board[indexX, y].GetPaiType() == type)
					{
						isFind = true;
						break;
					}
					if (board[indexX, y].GetPaiType() != 34)
					{
						break;
					}
				}
				if (isFind)
				{
					break;
				}
			}
			if (!isFind)//Check new adjacent condition
			{
				int numberOfPai = pais.Count;
				for (int i = numberOfPai - 1; (i >= numberOfPai - Math.Abs(column)) && (i >= 0); i--)
				{
					int firstAfter = -1;
					int firstBefore = -1;
					for (int y = pais[i].Y + 1; y < height; y++)
					{
						if (board[pais[i].X, y].GetPaiType() < 34)
						{
							firstAfter = board[pais[i].X, y].GetPaiType();
							break;
						}
					}
					for (int y = pais[i].Y - 1; y >= 0; y--)
					{
						if (board[pais[i].X, y].GetPaiType() < 34)
						{
							firstBefore = board[pais[i].X, y].GetPaiType();
							break;
						}
					}
					if ((firstAfter != -1) && (firstAfter == firstBefore))
					{
						isFind = true;
						break;
					}
				}
			}
			//Match found if (fixed flag)
			if (isFind)
			{
				Debug.Log("Found Match at x: " + column);
				foreach (Pai p in pais)
				{
					Pai tempPai = board[p.X + column, p.Y];
					int type = tempPai.GetPaiType();
					tempPai.SetPaiType(p.GetPaiType());
					p.SetPaiType(type);
				}
				diedGame();
			}
			else
			{
				source.PlayOneShot(cannotMoveSound, 1.0f);
			}
		}
	}

	/// <summary>
	/// Maps a coordinate from diedGame's shifted copy back to the real board. In the mode's row or
	/// column, positions from the centre to count cells toward lower (modes 1, 3) or higher (modes
	/// 2, 4) indices move back by offset, so a hint names tiles where they currently are; mode 0
	/// and all other cells pass through.
	/// </summary>
	Coordinate adjustPosition(int x, int y, int mode, int centerx, int centery, int offset, int count = 0)
	{
		if (mode == 1 && y == centery && x <= centerx && x >= centerx - count) { return new Coordinate(x - offset, y); }
		if (mode == 2 && y == centery && x <= centerx + count && x >= centerx) { return new Coordinate(x + offset, y); }
		if (mode == 3 && x == centerx && y <= centery && y >= centery - count) { return new Coordinate(x, y - offset); }
		if (mode == 4 && x == centerx && y <= centery + count && y >= centery) { return new Coordinate(x, y + offset); }
		return new Coordinate(x, y);
	}

	// for diedGame()
	void reshuffle()
	{
		// Redistributes types only among non-empty tiles, so empty cells stay empty.
		List<Pai> liveList = new List<Pai>();
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				if (board[x, y].GetPaiType() < 34)
				{
					liveList.Add(board[x, y]);
				}
			}
		}
		List<int> shuffle = new List<int>();
		int n = liveList.Count;
		for (int i = 0; i < liveList.Count; i++)
		{
			shuffle.Add(i);
		}
		System.Random random = new System.Random();
		while (n > 0)
		{
			int rnd = random.Next(n--);
			int temp = shuffle[n];
			shuffle[n] = shuffle[rnd];
			shuffle[rnd] = temp;
		}
		// Each step swaps two tiles' types, so the count of every type is kept whatever the
		// permutation.
		for (int i = 0; i < shuffle.Count; i++)
		{
			int temp = liveList[i].GetPaiType();
			liveList[i].SetPaiType(liveList[shuffle[i]].GetPaiType());
			liveList[shuffle[i]].SetPaiType(temp);
		}
	}

	/// <summary>
	/// Hint pair written by connected during diedGame; all -1 when no pair was found.
	/// </summary>
	public int solutionx1 = -1;
	public int solutiony1 = -1;
	public int solutionx2 = -1;
	public int solutiony2 = -1;

	/// <summary>
	/// Returns true when no pair is available. It tests a Coordinate copy of the board as it
	/// stands, then, for every empty cell, simulates sliding the nearest unbroken run of tiles from
	/// each side into it, testing and undoing each slide.
	/// </summary>
	private bool diedGame()
	{
		solutionx1 = -1; solutiony1 = -1; solutionx2 = -1; solutiony2 = -1;
		// The lists hold the same Coordinate instances as coordinateMap, so when a simulated slide
		// swaps entries and rewrites X or Y, the lists see the new positions without being
		// rebuilt.
		Dictionary<int, List<Coordinate>> livePaiMap = new Dictionary<int, List<Coordinate>>();
		Coordinate[,] coordinateMap = new Coordinate[width, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				coordinateMap[x, y] = new Coordinate(x, y, board[x, y].GetPaiType());
				if (coordinateMap[x, y].type == 34)
				{
					coordinateMap[x, y].type = -1;
				}
				else
				{
					int type = coordinateMap[x, y].type;
					if (!livePaiMap.ContainsKey(type))
					{
						livePaiMap[type] = new List<Coordinate>();
						livePaiMap[type].Add(coordinateMap[x, y]);
					}
					else
					{
						livePaiMap[type].Add(coordinateMap[x, y]);
					}
				}
			}
		}
		//check current position
		if (staticLiveGame(coordinateMap, livePaiMap, 0, 0, 0, 0, 0))
		{
			return false;
		}
		//check moving horizontal
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				if (coordinateMap[x, y].type == -1) //empty, moving situation
				{
					// Finds the nearest tile left of the gap; offset is its distance to the gap
					// and count the length of the unbroken run ending at that tile.
					int scanner = x - 1;
					while (scanner > -1 && coordinateMap[scanner, y].type < 0)
					{
						scanner--;
					}
					if (scanner >= 0)
					{
						int offset = x - scanner;
						int count = 0;
						while (scanner - count >= 0 && coordinateMap[scanner - count, y].type >= 0)
						{
							count++;
						}

						// Shifts the run right by offset so its last tile lands on x; e.g. row
						// [A][B][_] with x = 2 gives scanner 1, offset 1 and count 2, and the row
						// becomes [_][A][B].
						for (int step = 0; step < count; step++)
						{
							Coordinate temp = coordinateMap[x - step, y];
							coordinateMap[x - step, y] = coordinateMap[scanner - step, y];
							coordinateMap[x - step, y].X = x - step;
							coordinateMap[scanner - step, y] = temp;
							coordinateMap[scanner - step, y].X = scanner - step;
						}

						if (staticLiveGame(coordinateMap, livePaiMap, 1, x, y, offset, count))
						{
							return false;
						}

						// Swapping back restores the grid and the shared coordinates before the
						// next direction is tried; each swap undoes itself.
						for (int step = count - 1; step >= 0; step--)
						{
							Coordinate temp = coordinateMap[x - step, y];
							coordinateMap[x - step, y] = coordinateMap[scanner - step, y];
							coordinateMap[x - step, y].X = x - step;
							coordinateMap[scanner - step, y] = temp;
							coordinateMap[scanner - step, y].X = scanner - step;
						}
					}

					// Modes 2, 3 and 4 repeat this with the run to the right, at lower y and at
					// higher y, shifting it toward the gap.
					scanner = x + 1;
					while (scanner < width && coordinateMap[scanner, y].type < 0)
					{
						scanner++;
					}
					if (scanner < width)
					{
						int offset = scanner - x;
						int count = 0;
						while (scanner + count < width && coordinateMap[scanner + count, y].type >= 0)
						{
							count++;
						}
						for (int step = 0; step < count; step++)
						{
							Coordinate temp = coordinateMap[x + step, y];
							coordinateMap[x + step, y] = coordinateMap[scanner + step, y];
							coordinateMap[x + step, y].X = x + step;
							coordinateMap[scanner + step, y] = temp;
							coordinateMap[scanner + step, y].X = scanner + step;
						}

						if (staticLiveGame(coordinateMap, livePaiMap, 2, x, y, offset, count))
						{
							return false;
						}

						for (int step = count - 1; step >= 0; step--)
						{
							Coordinate temp = coordinateMap[x + step, y];
							coordinateMap[x + step, y] = coordinateMap[scanner + step, y];
							coordinateMap[x + step, y].X = x + step;
							coordinateMap[scanner + step, y] = temp;
							coordinateMap[scanner + step, y].X = scanner + step;
						}
					}

					scanner = y - 1;
					while (scanner > -1 && coordinateMap[x, scanner].type < 0)
					{
						scanner--;
					}

					if (scanner >= 0)
					{
						int offset = y - scanner;
						int count = 0;
						while (scanner - count >= 0 && coordinateMap[x, scanner - count].type >= 0)
						{
							count++;
						}

						for (int step = 0; step < count; step++)
						{
							Coordinate temp = coordinateMap[x, y - step];
							coordinateMap[x, y - step] = coordinateMap[x, scanner - step];
							coordinateMap[x, y - step].Y = y - step;
							coordinateMap[x, scanner - step] = temp;
							coordinateMap[x, scanner - step].Y = scanner - step;
						}

						if (staticLiveGame(coordinateMap, livePaiMap, 3, x, y, offset, count))
						{
							return false;
						}

						for (int step = count - 1; step >= 0; step--)
						{
							Coordinate temp = coordinateMap[x, y - step];
							coordinateMap[x, y - step] = coordinateMap[x, scanner - step];
							coordinateMap[x, y - step].Y = y - step;
							coordinateMap[x, scanner - step] = temp;
							coordinateMap[x, scanner - step].Y = scanner - step;
						}
					}

					scanner = y + 1;
					while (scanner < height && coordinateMap[x, scanner].type < 0)
					{
						scanner++;
					}
					if (scanner < height)
					{
						int offset = scanner - y;
						int count = 0;
						while (scanner + count < height && coordinateMap[x, scanner + count].type >= 0)
						{
							count++;
						}

						for (int step = 0; step < count; step++)
						{
							Coordinate temp = coordinateMap[x, y + step];
							coordinateMap[x, y + step] = coordinateMap[x, scanner + step];
							coordinateMap[x, y + step].Y = y + step;
							coordinateMap[x, scanner + step] = temp;
							coordinateMap[x, scanner + step].Y = scanner + step;
						}

						if (staticLiveGame(coordinateMap, livePaiMap, 4, x, y, offset, count))
						{
							return false;
						}

						for (int step = count - 1; step >= 0; step--)
						{
							Coordinate temp = coordinateMap[x, y + step];
							coordinateMap[x, y + step] = coordinateMap[x, scanner + step];
							coordinateMap[x, y + step].Y = y + step;
							coordinateMap[x, scanner + step] = temp;
							coordinateMap[x, scanner + step].Y = scanner + step;
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Checks every same-type pair in the lists and stops at the first pair that connected accepts.
	/// </summary>
	bool staticLiveGame(Coordinate[,] map, Dictionary<int, List<Coordinate>> livePai, int mode, int centerx, int centery, int offset, int count)
	{
		foreach (int t in livePai.Keys)
		{
			List<Coordinate> list = livePai[t];
			for (int i = 0; i < list.Count - 1; i++)
			{
				for (int j = i + 1; j < list.Count; j++)
				{
					if (connected(map, list[i].X, list[i].Y, list[j].X, list[j].Y, mode, centerx, centery, offset, count))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Accepts only pairs in one row or column with every cell between them empty, with no corner
	/// paths; on success it stores both ends, mapped back through adjustPosition, as the hint pair.
	/// </summary>
	private bool connected(Coordinate[,] map, int x1, int y1, int x2, int y2, int mode, int centerx, int centery, int offset, int count)
	{
		if (x1 == x2)
		{
			int y1s = y1;
			int y2s = y2;
			if (y1 > y2)
			{
				y1s = y2;
				y2s = y1;
			}
			for (int i = y1s + 1; i < y2s; i++)
			{
				if (map[x1, i].type != -1)
				{
					return false;
				}
			}
			Coordinate c1 = adjustPosition(x1, y1, mode, centerx, centery, offset, count);
			Coordinate c2 = adjustPosition(x2, y2, mode, centerx, centery, offset, count);
			solutionx1 = c1.X; solutiony1 = c1.Y; solutionx2 = c2.X; solutiony2 = c2.Y;
			return true;
		}
		if (y1 == y2)
		{
			int x1s = x1;
			int x2s = x2;
			if (x1 > x2)
			{
				x1s = x2;
				x2s = x1;
			}
			for (int i = x1s + 1; i < x2s; i++)
			{
				if (map[i, y1].type != -1)
				{
					return false;
				}
			}
			Coordinate c1 = adjustPosition(x1, y1, mode, centerx, centery, offset, count);
			Coordinate c2 = adjustPosition(x2, y2, mode, centerx, centery, offset, count);
			solutionx1 = c1.X; solutiony1 = c1.Y; solutionx2 = c2.X; solutiony2 = c2.Y;
			return true;
		}
		return false;
	}
}
