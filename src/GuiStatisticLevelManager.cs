/// <summary>
/// The end-of-level statistics window and the controller that fills it.
/// </summary>
public class GuiStatisticLevelManager : GuiWindowManager
{
	public NGUIStatisticLevelController statisticController;

	public override UITypes uiType
	{
		get { return UITypes.Statistic; }
	}
}
