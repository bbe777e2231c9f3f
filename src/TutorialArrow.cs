/// <summary>
/// The arrow prefab's own component; TutorialController moves, scales and animates it through the
/// base behaviour.
/// </summary>
public class TutorialArrow : BaseBehaviour
{
}
