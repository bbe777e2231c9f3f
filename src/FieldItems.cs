/// <summary>
/// Cell contents for the FieldItems grid IPathFinder accepts; Empty is zero.
/// </summary>
public enum FieldItems
{
    Empty,
    Border,
    Searching,
    Player,
    Plant,
    Factory,
    Stock,
    Path
}
