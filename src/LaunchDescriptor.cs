/// <summary>
/// Serializable record pairing one shelf type with an array of lots.
/// </summary>
[System.Serializable]
public class LaunchDescriptor {
    public ShelfTypes shelf;
    public Lot[] lots;
}
