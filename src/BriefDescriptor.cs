using System;

[Serializable]
public class BriefDescriptor
{
    public BriefTypes type;
    public TimelineTypes time;
    public Single[] steps;

    private Brief _brief;
    public Brief brief
    {
        // Built on first access and reused, so callers share one Brief.
        get { return _brief ?? (_brief = new Brief(this)); }
    }
}
