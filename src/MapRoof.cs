/*
 * Drives one roof button on the map from a RoofProgress model: its lock state, its selection
 * highlight and its star count. A left click makes this roof the one whose level cards are shown.
 * Assigning model calls UpdateView, which first refreshes the shared level cards controller and
 * then this roof's own visuals. Clicks come from a MouseDispatcher that is subscribed in Start and
 * unsubscribed in OnDestroy.
 */
using UnityEngine;
using Service;

public class MapRoof : MonoBehaviour
{
    public MapRoofsController roofsController;
    public RoofTypes roofUid;

    public UILabel labelStatistic;
    public UISprite spriteStatus;
    public UISprite spriteStar;
    public UIButtonDisabled buttonDisabled;
    public RoofStatusSpriteDescriptor statusDescriptor;

    [HideInInspector]
    public RoofProgress _model;

    private MouseDispatcher _inputDispatcher;
    [HideInInspector]
    public int _index = -1;

    public int index
    {
        set {_index = value;}
        get {return _index;}
    }

    public RoofProgress model
    {
        set
        {
            _model = value;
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

    private bool isCurrentRoof
    {
        get
        {
            var current = GameService.instance.gameProgress.profile.profileProgress.roofProgress;
            return current.uid == model.uid;
        }
    }

    public void UpdateView(bool force = false)
    {
        // Each roof's UpdateView also refreshes the shared level cards, passing force through,
        // before it updates its own lock visuals.
        roofsController.levelCardsController.UpdateView(force);
        _Lock(model.locked);
    }

    private void _Lock(bool isLocked)
    {
        // With cheats enabled, every roof is shown unlocked.
        if(GameService.enableCheats) isLocked = false;

        if(isLocked)
        {
            buttonDisabled.Disable();
            spriteStatus.spriteName = statusDescriptor.lockedSpriteName;
            spriteStatus.MakePixelPerfect();
            labelStatistic.enabled = false;
            spriteStar.enabled = false;
        }
        else
        {
            buttonDisabled.Enable();
            
            // A roof is highlighted when the level cards controller is currently showing its roof.
            if(roofsController.levelCardsController.roofUid == roofUid)
            {
                buttonDisabled.Select(true);
            }
            else
            {
                buttonDisabled.Select(false);
            }
            labelStatistic.enabled = true;
            spriteStar.enabled = true;
            // Shows the earned stars against a fixed total of 30; for example, 12 stars reads
            // "12/30".
            labelStatistic.text = string.Format("{0}/30",model.stars);
            spriteStatus.spriteName = statusDescriptor.unlockedSpriteName;
            spriteStatus.MakePixelPerfect();
        }
    }

    #region Input
    private void ClickHandler(int mBtnIndex)
    {
        if(mBtnIndex != 0)
        {
            return;
        }

        // Deselects the other roofs before the early return, so clicking the roof already on
        // display still resets the others but skips the card reload and the click sound.
        roofsController.UnselectAllExcept(this);

        if(roofsController.levelCardsController.roofUid == roofUid)
        {
            return;
        }

        // roofUid must be set before UpdateView, because the cards and their status checks read
        // the controller's roofUid.
        roofsController.levelCardsController.roofUid = roofUid;
        roofsController.levelCardsController.UpdateView();

        GameService.instance.soundManager.PlayClip(SoundTypes.ButtonClicked);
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
