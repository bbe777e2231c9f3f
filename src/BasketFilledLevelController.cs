/*
 * Holds one BasketFilledLevel so a fill prefab can carry its level data.
 */
using UnityEngine;

public class BasketFilledLevelController : MonoBehaviour
{
	public BasketFilledLevel filledLevel;
}
