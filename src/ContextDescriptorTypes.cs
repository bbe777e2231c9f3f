/// <summary>
/// Descriptor formats; XML is the only value, so it is also the default.
/// </summary>
public enum ContextDescriptorTypes
{
    XML
}
