using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in and the game keep their state in statics, as Unity does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program afresh with nothing stored and drives it with the start's own
/// commands. Boards are written top row first, rows split by "/", empty cells "..".
/// </summary>
public class GameTests
{
	private readonly StringWriter output = new StringWriter();
	private readonly StringWriter log = new StringWriter();

	public GameTests()
	{
		Console.SetOut(output);
		Console.SetError(log);
		File.Delete(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
		Program.Start();
	}

	private static Game Game => Object.FindObjectOfType<Game>();

	private static string Run(params string[] commands)
	{
		string screen = null;
		foreach (string command in commands)
		{
			screen = Program.Command(command);
			Assert.DoesNotContain("usage", screen);
		}
		return screen;
	}

	private static void SetBoard(string rows)
	{
		string[][] cells = rows.Split('/').Select(row => row.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
		for (int y = 0; y < Game.height; y++)
		{
			for (int x = 0; x < Game.width; x++)
			{
				string cell = cells[Game.height - 1 - y][x];
				Game.board[x, y].SetPaiType(cell == ".." ? 34 : int.Parse(cell));
			}
		}
	}

	private static string Board()
	{
		return string.Join(" / ", Enumerable.Range(0, Game.height).Reverse().Select(y =>
			string.Join(" ", Enumerable.Range(0, Game.width).Select(x => Game.board[x, y].GetPaiType()).Select(type => type == 34 ? ".." : type.ToString("00")))));
	}

	private static bool Shaking(int x, int y)
	{
		return !Game.board[x, y].imageObject.transform.rotation.Equals(Quaternion.identity);
	}

	/// <summary>
	/// Fills the board with pairs of one column and clears them, returning the last screen.
	/// </summary>
	private static string ClearBoard()
	{
		string screen = null;
		for (int x = 0; x < Game.width; x++)
		{
			for (int y = 0; y < Game.height; y++)
			{
				Game.board[x, y].SetPaiType((x * Game.height + y) / 2 % 34);
			}
		}
		for (int x = 0; x < Game.width; x++)
		{
			for (int y = 0; y < Game.height; y += 2)
			{
				screen = Run("click " + x + " " + y, "click " + x + " " + (y + 1));
			}
		}
		return screen;
	}

	private static int Score()
	{
		return int.Parse(Game.ScoreText.text.Split(' ')[0]);
	}

	[Fact]
	public void HardGameDealsEachTypeFourTimesOnALiveBoard()
	{
		Run("hard");
		Assert.Equal((17, 8), (Game.width, Game.height));
		int[] types = Game.board.Cast<Pai>().Select(pai => pai.GetPaiType()).ToArray();
		Assert.All(Enumerable.Range(0, 34), type => Assert.Equal(4, types.Count(t => t == type)));
		Assert.NotEqual(Enumerable.Range(0, 136).Select(i => (i / 8 + i % 8 * 17) / 4), types);
		Assert.True(Game.solutionx1 >= 0);
	}

	[Fact]
	public void EasyGameScalesItsTwelveBySixTiles()
	{
		Run("easy", "wait 0");
		Assert.Equal((12, 6), (Game.width, Game.height));
		Assert.All(Game.board.Cast<Pai>(), pai => Assert.Equal(4f, pai.transform.localScale.x));
	}

	[Fact]
	public void TutorialIsWonAfterSixTiles()
	{
		string screen = Run("tutorial");
		Assert.Contains("Tutorial: ", screen);
		Assert.Equal(".. 02 03 11 / 01 02 10 03 / .. 01 .. ..", Board());
		screen = Run("click 1 0", "click 0 1", "click 1 1", "click 1 2", "drag 2 1 -1 0", "click 2 1", "click 2 2");
		Assert.Contains("score: Win! \n", screen);
	}

	[Fact]
	public void SoundToggleIsStoredAndMutesTheGame()
	{
		Assert.Contains("sound (mute)", Program.Screen());
		Run("tutorial");
		Assert.True(Game.GetComponent<AudioSource>().mute);
		Run("home", "sound");
		Program.Start();
		Assert.Contains("sound (sound)", Program.Screen());
		Run("tutorial");
		Assert.False(Game.GetComponent<AudioSource>().mute);
	}

	// Job 5, exit: the quit button calls LoadScene.ExitGame, which ends the process through
	// Application.Quit; it is followed in the code, not run.

	[Fact]
	public void TapSelectsAndUnselectsTiles()
	{
		Run("tutorial", "click 1 0");
		Assert.True(Game.board[1, 0].Selected);
		Assert.Equal(Game.pai.imageGrey, Game.board[1, 0].imageObject.GetComponent<Image>().material);
		Run("click 0 0");
		Assert.True(Game.board[1, 0].Selected);
		Run("click 1 0");
		Assert.False(Game.board[1, 0].Selected);
		Assert.Null(Game.board[1, 0].imageObject.GetComponent<Image>().material);
		Run("click 1 0", "click 1 1");
		Assert.False(Game.board[1, 0].Selected);
		Assert.True(Game.board[1, 1].Selected);
	}

	[Fact]
	public void MatchClearsThePairAndScoresTheSecondsSinceTheLastAction()
	{
		Run("sound", "tutorial", "wait 1.2", "click 1 0", "click 0 1");
		Assert.Equal(".. 02 03 11 / .. 02 10 03 / .. .. .. ..", Board());
		Assert.Contains("sound: match", output.ToString());
		Assert.True(Score() >= 1);
	}

	[Fact]
	public void SlideThatOpensAMatchMovesTheLineAndTheHint()
	{
		Run("tutorial", "click 1 0", "click 0 1", "click 1 1", "click 1 2", "drag 2 1 -1 0");
		Assert.Equal(".. .. 03 11 / .. 10 03 .. / .. .. .. ..", Board());
		Run("hint");
		Assert.True(Shaking(2, 1) && Shaking(2, 2));
		Assert.False(Shaking(3, 1));
	}

	[Fact]
	public void HintShakesAPairAndAnAdGivesHintsBack()
	{
		string screen = Run("tutorial", "hint");
		Assert.True(Shaking(1, 1) && Shaking(1, 2));
		Assert.Contains("score: 15\nhint button: Hint (4)\n", screen);
		screen = Run("hint", "hint", "hint", "hint");
		Assert.Contains("score: 75\nhint button: View Ads\n", screen);
		Assert.Contains("hint button: Hint (5)\n", Run("hint"));
		Assert.Contains("score: 45\n", Run("click 1 1", "click 1 2"));
	}

	[Fact]
	public void DeadBoardAsksToReshuffleOrExit()
	{
		Run("tutorial");
		SetBoard("00 01 02 03 / 04 09 09 05 / 06 07 08 10");
		string dead = Board().Replace(" 09 09", " .. ..");
		Assert.Contains("dialog: Exit or Resuffle: No valid move, choose Yes to reshuffle and No to Exit [yes] [no] \n", Run("click 1 1", "click 2 1", "hint"));
		Assert.Equal("score: 0", Run("yes").Split('\n')[0]);
		// The swaps that reshuffle makes can give back the same order; another try tells.
		for (int i = 0; i < 3 && Board() == dead; i++)
		{
			Run("hint", "yes");
		}
		Assert.NotEqual(dead, Board());
		Assert.Equal(dead.OrderBy(c => c), Board().OrderBy(c => c));
		Assert.Equal(Board().IndexOf(".. .."), dead.IndexOf(".. .."));
		Assert.Contains("dialog: ", Run("hint"));
		Assert.StartsWith("menu: ", Run("no"));
	}

	[Fact]
	public void WinPlaysTheAnimationAndKeepsTheBestScore()
	{
		Run("sound", "easy");
		string screen = ClearBoard();
		Assert.Contains("sound: win", output.ToString());
		Assert.Contains(Game.board.Cast<Pai>(), pai => pai.GetPaiType() == 31);
		Assert.Contains("score: Win! 0 / Best 0\n", screen);
		Assert.StartsWith("score: 0 / Best 0\n", Run("home", "easy"));
	}

	[Fact]
	public void HomeGoesBackToTheMenu()
	{
		Assert.StartsWith("menu: ", Run("tutorial", "home"));
	}

	[Fact]
	public void TimeWithoutFocusIsNotScored()
	{
		Run("tutorial", "focus off", "wait 1.2", "focus on", "click 1 0", "click 0 1");
		Assert.Equal(0, Score());
	}

	[Fact]
	public void DebugWritesTheBoardAndEachFrameLogsGrad1()
	{
		Run("tutorial", "debug");
		Assert.Contains(" ([1](1,0) ) ([34](2,0) )", log.ToString());
		Assert.Contains("grad1", log.ToString());
	}

	[Fact]
	public void MatchNeedsOneTypeAndAPathWithAtMostOneCorner()
	{
		Run("tutorial");
		SetBoard("01 .. .. .. / .. .. .. .. / 01 .. .. ..");
		Run("click 0 2", "click 0 0");
		Assert.Equal(".. .. .. .. / .. .. .. .. / .. .. .. ..", Board());
		// The corner above the first tile is tried first.
		SetBoard(".. .. 03 .. / .. .. 04 .. / 03 04 .. ..");
		Run("click 0 0", "click 2 2");
		Assert.Equal(".. .. .. .. / .. .. 04 .. / .. 04 .. ..", Board());
		// Blocked there, the other corner links.
		SetBoard(".. 05 03 .. / .. .. .. .. / 03 .. .. ..");
		Run("click 0 0", "click 2 2");
		Assert.Equal(".. 05 .. .. / .. .. .. .. / .. .. .. ..", Board());
		// Both corners blocked: the second tile is selected instead.
		SetBoard(".. 05 03 .. / .. .. 06 .. / 03 .. .. ..");
		Run("click 0 0", "click 2 2");
		Assert.Equal(".. 05 03 .. / .. .. 06 .. / 03 .. .. ..", Board());
		Assert.True(Game.board[2, 2].Selected && !Game.board[0, 0].Selected);
		// Tiles of two types never match.
		Run("click 2 1");
		Assert.True(Game.board[2, 1].Selected && Game.board[2, 2].GetPaiType() == 3);
	}

	[Fact]
	public void DragIsLimitedToFreeCellsAndKeptOnlyWhenItOpensAMatch()
	{
		Run("sound", "tutorial");
		// The range stops at the first run of empty cells: the tile goes one cell, not three.
		SetBoard(".. .. .. .. / .. 05 .. .. / 05 .. 06 ..");
		Run("drag 0 0 3 0");
		Assert.Equal(".. .. .. .. / .. 05 .. .. / .. 05 06 ..", Board());
		Assert.DoesNotContain("cannotmove", output.ToString());
		Run("drag 2 0 1 0");
		Assert.Equal(".. .. .. .. / .. 05 .. .. / .. 05 06 ..", Board());
		Assert.Contains("sound: cannotmove", output.ToString());
		// A vertical drag of most of a cell moves the column by one whole cell.
		SetBoard(".. .. 09 .. / 09 .. .. .. / 08 .. .. ..");
		Run("drag 0 0 0 0.8", "hint");
		Assert.Equal("09 .. 09 .. / 08 .. .. .. / .. .. .. ..", Board());
		Assert.True(Shaking(0, 2) && Shaking(2, 2));
	}

	[Fact]
	public void DeadBoardSearchFollowsSlides()
	{
		Run("tutorial");
		// The only move is a slide; the hint shows the tiles where they are now.
		SetBoard(".. .. .. 07 / .. .. 05 07 / 05 .. .. ..");
		Run("click 3 2", "click 3 1", "hint");
		Assert.True(Shaking(0, 0) && Shaking(2, 1));
		Assert.DoesNotContain("dialog", Program.Screen());
		// A pair that no slide brings into line is no move.
		SetBoard("00 01 02 03 / 04 09 09 05 / 06 00 07 08");
		Assert.Contains("dialog: ", Run("click 1 1", "click 2 1", "hint"));
		// After a reshuffle the search runs again.
		SetBoard("00 00 00 00 / 00 .. .. 00 / 00 00 00 00");
		Assert.Contains("score: 30\n", Run("yes", "hint"));
	}

	[Fact]
	public void BestScoreIsKeptPerModeOnlyWhenLower()
	{
		Run("easy");
		ClearBoard();
		Run("home", "easy", "hint");
		Assert.Contains("score: Win! 15 / Best 0\n", ClearBoard());
		Assert.StartsWith("score: 0\n", Run("home", "hard"));
	}
}
