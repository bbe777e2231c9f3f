/// <summary>
/// Enum view of the RenderQueue layers from Roof to Menu, each equal to its queue number, leaving
/// out Background, Geometry, Transparent and Overlay.
/// </summary>
public enum RenderQueueLayers
{
    Roof = RenderQueue.Roof,
    Boxes = RenderQueue.Boxes,
    Items = RenderQueue.Items,
    Tools = RenderQueue.Tools,
    StateIcons = RenderQueue.StateIcons,
    Ground = RenderQueue.Ground,
    GroundIcons = RenderQueue.GroundIcons,
    Flying = RenderQueue.Flying,
    FlyingIcons = RenderQueue.FlyingIcons,
    Menu = RenderQueue.Menu
}
