using System;

[Serializable]
public class Roof
{
	public string name = string.Empty;
    public RoofTypes roofType;
    public bool isMainMenu;
    public bool isMap;
	public LevelTypes levelType;
	public string r2rPrefabName = string.Empty;
	public BriefDescriptor[] briefs;
	public bool playBriefOnStart;
	/// <summary>
	/// Camera background colour set when the level is entered for the first time.
	/// </summary>
	public UnityEngine.Color bgColor;
	/// <summary>
	/// Must match a key in GameWorkflowModel.roofs, or the lookup gives null.
	/// </summary>
	public string nextRoof = string.Empty;
    public string previousRoof = string.Empty;
}
