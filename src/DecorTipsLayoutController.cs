/// <summary>
/// Adds nothing to TipsLayoutController, so decor tips use the base layout unchanged.
/// </summary>
public class DecorTipsLayoutController : TipsLayoutController
{
}
