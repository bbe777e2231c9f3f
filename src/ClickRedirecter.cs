/*
 * Forwards OnClick from this object and its children to one static target, the game object of the
 * first BackgroundActionController found. Adding the component to each child makes that child run
 * the same Awake, so it spreads down the hierarchy.
 */
using UnityEngine;
using Service;

class ClickRedirecter : MonoBehaviour
{
    public static GameObject target;

    private void Awake()
    {
        if (target == null)
        {
            target = (FindObjectOfType(typeof(BackgroundActionController)) as MonoBehaviour).gameObject;
        }
        for (int i = 0; i < transform.GetChildCount(); i++)
        {
            Transform t = transform.GetChild(i);
            if (t.GetComponent<ClickRedirecter>() == null)
            {
                t.gameObject.AddComponent<ClickRedirecter>();
            }
        }
    }

    private void OnClick()
    {
        target.SendMessage("OnClick");
    }
}
