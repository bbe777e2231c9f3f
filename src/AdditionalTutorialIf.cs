/*
 * Checks whether an extra tutorial condition holds for one of three scene objects, picked by type.
 * CheckComplete calls Init on first use. Init looks up a single Can, HaulmBox or Soil and keeps it
 * in target. inited is set even when nothing was found, so the lookup never runs again.
 */
using UnityEngine;

public class AdditionalTutorialIf : MonoBehaviour
{
    public enum Types
    {
        FullCan,
        FullHaulm,
        BuySoil,
    }

    public UnityEngine.Object target;
    public Types type;
    private bool inited;

    public void Init()
    {
        switch (type)
        {
            case Types.FullCan:
                target = UnityEngine.Object.FindObjectOfType(typeof(Can));
                break;

            case Types.FullHaulm:
                target = UnityEngine.Object.FindObjectOfType(typeof(HaulmBox));
                break;

            case Types.BuySoil:
                target = UnityEngine.Object.FindObjectOfType(typeof(Soil));
                break;
        }

        this.inited = true;
    }

    public bool CheckComplete()
    {
        if (!this.inited)
        {
            this.Init();
        }

        switch (type)
        {
            case Types.FullCan:
                // UnityEngine.Object's == also treats a destroyed object as null, so a can that
                // has left the scene counts as not full.
                if (target == null)
                {
                    return false;
                }

                if (((Can)target).filled == ((Can)target).capacity)
                {
                    return true;
                }

                return false;

            case Types.FullHaulm:
                if (target == null)
                {
                    return false;
                }

                var ap = ((HaulmBox)target).GetComponent<ActionController>();

                // The box counts as full only when it offers exactly one action and that action is
                // a drop. Any other set of actions, including an empty one, keeps the step open.
                if (ap.availableActionsList.Count == 1)
                {
                    if (ap.availableActionsList[0].actionType == Service.ActionTypes.Drop ||
                       ap.availableActionsList[0].actionType == Service.ActionTypes.DropHaulm)
                    {
                        return true;
                    }
                }

                return false;

            case Types.BuySoil:
                // This case works the other way round. While a Soil exists, the BuySoil tutorial
                // is marked complete in the profile and false is returned. Only a missing Soil
                // gives true.
                if (target != null)
                {
                    Service.GameService.instance.gameProgress.profile.profileProgress.CompleteTutorial(TutorialTypes.BuySoil);
                    return false;
                }
                return true;
        }

        return false;
    }
}
