using System;

[Serializable]
public class BriefDescriptor
{
    public BriefTypes type;
    public TimelineTypes time;
    public Single[] steps;
    /// <summary>
    /// Seconds waited before the brief plays at roof start. always plays it on every visit, not
    /// only the first.
    /// </summary>
    public Single delay;
    public bool always;
    public bool queueMode;
    public bool playSound;
    public SoundTypes briefSoundType = SoundTypes.None;
    public LevelTypes openWithLevel;

    private Brief _brief;
    public Brief brief
    {
        // Built on first access and reused, so callers share one Brief.
        get { return _brief ?? (_brief = new Brief(this)); }
    }
}
