/// <summary>
/// Marks a pet as a crow for the crow strategies.
/// </summary>
public interface IPetCrow
{
}
