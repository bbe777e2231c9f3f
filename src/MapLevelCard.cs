/*
 * Drives one level card on the map from a LevelProgress model: the title with the level number,
 * the lock state, the status sprite and the earned stars, plus starting that level on a left
 * click. Assigning model translates the title once and then calls UpdateView, which hands the
 * locked flag to _Lock. _Lock chooses the status sprite by comparing this card with the current
 * and last unlocked roof and level in GameService's game progress. Clicks arrive through a
 * MouseDispatcher that is subscribed in Start and unsubscribed in OnDestroy.
 */
using UnityEngine;
using Service;

public class MapLevelCard : MonoBehaviour
{
    public MapLevelCardsController levelCardsController;
    public LevelTypes levelUid;

    public UILabel labelTitle;
    public UISprite spriteStatus;
    public UIButtonDisabled buttonDisabled;
    public UISprite[] spriteStars;
    public StatusSpriteDescriptor statusDescriptor;

    [HideInInspector]
    public LevelProgress _model;

    private MouseDispatcher _inputDispatcher;
    private string _baseTitle;
    [HideInInspector]
    public int _index = -1;

    public int index
    {
        set {_index = value;}
        get {return _index;}
    }

    public LevelProgress model
    {
        set
        {
            _model = value;

            // _baseTitle stays null until the first assignment, so the label's original text is
            // translated only once and later updates don't translate a label already rewritten
            // with a number. If no localization manager exists, it stays null and the attempt
            // repeats on every assignment.
            if(_baseTitle == null)
            {
                _Init();
            }

            UpdateView();
        }
        get{return _model;}
    }

    private MouseDispatcher inputDispatcher
    {
        get
        {
            if(_inputDispatcher == null)
            {
                _inputDispatcher = GetComponent<MouseDispatcher>();
            }

            return _inputDispatcher;
        }
    }

    private bool isNextNotCompletedLevel
    {
        get
        {
            var profile = GameService.instance.gameProgress.profile.profileProgress;
            return profile.lastUnlockedRoofUid == levelCardsController.roofUid && profile.lastUnlockedLevelUid == model.uid;
        }
    }

    private bool isCurrentLevel
    {
        get
        {
            var current = GameService.instance.gameProgress.profile.profileProgress.roofProgress;
            return current.uid == levelCardsController.roofUid && current.levelProgress.uid == model.uid;
        }
    }

    public void UpdateView()
    {
        // The number is the levelUid enum value, so a value of 3 gives the base title followed by
        // " 3".
        labelTitle.text = _baseTitle + " " + System.Convert.ToInt32(levelUid);
        _Lock(model.locked);
    }

    private void _Init()
    {
        var localization = LocalizationService.instance.localizationManager;
        if(localization != null)
        {
            _baseTitle = localization.Translate(LocalizationRepositoryTypes.None, labelTitle.text);
        }
    }

    private void _Lock(bool isLocked)
    {
        // When cheats are enabled, a card whose object name contains "0.level" is shown unlocked
        // whatever the model says.
        if(GameService.enableCheats && name.Contains("0.level")) isLocked = false;

        if(isLocked)
        {
            buttonDisabled.Disable();
            spriteStatus.spriteName = statusDescriptor.lockedSpriteName;
            _ShowStars(0);
        }
        else
        {
            buttonDisabled.Enable();
            _ShowStars(model.progressData.starsRoundInt);

            // Checked in priority order: current level, then next level to play, then completed;
            // if none match, the sprite keeps whatever it had before.
            if(isCurrentLevel)
            {
                spriteStatus.spriteName = statusDescriptor.selectedSpriteName;
            }
            else if(isNextNotCompletedLevel)
            {
                spriteStatus.spriteName = statusDescriptor.nextNotCompletedLevelSpriteName;
            }
            else if(model.completed)
            {
                spriteStatus.spriteName = statusDescriptor.completedSpriteName;
            }
        }
    }

    private void _ShowStars(int count)
    {
        if(spriteStars == null)
        {
            return;
        }

        // Enables the first count sprites, so with three star sprites and count 2 the first two
        // show and the third is hidden.
        for(int i = 0, imax = spriteStars.Length; i < imax; i++)
        {
            spriteStars[i].enabled = i < count;
        }
    }

    #region Input
    private void ClickHandler(int mBtnIndex)
    {
        // Only button index 0 starts the level; other buttons are ignored.
        if(mBtnIndex != 0)
        {
            return;
        }

        levelCardsController.ShowArrow(false);

        // Every button state gets the pushed sprite, so the card keeps its pressed look while the
        // level loads.
        buttonDisabled.normalSprite = "cardGreen_push";
        buttonDisabled.hoverSprite = "cardGreen_push";
        buttonDisabled.selectedSprite = "cardGreen_push";
        transform.FindChild("sprite.background").GetComponent<UISprite>().spriteName = "cardGreen_push";

        // The level is identified by the controller's current roof plus this card's own levelUid.
        GameService.instance.gameWorkflow.Play(levelCardsController.roofUid, levelUid);
    }

    private void _Handlers(bool addHandlers)
    {
        if(addHandlers)
        {
            inputDispatcher.onClick += ClickHandler;
        }
        else
        {
            inputDispatcher.onClick -= ClickHandler;
        }
    }
    #endregion

    #region MonoBehaviour
    private void Start()
    {
        _Handlers(true);
    }

    private void OnDestroy()
    {
        _Handlers(false);
    }
    #endregion
}
