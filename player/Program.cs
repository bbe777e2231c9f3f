using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does Unity's part and no more. It opens the first scene (the main-menu roof, holding the
/// GameObject named "workflow" with GameWorkflow and the roofs set as the scene sets them), then runs
/// frames and prints what the game logs, until the game quits or the given number of seconds has passed.
/// The workflow is kept across scene loads (the game's DontDestroyOnLoad component), since its roof
/// loading goes on after the next scene has loaded; a level's scene holds the object "roof" with RoofManager.
/// </summary>
public static class Program
{
	public const string MAIN_MENU_SCENE = "MainMenu";
	public const string MAP_SCENE = "Map";
	public const int LEVELS = 3;
	private const float FRAME_TIME = 1f / 30f;

	/// <summary>
	/// The scene name of a level of the first roof in the game's own style, e.g. "1.roof.2.level"; SoundManager
	/// gives game music to scene names holding "level".
	/// </summary>
	public static string LevelScene(LevelTypes level)
	{
		return (int)RoofTypes.American_1 + ".roof." + (int)level + ".level";
	}

	public static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.MaxValue;
		GameWorkflow workflow = OpenFirstScene();
		Debug.Log("Scene " + Application.loadedLevelName + " opened with " + workflow.name);
		while (!Host.quitRequested && Time.realtimeSinceStartup < seconds)
			Host.Step(1, FRAME_TIME);
		Debug.Log(Host.quitRequested ? "The game quit." : "Stopped after " + seconds + " s.");
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			if (go.transform.parent == null)
				Debug.Log("In the scene: " + go.name);
		return 0;
	}

	/// <summary>
	/// Creates the first scene's root objects with the game's own components.
	/// </summary>
	public static GameWorkflow OpenFirstScene()
	{
		GameWorkflow workflow = null;
		Host.LoadScene(MAIN_MENU_SCENE, () =>
		{
			GameObject go = new GameObject("workflow");
			workflow = go.AddComponent<GameWorkflow>();
			workflow.roofs = Roofs();
			go.AddComponent<DontDestroyOnLoad>();
		});
		Host.RegisterScene(MAP_SCENE);
		for (int i = 1; i <= LEVELS; i++)
			Host.RegisterScene(LevelScene((LevelTypes)i), () => new GameObject("roof").AddComponent<RoofManager>());
		return workflow;
	}

	/// <summary>
	/// The roofs the first scene's workflow lists: the main menu, the map, and the first levels of the
	/// first roof, each linked to the one before and after it.
	/// </summary>
	public static List<Roof> Roofs()
	{
		List<Roof> roofs = new List<Roof>();
		roofs.Add(new Roof { name = MAIN_MENU_SCENE, isMainMenu = true });
		roofs.Add(new Roof { name = MAP_SCENE, isMap = true });
		for (int i = 1; i <= LEVELS; i++)
			roofs.Add(new Roof
			{
				name = LevelScene((LevelTypes)i),
				roofType = RoofTypes.American_1,
				levelType = (LevelTypes)i,
				previousRoof = i > 1 ? LevelScene((LevelTypes)(i - 1)) : string.Empty,
				nextRoof = i < LEVELS ? LevelScene((LevelTypes)(i + 1)) : string.Empty
			});
		return roofs;
	}
}
