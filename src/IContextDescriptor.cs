/// <summary>
/// Exposes only its format type, a ContextDescriptorTypes value such as XML.
/// </summary>
public interface IContextDescriptor
{
    ContextDescriptorTypes type { get; }
}
