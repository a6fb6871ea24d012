// The start: builds the scene, runs the frames through the Unity stand-in and turns typed commands
// (standard input, one a line) into the clicks and keys that NGUI and Unity would deliver.
//   show | click NAME | key NAME | wait SECONDS      options: --seed N, --boosters TYPE,TYPE,..., debug hex|square
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CasualUtilities;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string debug = null;
		List<string> boosters = null;
		for (int i = 0; i < args.Length; ++i)
		{
			if (args[i] == "--seed" && i + 1 < args.Length)
				UnityEngine.Random.InitState(int.Parse(args[++i]));
			else if (args[i] == "--boosters" && i + 1 < args.Length)
				boosters = args[++i].Split(',').ToList();
			else if (args[i] == "debug" && i + 1 < args.Length)
				debug = args[++i];
		}

		GameScene.Build(debug, boosters);
		Settle();
		Console.WriteLine("Type show, click NAME, key NAME or wait SECONDS.");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length > 0)
				Console.Write(Run(line.Trim()));
		}
		return 0;
	}

	/// <summary>
	/// Runs one command and returns what it prints.
	/// </summary>
	public static string Run(string command)
	{
		string[] words = command.Split(new[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "show":
				return Show();
			case "click":
				string clicked = Click(arg);
				Settle();
				return clicked;
			case "key":
				Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				Settle();
				return string.Empty;
			case "wait":
				Host.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				Settle();
				return string.Empty;
		}
		return "Unknown command: " + command + "\n";
	}

	/// <summary>
	/// Runs frames until the map is generated, no tween that ends is still playing and a pending
	/// game over has shown, for one second in a row (at most thirty seconds).
	/// </summary>
	public static void Settle()
	{
		float calm = 0f;
		for (float time = 0f; calm < 1f && time < 30f; time += Host.FrameTime)
		{
			Host.Frame();
			calm = Busy() ? 0f : calm + Host.FrameTime;
		}
	}

	private static bool Busy()
	{
		GameManager game = GameManager.Instance;
		return MapGenerator.Instance.Generating
			|| (game.GameOver && !game.GameOverUI.gameObject.activeSelf)
			|| UnityEngine.Object.FindObjectsOfType<UITweener>().Any(t => t.enabled && t.style == UITweener.Style.Once);
	}

	/// <summary>
	/// A tap on the active object of that name (a tile by its coordinates), as NGUI delivers it:
	/// press, release, click. An object whose collider is off gets nothing.
	/// </summary>
	public static string Click(string name)
	{
		GameObject target = null;
		Match coords = Regex.Match(name, @"^\((\d+),(\d+)\)$");
		Map map = GameManager.Instance.CurrentMap;
		if (coords.Success)
		{
			int x = int.Parse(coords.Groups[1].Value), y = int.Parse(coords.Groups[2].Value);
			if (x < map.Width && y < map.Height && map.Tiles[x, y] != null)
				target = map.Tiles[x, y].gameObject;
		}
		else
		{
			// A booster's icon by its type, and its shop button as TYPE/Shop.
			string[] path = name.Split('/');
			BoosterUI booster = UnityEngine.Object.FindObjectsOfType<BoosterUI>().FirstOrDefault(b => b.boosterType == path[0]);
			if (booster == null)
				target = GameObject.Find(name);
			else if (path.Length == 1)
				target = booster.gameObject;
			else if (booster.transform.Find(path[1]) != null)
				target = booster.transform.Find(path[1]).gameObject;
		}

		if (target == null || !target.activeInHierarchy)
			return "Nothing named " + name + " to click.\n";
		Collider collider = target.GetComponent<Collider>();
		if (collider != null && !collider.enabled)
			return name + " does not respond.\n";
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		return string.Empty;
	}

	/// <summary>
	/// What a player sees: the map, the counters, the timer, the boosters, and every active label
	/// and popup with its buttons.
	/// </summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		GameManager game = GameManager.Instance;
		Map map = game.CurrentMap;
		text.AppendFormat("Map {0}x{1}, par {2}{3}\n", map.Width, map.Height, map.Par, MapGenerator.Instance.Generating ? " (generating)" : "");
		MapTile[,] tiles = map.Tiles;
		for (int y = 0; y < map.Height; ++y)
		{
			for (int x = 0; x < map.Width; ++x)
			{
				MapTile tile = tiles[x, y];
				if (tile == null)
					continue;
				text.AppendFormat("  ({0},{1}) {2,-8}", x, y, tile.Type);
				WalkableMapTile walkable = tile as WalkableMapTile;
				if (walkable != null)
					text.AppendFormat(" {0,-10}", walkable.State);
				QuestionMapTile question = tile as QuestionMapTile;
				if (question != null)
					text.AppendFormat(" {0,-13}{1}", question.Theme, question.Failed ? " failed" : question.Scored ? " scored" : "");
				UISprite sprite = tile.GetComponent<UISprite>();
				if (sprite != null)
					text.AppendFormat(" sprite {0}", sprite.spriteName);
				MeshRenderer mesh = tile.GetComponent<MeshRenderer>();
				if (mesh != null)
					text.AppendFormat(" colour {0}", mesh.material.color);
				if (game.Player.CurrentTile == tile)
					text.Append("  <- player");
				text.AppendLine();
			}
		}
		text.AppendFormat("Score {0}  moves {1}  par: in time {2}, late {3}, expelled {4}\n", game.Score, game.Moves, game.InTimePar, game.LatePar, game.ExpelledPar);
		text.AppendFormat("{0}Timer {1}\n", game.GamePaused ? "Paused. " : "", Timer.Running ? Timer.RemainingTimeAsInt + " s" + (Timer.Paused ? " (paused)" : "") : "stopped");
		if (game.BoostersManager != null)
		{
			text.Append("Boosters:");
			foreach (Booster booster in game.BoostersManager.Boosters)
				text.AppendFormat(" {0}{1}{2}{3}{4};", booster.m_type, booster.Inactive ? " inactive" : "", booster.Locked ? " locked" : "", booster.Activated ? " activated" : "", booster.Used ? " used" : "");
			text.AppendLine();
		}
		foreach (PopupUI popup in UnityEngine.Object.FindObjectsOfType<PopupUI>())
			text.AppendFormat("Popup {0}\n", popup.name);
		if (QuestionManager.Instance.UI.gameObject.activeInHierarchy)
			text.Append("Popup QuestionUI\n");
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if (label.enabled && !string.IsNullOrEmpty(label.text))
				text.AppendFormat("  label {0}: {1}\n", label.name, label.text);
		}
		foreach (Collider collider in UnityEngine.Object.FindObjectsOfType<Collider>())
		{
			if (collider.enabled && collider.GetComponent<MapTile>() == null && collider.GetComponent<PlayerAvatar>() == null)
			{
				UILabel label = collider.GetComponentInChildren<UILabel>();
				text.AppendFormat("  button {0}{1}\n", ClickName(collider.gameObject), label != null ? ": " + label.text : "");
			}
		}
		return text.ToString();
	}

	private static string ClickName(GameObject obj)
	{
		BoosterUI booster = obj.GetComponent<BoosterUI>();
		if (booster != null)
			return booster.boosterType;
		booster = obj.transform.parent != null ? obj.transform.parent.GetComponent<BoosterUI>() : null;
		return booster != null ? booster.boosterType + "/" + obj.name : obj.name;
	}
}
