/*
 * Binds the options screen widgets to the profile options. On Start and on every profile change
 * event, the checkbox and sliders are reloaded from the profile; widget callbacks write values
 * back.
 */
using UnityEngine;

public class OptionsController : MonoBehaviour
{
    public UICheckbox fullScreen;
    public UISlider music;
    public UISlider sound;

    private void OnEnable()
    {
        // Removal in OnDisable works with a new delegate because delegates with the same target
        // and method compare equal.
        Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Profile] += new GameProgressEventDispatcher.ProfileDataHandler(OnProfileChanged);
    }
    private void OnDisable()
    {
        Service.GameService.instance.gameProgress.eventDispatcher[Service.ProfileDataTypes_.Profile] -= new GameProgressEventDispatcher.ProfileDataHandler(OnProfileChanged);
    }
    private void Start()
    {
        OnProfileChanged(Service.ProfileDataTypes_.Profile);
    }
    private void OnFullscreenCheckedChanged(bool mChecked)
    {
        Service.GameService.instance.gameProgress.profile.options.videoOptions.fullScreen = mChecked;
        // Fullscreen changes are committed at once.
        Service.GameService.instance.gameProgress.profile.options.videoOptions.Commit();
    }
    private void OnSoundVolumeChange(float stepValue)
    {
        Service.AudioOptions ao = Service.GameService.instance.gameProgress.profile.options.audioOptions;
        ao.soundVolume = stepValue;
        // The volume also sets the on/off flag: 0 turns sound off and any positive value turns it
        // on. Commit is not called here.
        if (stepValue > 0)
        {
            ao.sound = true;
        }
        else
        {
            ao.sound = false;
        }
    }
    private void OnMusicVolumeChange(float stepValue)
    {
        Service.AudioOptions ao = Service.GameService.instance.gameProgress.profile.options.audioOptions;
        ao.musicVolume = stepValue;
        // Same rule as sound: a zero volume switches music off.
        if (stepValue > 0)
        {
            ao.music = true;
        }
        else
        {
            ao.music = false;
        }
    }
    private void OnProfileChanged(Service.ProfileDataTypes_ dataType)
    {
        Service.Options opts = Service.GameService.instance.gameProgress.profile.options;
        fullScreen.isChecked = opts.videoOptions.fullScreen;
        sound.sliderValue = opts.audioOptions.soundVolume;
        music.sliderValue = opts.audioOptions.musicVolume;
    }
    private void OnOkPressed()
    {

    }
    private void OnCancelPressed()
    {

    }
}
