/*
 * Holds inspector links to three reward slots, each a transform with its sprite, indexed 0 to 2.
 */
using UnityEngine;

[AddComponentMenu("Game/Guis/Controllers/Rewards Controller")]
public class RewardsViewController : MonoBehaviour
{
	public Transform reward_0;
	public Transform reward_1;
	public Transform reward_2;

	public UISprite spriteReward_0;
	public UISprite spriteReward_1;
	public UISprite spriteReward_2;
}
