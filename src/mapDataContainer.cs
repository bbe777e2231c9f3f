/*
 * Holds the roof map screen's colliders, level counts, names, icons and level-card sprites, all
 * assigned in the inspector; it has no behaviour of its own.
 */
using UnityEngine;

public class mapDataContainer : MonoBehaviour {
	public Collider[] roofColliders;
	public int[] numberOfLevels;
	
	public UILabel roofNameLabel;
	public string[] roofNames;
	public UISprite roofIconSprite;
	public string[] roofIcons;
	
	public Transform levelCardBox;
	/// <summary>
	/// roofLevelSwitcher moves this card sideways to mark the chosen level.
	/// </summary>
	public Transform activeCard;
	public Transform[] levelCards;
	
	public UISprite[] levelCardBackgrounds;
	public UISprite[] levelCardIcons;
	public UISprite[] levelCard1stStars;
	public UISprite[] levelCard2ndStars;
	public UISprite[] levelCard3rdStars;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
