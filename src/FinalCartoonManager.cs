/// <summary>
/// Inherits everything from CartoonManager and adds no members.
/// </summary>
internal class FinalCartoonManager : CartoonManager
{
}
