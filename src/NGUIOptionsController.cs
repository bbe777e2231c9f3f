/*
 * Binds the music and sound sliders and the fullscreen checkbox to the profile's options. InitData
 * must run before the slider and checkbox handlers write anything. It calls Memo on the options,
 * and later Cancel calls Undo while OK calls Apply. Changes made elsewhere arrive through profile
 * events and the window's screen-mode event, and each one redraws the view. _updatingView stops
 * those redraws from feeding their own callbacks back into the options.
 */
using UnityEngine;

public class NGUIOptionsController : MonoBehaviour
{
	private const string MUSIC_DATA="music volume";
	private const string SOUND_DATA="sound volume";
	private const string VIDEO_DATA="fullscreen";

	[SerializeField] private bool isMainMenu;
	[SerializeField] private UISlider uiSliderMusic;
	[SerializeField] private UISlider uiSliderSound;
	[SerializeField] private GameObject controller;
	private IWindowHideable uiMainMenuController;
	
	
	[SerializeField] private UICheckbox uiCbFullScreen;
	
	private Service.Options	_options;
	private float _musicVolume;
	private float _soundVolume;
	/// <summary>
	/// Guards _Handlers so that repeated adds or removes subscribe at most once.
	/// </summary>
	private bool _handlersWereAdded;
	private bool _updatingView;
	
	public static NGUIOptionsController Instance;
	
	private bool _inited;
	private bool wait;
	private bool inited
	{
		get { return _inited; }
		set { _inited = value; }
	}
	
	private Service.Options options
	{
		// Fetched lazily from the profile and cleared by the Profile event, so after a profile
		// switch it is read again.
		get {
			if (null == _options)
				_options = Service.GameService.instance.gameProgress.profile.options;
			return _options;
		}
	}
	
	private void _Handlers(bool addHandlers)
	{
		if (_handlersWereAdded == addHandlers)
			return;

		if (addHandlers)
		{
			Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Profile] += OnProfileChanged;
			Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Options_Audio] += OnProfileChanged;
			Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Options_Video] += OnProfileChanged;
			
			WindowScript.Instance.UpdateScreenModeEvent+=  ChangeMode;
		}
		else
		{
			Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Profile] -= OnProfileChanged;
			Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Options_Audio] -= OnProfileChanged;
			Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Options_Video] -= OnProfileChanged;
			
			WindowScript.Instance.UpdateScreenModeEvent-=  ChangeMode;
		}
		
		_handlersWereAdded = addHandlers;
	}
	
	void Awake()
	{
		Instance= this;
		_Handlers(true);
	}
	
	void Update()
	{
		
	}
	
	private void ChangeMode()
	{
		UpdateView();
	}
	
	void OnDestroy()
	{
		_Handlers(false);
	}
	
	public void InitData()
	{
		inited = true;
		
		// The controller object must carry an IWindowHideable component; otherwise the as-cast
		// leaves null.
		uiMainMenuController = controller.GetComponent(typeof(IWindowHideable)) as IWindowHideable;
		
		options.Memo();
		UpdateView();
	}
	
	private void OnProfileChanged(Service.ProfileDataTypes_ dataType)
	{
		switch (dataType)
		{
			case Service.ProfileDataTypes_.Profile: 
				// Only drops the cached options; the view is not redrawn here.
				_options = null; 
			break;
			
			case Service.ProfileDataTypes_.Options_Audio:
			case Service.ProfileDataTypes_.Options_Video:
				if (!_updatingView)
					UpdateView();
			break;
		}
	}
	
	private void OnCancelPressed()
	{
		if(isMainMenu)
		{
			uiMainMenuController = controller.GetComponent(typeof(IWindowHideable)) as IWindowHideable;
			uiMainMenuController.HideAllWindows();
		}
		else
		{
			GameMenuController.Instance.OnMenu();
		}
		options.Undo();
	}
	
	private void OnOkPressed()
	{
		if(isMainMenu)
		{
			uiMainMenuController = controller.GetComponent(typeof(IWindowHideable)) as IWindowHideable;
			uiMainMenuController.HideAllWindows();
		}
		else
		{
			GameMenuController.Instance.OnMenu();
		}
		options.Apply();
	}
	
	private void OnMusicVolumeChanged()
	{
		// Ignores slider callbacks raised during UpdateView or before InitData.
		if (_updatingView || !inited)
			return;
		

		_musicVolume = uiSliderMusic.sliderValue;
		// A volume of zero also turns that channel off; set first, as only the volume fires Options_Audio.
		options.audioOptions.music = _musicVolume > 0 ? true : false;
		options.audioOptions.musicVolume = _musicVolume;
	}
	
	private void OnSoundVolumeChanged()
	{
		if (_updatingView || !inited)
			return;
		
		// A slider value of 0 turns sound off, and any value above 0 turns it on.
		_soundVolume = uiSliderSound.sliderValue;
		options.audioOptions.soundVolume = _soundVolume;
		options.audioOptions.sound = _soundVolume > 0 ? true : false;
	}		
	
	private void OnFullScreenChanged(bool _value)
	{
		if (_updatingView || !inited)
			return;
		options.videoOptions.fullScreen = _value;
		// Commit is called right away here, and the view is then redrawn from the stored options.
		options.videoOptions.Commit();
		
		UpdateView();
	}
	
	private void UpdateView()
	{
		// Set around the writes so that the slider and checkbox callbacks they trigger return
		// early and write nothing back.
		_updatingView = true;
		uiSliderMusic.sliderValue  = options.audioOptions.musicVolume;
		uiSliderSound.sliderValue = options.audioOptions.soundVolume;
		uiCbFullScreen.isChecked  = options.videoOptions.fullScreen;
		
		_updatingView = false;
	}
}
