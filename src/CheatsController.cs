/*
 * Runs a debug overlay and keyboard cheat panel, and switches itself off when
 * GameService.enableCheats is false. Start takes the GUIText and snapshots scene vertex and
 * triangle counts, and each Update rewrites the text with fps, cheat mode, time scale, game time
 * and those counts. While cheatMode is on, key combinations change money, stars, crystals and time
 * scale (Ctrl usually reverses the direction), move between roofs, reload levels, complete quests,
 * toggle pause, unlock the shop and export localization. cheatMode and prevMode are the only state
 * kept between frames besides the fps window.
 */
using System;
using Service;
using UnityEngine;

public class CheatsController : MonoBehaviour
{
    /// <summary>
    /// Taken from this GameObject in Start; Update writes to it every frame, so a GUIText must sit
    /// beside this component.
    /// </summary>
    private GUIText _guiText;
    public float updateInterval = 0.5f;
    private float accum = 0f;
    private int frames = 0;
    /// <summary>
    /// Seconds left in the current fps window; Update counts it down from updateInterval while
    /// frames counts the frames in that window.
    /// </summary>
    private float timeleft;
    private float fps;

    private int _vertices;
    private int _tris;

	public float moneyDelta = 100;
	public float likesDelta = 100;
    public int crystalsDelta = 100;
    public float timeDelta = 0.1f;
    public float timeScale = 2.0f;
    /// <summary>
    /// Starts on; holding one Ctrl and pressing the other toggles it, and while off only the
    /// overlay is refreshed.
    /// </summary>
    private bool cheatMode = true;
    /// <summary>
    /// Mode saved when the Pause key pauses the game; None means nothing has been saved yet.
    /// </summary>
    private GameModes prevMode = GameModes.None;
    // Properties
    public int FramesPerSec { get; protected set; }

    /// <summary>
    /// Sums vertex and triangle counts over the shared meshes of all active MeshFilters and
    /// SkinnedMeshRenderers, skipping components without a mesh. It runs only from Start, so the
    /// overlay shows a snapshot, and a mesh used by two components is counted twice.
    /// </summary>
    private void _VertTrisStat()
    {
        _vertices = 0;
        _tris = 0;

        MeshFilter[] mfs = (MeshFilter[])FindObjectsOfType(typeof(MeshFilter));
        SkinnedMeshRenderer[] smrs = (SkinnedMeshRenderer[])FindObjectsOfType(typeof(SkinnedMeshRenderer));

        foreach (MeshFilter mf in mfs)
        {
            if (mf.sharedMesh == null)
            {
                continue;
            }

            _vertices += mf.sharedMesh.vertexCount;
            // The index array holds three entries per triangle, so 36 indices count as 12
            // triangles.
            _tris += mf.sharedMesh.triangles.Length / 3;
        }

        foreach (SkinnedMeshRenderer smr in smrs)
        {
            if (smr.sharedMesh == null)
            {
                continue;
            }

            _vertices += smr.sharedMesh.vertexCount;
            _tris += smr.sharedMesh.triangles.Length / 3;
        }
    }

    void Start()
    {
        // With cheats off, CheckEnable has already disabled everything, so nothing here is set up.
        if (CheckEnable())
        {
            timeleft = updateInterval;
            _guiText = GetComponent<GUIText>();

            _VertTrisStat();
        }
    }

    /// <summary>
    /// Returns false after disabling the component and deactivating its whole GameObject, which
    /// also hides the overlay text on it.
    /// </summary>
    private bool CheckEnable()
    {
        if (!Service.GameService.enableCheats)
        {
            enabled = false;
            gameObject.SetActive(false);
            return false;
        }

        return true;
    }

    void Update()
    {
        // Time.deltaTime is scaled, so while Time.timeScale is 0 this returns before any overlay
        // update or key handling.
        if (Time.deltaTime == 0)
            return;

        timeleft -= Time.deltaTime;
        frames++;
        if (timeleft <= 0.0)
        {
            fps = accum / frames;
            // The rate is the frame count over the nominal interval, not over the time actually
            // elapsed: 31 frames in a 0.5 s window gives 62.
            fps = frames / updateInterval;
            timeleft = updateInterval;
            frames = 0;
        }

        // The whole text is rebuilt each frame, while fps itself changes only once per window.
        _guiText.text = "fps: " + Convert.ToInt32(fps)
            + "\ncheats(LC+RC): " + cheatMode.ToString()
            + "\ntimeScale(T): " + Time.timeScale
            + "\ntime: ";

        _guiText.text += GuiManager.timeToString(GameService.instance.currentTime);
        _guiText.text += " \nverts: " + _vertices;
        _guiText.text += " \ntris: " + _tris;

        // Fires when one Ctrl is held and the other goes down this frame, in either order.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightControl))
        {
            cheatMode = !cheatMode;
        }

        if (!cheatMode) return;

		// M adds moneyDelta to the level's money and Ctrl+M subtracts it. When moneyProfileData is
		// marked freeze, its viewValue moves by the same amount so the shown figure follows.
		if(Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
		{
	        if (Input.GetKeyDown(KeyCode.M))
	        {
	            GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money -= moneyDelta;
	            if(GameService.instance.moneyProfileData!=null && GameService.instance.moneyProfileData.freeze)
	            {
	                GameService.instance.moneyProfileData.viewValue-=moneyDelta;
	            }
	        }
		}
		else
		{
	        if (Input.GetKeyDown(KeyCode.M))
	        {
	            GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money += moneyDelta;
	            if(GameService.instance.moneyProfileData!=null && GameService.instance.moneyProfileData.freeze)
	            {
	                GameService.instance.moneyProfileData.viewValue+=moneyDelta;
	            }
	        }
		}

        // T multiplies Time.timeScale by the timeScale field and Ctrl+T divides by it. With the
        // default of 2, the sequence 1 → T → 2 → T → 4 → Ctrl+T gives 2.
        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                Time.timeScale /= timeScale;
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                Time.timeScale *= timeScale;
            }
        }

		// L and Ctrl+L move the level's stars up or down by likesDelta.
		if(Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
		{
	        if (Input.GetKeyDown(KeyCode.L))
	        {
	            GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.stars -= likesDelta;
	        }
		}
		else
		{
	        if (Input.GetKeyDown(KeyCode.L))
	        {
	            GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.stars += likesDelta;
	        }
		}

        // Crystals sit on the profile rather than the level, and are mirrored into a frozen
        // crystalsProfileData view the same way money is.
        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.I))
            {
                Service.GameService.instance.gameProgress.profile.profileProgress.progressData.crystals -= crystalsDelta;
                if (GameService.instance.crystalsProfileData != null && GameService.instance.crystalsProfileData.freeze)
                {
                    GameService.instance.crystalsProfileData.viewValue -= crystalsDelta;
                }
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.I))
            {
                Service.GameService.instance.gameProgress.profile.profileProgress.progressData.crystals += crystalsDelta;
                if (GameService.instance.crystalsProfileData != null && GameService.instance.crystalsProfileData.freeze)
                {
                    GameService.instance.crystalsProfileData.viewValue += crystalsDelta;
                }
            }
        }

        // N without a modifier is also handled further down, so Shift+N triggers both the next
        // roof and the field item update.
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            if (Input.GetKeyDown(KeyCode.N))
            {
                GameService.instance.gameWorkflow.OnNextRoof();
            }
        }

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // The P branch is skipped on a frame where N also went down, so Shift+N+P does not
            // move both ways at once.
            if (Input.GetKeyDown(KeyCode.P) && !Input.GetKeyDown(KeyCode.N))
            {
                GameService.instance.gameWorkflow.OnPreviousRoof();
            }
        }

		if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
	        // Shift+Y toggles path finding on the FieldMovable of the player's task controller,
	        // when that controller and component exist.
	        if (Input.GetKeyDown(KeyCode.Y) && PlayerService.instance.taskController != null)
	        {
	            FieldMovable fs = PlayerService.instance.taskController.GetComponent<FieldMovable>();
	            if (fs != null)
	            {
	                fs.DEVUsePathFinding = !fs.DEVUsePathFinding;
	            }
	        }
		}

		if(Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
		{
            LevelTypes levelType = LevelTypes.None;
			// The F keys are checked in order, so the lowest one pressed wins.
			if(Input.GetKeyDown(KeyCode.F1))
			{
				levelType = LevelTypes.Level_1;
			}
			else if(Input.GetKeyDown(KeyCode.F2))
			{
				levelType = LevelTypes.Level_2;
			}
			else if(Input.GetKeyDown(KeyCode.F3))
			{
				levelType = LevelTypes.Level_3;
			}
			else if(Input.GetKeyDown(KeyCode.F4))
			{
				levelType = LevelTypes.Level_4;
			}
			else if(Input.GetKeyDown(KeyCode.F5))
			{
				levelType = LevelTypes.Level_5;
			}
			else if(Input.GetKeyDown(KeyCode.F6))
			{
				levelType = LevelTypes.Level_6;
			}
			else if(Input.GetKeyDown(KeyCode.F7))
			{
				levelType = LevelTypes.Level_7;
			}
			else if(Input.GetKeyDown(KeyCode.F8))
			{
				levelType = LevelTypes.Level_8;
			}
			else if(Input.GetKeyDown(KeyCode.F9))
			{
				levelType = LevelTypes.Level_9;
			}
			else if(Input.GetKeyDown(KeyCode.F10))
			{
				levelType = LevelTypes.Level_10;
			}
            // Nothing happens unless one of the F keys was pressed this frame.
            if (!levelType.Equals(LevelTypes.None))
            {
                // Reloads the profile's current roof at the chosen level.
                GameService.instance.gameWorkflow.LoadRoof(GameService.instance.gameProgress.profile.profileProgress.roofUid, levelType);
            }
		}

        // Alt+P with a digit uses GetKey rather than GetKeyDown, so the quest is completed again
        // on every frame the keys stay held. Digits 1, 3, 4, 5 and 6 select the base, neighbor,
        // additional, tutorial and trigger renderers in turn.
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            if (Input.GetKey(KeyCode.P) && Input.GetKey(KeyCode.Alpha1))
            {
                QuestsService.instance.baseQuestRenderer.CompleteLastQuest();
            }
        }

        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            if (Input.GetKey(KeyCode.P) && Input.GetKey(KeyCode.Alpha3))
            {
                QuestsService.instance.neigborQuestRenderer.CompleteLastQuest();
            }
        }

        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            if (Input.GetKey(KeyCode.P) && Input.GetKey(KeyCode.Alpha4))
            {
                QuestsService.instance.additionalQuestRenderer.CompleteLastQuest();
            }
        }

        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            if (Input.GetKey(KeyCode.P) && Input.GetKey(KeyCode.Alpha5))
            {
                QuestsService.instance.tutorialQuestRenderer.CompleteLastQuest();
            }
        }

        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            if (Input.GetKey(KeyCode.P) && Input.GetKey(KeyCode.Alpha6))
            {
                QuestsService.instance.triggerQuestRenderer.CompleteLastQuest();
            }
        }

        // Pause toggles the game mode. Going in saves the current mode; coming out restores it, or
        // Play when nothing was saved, for example when the game was already paused before the
        // first press.
        if(Input.GetKeyDown (KeyCode.Pause))
        {
            if (GameService.instance.mode != GameModes.Paused)
            {
                prevMode = GameService.instance.mode;
                GameService.instance.mode = GameModes.Paused;
            }
            else
            {
                if (prevMode != GameModes.None)
                {
                    GameService.instance.mode = prevMode;
                }
                else
                {
                    GameService.instance.mode = GameModes.Play;
                }
            }
        }

        // Checked without any modifier or the cheatMode-only combos, so every N press, including
        // Shift+N, refreshes the field items.
        if (Input.GetKeyDown(KeyCode.N))
        {
            Service.GFieldService.instance.gFieldController.UpdateGFieldItems();
        }
        
        //(Shop unlock)
        if (Input.GetKeyDown (KeyCode.U))
        {
            //Unlock Everything in the shop
            Service.ShopService.instance.shopManager.UnlockAll ();
        }

		// Shift+E exports the localization data.
		if(Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
		{
			if(Input.GetKeyDown(KeyCode.E))
			{
				Service.LocalizationService.instance.localizationManager.Export ();
			}
		}
    }
}
