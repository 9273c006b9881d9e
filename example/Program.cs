// The start: does the host's part that Unity would do. It builds the objects that the menu scene
// "Entry" and the game scene "MainScene" hold, runs frames, turns typed commands into the clicks,
// drags and button presses that Unity would deliver, and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
	private const string Usage = "usage: hard | easy | tutorial | sound | quit on the menu; click X Y | drag X Y DX DY | hint | home | yes | no | debug | focus off|on | wait SECONDS in the game\n";
	private const string TutorialText = "Tutorial: tap two equal tiles that a path of empty cells with at most one turn links. Drag a line of tiles into free cells when that opens a match. Clear 6 tiles to win.";

	/// <summary>
	/// The loaded scene's buttons by the command that presses them.
	/// </summary>
	private static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

	public static void Main()
	{
		Start();
		Console.Write(Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.Write(Command(line));
		}
	}

	/// <summary>
	/// Registers both scene builders before the first load. LoadScene then builds Entry and runs
	/// its Awake calls at once, and the frame that follows runs Start, so the menu is set up before
	/// Main prints the first screen.
	/// </summary>
	public static void Start()
	{
		Player.Scenes["Entry"] = BuildEntry;
		Player.Scenes["MainScene"] = BuildMainScene;
		SceneManager.LoadScene("Entry");
		Player.Frame();
	}

	/// <summary>
	/// Runs one command, then a frame, and returns the screen; a line it can't read returns the
	/// usage line.
	/// </summary>
	public static string Command(string line)
	{
		// Empty entries are dropped, so extra spaces between words do no harm.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Game game = Object.FindObjectOfType<Game>();
		// numbers[0] stays 0 and is never read. Each later word is parsed with the invariant
		// culture, so "1.2" means 1.2 in any locale. A word that is not a number becomes NaN,
		// which fails every comparison: "wait abc" gives NaN >= 0, which is false, so the usage
		// line is returned.
		float[] numbers = new float[words.Length];
		for (int i = 1; i < words.Length; i++)
		{
			if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
			{
				numbers[i] = float.NaN;
			}
		}
		// Button words are tried first. A button that is not interactable, or that sits under an
		// inactive object, falls through to the later branches and ends at the usage line. An
		// example is "yes" while the dialog panel is hidden.
		if (words.Length == 1 && buttons.TryGetValue(words[0], out Button button) && button.interactable && button.gameObject.activeInHierarchy)
		{
			button.onClick.Invoke();
		}
		else if (game != null && words.Length == 3 && words[0] == "click" && Tile(game, numbers) is Pai clicked)
		{
			clicked.OnPointerClick(new PointerEventData(EventSystem.current));
		}
		else if (game != null && words.Length == 5 && words[0] == "drag" && Tile(game, numbers) is Pai dragged && !float.IsNaN(numbers[3] + numbers[4]))
		{
			Drag(dragged, new Vector2(numbers[3] * Game.UnitWidth, numbers[4] * Game.UnitHeight));
		}
		else if (game != null && line.Trim() == "debug")
		{
			game.DebugBoard();
		}
		else if (words.Length == 2 && words[0] == "focus" && (words[1] == "on" || words[1] == "off"))
		{
			Player.Focus(words[1] == "on");
		}
		else if (words.Length == 2 && words[0] == "wait" && numbers[1] >= 0)
		{
			DateTime end = DateTime.Now.AddSeconds(numbers[1]);
			while (DateTime.Now < end)
			{
				Player.Frame();
				Thread.Sleep(10);
			}
		}
		else
		{
			return Usage;
		}
		// Every accepted command gets one more frame, so the returned screen shows its effects.
		Player.Frame();
		return Screen();
	}

	private static Pai Tile(Game game, float[] numbers)
	{
		// A fraction such as 1.5 casts to 1, which no longer equals 1.5, so the cell is rejected.
		// NaN never equals anything, so it is rejected too.
		int x = (int)numbers[1];
		int y = (int)numbers[2];
		return x == numbers[1] && y == numbers[2] && game.InRange(x, y) ? game.board[x, y] : null;
	}

	/// <summary>
	/// As Unity delivers a drag: begin-drag with the first movement, a drag event for each
	/// movement, then end-drag.
	/// </summary>
	private static void Drag(Pai pai, Vector2 distance)
	{
		// Each event carries a quarter of the distance. A 3-cell drag sends four deltas of 0.75
		// UnitWidth. One PointerEventData is reused, with dragging still false during OnBeginDrag.
		const int moves = 4;
		PointerEventData data = new PointerEventData(EventSystem.current);
		data.delta = new Vector2(distance.x / moves, distance.y / moves);
		pai.OnBeginDrag(data);
		data.dragging = true;
		for (int i = 0; i < moves; i++)
		{
			pai.OnDrag(data);
		}
		pai.OnEndDrag(data);
	}

	public static string Screen()
	{
		StringBuilder screen = new StringBuilder();
		LoadScene menu = Object.FindObjectOfType<LoadScene>();
		// The menu scene is known by its LoadScene. Its screen is one line whose sound entry shows
		// the sprite name the menu last put on the sound button.
		if (menu != null)
		{
			return "menu: hard | easy | tutorial | sound (" + menu.SoundButton.GetComponent<Image>().sprite.name + ") | quit\n";
		}
		Game game = Object.FindObjectOfType<Game>();
		screen.AppendLine("score: " + game.ScoreText.text);
		screen.AppendLine("hint button: " + game.HintButton.GetComponentInChildren<Text>().text + (game.HintButton.interactable ? "" : " (not interactable)"));
		if (game.TutorialText.enabled)
		{
			screen.AppendLine(game.TutorialText.text);
		}
		// Prints the top row first: y runs down from height - 1, so row 0 is the last line.
		for (int y = Game.height - 1; y >= 0; y--)
		{
			for (int x = 0; x < Game.width; x++)
			{
				Image image = game.board[x, y].imageObject.GetComponent<Image>();
				// Any material gives "*", a rotated image gives "~", and otherwise the mark is
				// blank. The material is checked first, so a tile that has a material and is also
				// rotated shows "*".
				string mark = image.material != null ? "*" : image.transform.rotation.Equals(Quaternion.identity) ? " " : "~";
				// PaiPrefab names sprites by type with two digits, and type 34 prints as "..".
				screen.Append((image.sprite.name == "34" ? ".." : image.sprite.name) + mark + " ");
			}
			screen.AppendLine();
		}
		// The dialog line appears only while the panel is active. It lists, in yes, no, cancel, ok
		// order, the buttons that MessageBox left active.
		ModalPanel panel = ModalPanel.Instance();
		if (panel.modalPanelObject.activeSelf)
		{
			screen.Append("dialog: " + panel.title.text + ": " + panel.message.text + " ");
			foreach (Button answer in new[] { panel.yesButton, panel.noButton, panel.cancelButton, panel.okButton })
			{
				screen.Append(answer.gameObject.activeSelf ? "[" + answer.gameObject.name + "] " : "");
			}
			screen.AppendLine();
		}
		return screen.ToString();
	}

	private static void BuildEntry()
	{
		// The previous scene's objects are dropped on load, so its buttons must no longer answer
		// commands.
		buttons.Clear();
		LoadScene menu = new GameObject("Menu").AddComponent<LoadScene>();
		menu.muteSound = new Sprite { name = "mute" };
		menu.enableSound = new Sprite { name = "sound" };
		AddButton("hard", null).onClick.AddListener(menu.SceneLoader);
		AddButton("easy", null).onClick.AddListener(menu.SceneEasyLoader);
		AddButton("tutorial", null).onClick.AddListener(menu.SceneTutorialLoader);
		menu.SoundButton = AddButton("sound", null);
		menu.SoundButton.onClick.AddListener(menu.ToggleSound);
		// The Image is what Screen reads the sound sprite name from.
		menu.SoundButton.gameObject.AddComponent<Image>();
		AddButton("quit", null).onClick.AddListener(menu.ExitGame);
	}

	private static void BuildMainScene()
	{
		buttons.Clear();
		// Its Awake sets EventSystem.current, which Command passes to every pointer event.
		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("Main Camera").AddComponent<SelectableImage>();
		GameObject canvas = new GameObject("Canvas");
		Game game = canvas.AddComponent<Game>();
		canvas.AddComponent<Canvas>();
		// Game's AudioSource sits on Game's own object.
		canvas.AddComponent<AudioSource>();
		game.pai = PaiPrefab();
		game.winSound = new AudioClip { name = "win" };
		game.selectSound = new AudioClip { name = "select" };
		game.matchSound = new AudioClip { name = "match" };
		game.cannotMoveSound = new AudioClip { name = "cannotmove" };
		game.HintButton = AddButton("hint", canvas.transform);
		game.HintButton.onClick.AddListener(game.ShowHints);
		// The label is a child, because the button itself has no Text. Screen finds it with
		// GetComponentInChildren.
		AddText("Text", game.HintButton.transform);
		AddButton("home", canvas.transform).onClick.AddListener(game.HomeSceneLoader);
		game.ScoreText = AddText("ScoreText", canvas.transform);
		game.TutorialText = AddText("TutorialText", canvas.transform);
		// The text is always set; Screen prints it only while the component is enabled.
		game.TutorialText.text = TutorialText;

		ModalPanel panel = new GameObject("ModalPanel").AddComponent<ModalPanel>();
		panel.modalPanelObject = new GameObject("Panel");
		panel.modalPanelObject.transform.SetParent(panel.transform);
		// Hidden until MessageBox. The answer buttons below are children of this object, so their
		// commands fail while it is inactive.
		panel.modalPanelObject.SetActive(false);
		Transform dialog = panel.modalPanelObject.transform;
		panel.title = AddText("Title", dialog);
		panel.message = AddText("Message", dialog);
		panel.iconImage = new GameObject("Icon").AddComponent<Image>();
		panel.iconImage.transform.SetParent(dialog);
		panel.yesButton = AddButton("yes", dialog);
		panel.noButton = AddButton("no", dialog);
		panel.cancelButton = AddButton("cancel", dialog);
		panel.okButton = AddButton("ok", dialog);
	}

	/// <summary>
	/// Game's pai prefab: a tile with a child image, blank placeholder sprites named by type and
	/// the grey material. A prefab is kept inactive; only its clones run.
	/// </summary>
	private static Pai PaiPrefab()
	{
		GameObject prefab = new GameObject("Pai");
		prefab.SetActive(false);
		prefab.transform.localScale = new Vector3(3, 3, 1);
		Pai pai = prefab.AddComponent<Pai>();
		pai.imageObject = new GameObject("Image");
		pai.imageObject.AddComponent<Image>();
		pai.imageObject.transform.SetParent(prefab.transform);
		// 35 sprites named "00" to "34"; Screen treats "34" as the empty cell.
		pai.typeSprites = new Sprite[35];
		for (int type = 0; type < pai.typeSprites.Length; type++)
		{
			pai.typeSprites[type] = new Sprite { name = type.ToString("00") };
		}
		pai.imageGrey = new Material { name = "imageGrey" };
		return pai;
	}

	private static Button AddButton(string command, Transform parent)
	{
		Button button = new GameObject(command).AddComponent<Button>();
		button.transform.SetParent(parent);
		// A later button with the same command replaces the earlier one.
		buttons[command] = button;
		return button;
	}

	private static Text AddText(string name, Transform parent)
	{
		Text text = new GameObject(name).AddComponent<Text>();
		text.transform.SetParent(parent);
		return text;
	}
}
