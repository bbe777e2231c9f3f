/*
 * Component whose Start and Update hooks do nothing.
 */
using UnityEngine;
public class PlayerController : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
