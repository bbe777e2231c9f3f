/*
 * Switches the game menu between its main, options and awards views, and opens the map, in
 * response to menu events. OnMenu and OnOptions fetch the GUI manager from the GUI service on
 * first use, then open one of the three menu managers and close the other two. OnAwards instead
 * activates the awards panel and shifts the UI camera, and OnMap hands the request to the GUI
 * manager. Awake publishes the component through the static Instance.
 */
using UnityEngine;
using Service;

/************************************************************************/
/* GUI MENU GAME MENU CONTROLLER                                        */
/************************************************************************/
public class GameMenuController : MonoBehaviour
{
    private GuiManager guiManager;

    public static GameMenuController Instance;

    [SerializeField]
    private GameObject uiCamera;

    public GameObject roofAwards;


    /*************************/
    /* COMPONENT LIFE CYCLE  */
    /*************************/
    private void Awake()
    {
        Instance = this;
    }


    /*************************/
    /* EVENTS  */
    /*************************/

    public void OnMenu()
    {
        if (guiManager == null)
        {
            // Fetched on first use rather than in Awake, so the GUI service only has to be ready
            // by the first menu event.
            guiManager = Service.GuiService.instance.guiManager;
        }

        
        guiManager.guiMenuManager.Open(false);
        guiManager.guiMenuOptionsManager.Close(false);
        guiManager.guiMenuAwardsManager.Close(false);

       // The options panel is hidden only when a panels controller exists; OnOptions calls the
       // controller without this check.
       if (NGUIPanelsController.Instance != null)
        NGUIPanelsController.Instance.HideOptions();
    }

    private void OnOptions()
    {
        if (guiManager == null)
        {
            guiManager = Service.GuiService.instance.guiManager;
        }

        
        guiManager.guiMenuManager.Close(false);
        guiManager.guiMenuOptionsManager.Open(false);
        guiManager.guiMenuAwardsManager.Close(false);
        NGUIPanelsController.Instance.ShowPanel(PanelType.OPTIONS, false);
    }

    private void OnAwards()
    {
        Debug.Log("On awards");
        roofAwards.SetActiveRecursively(true);
        roofAwards.GetComponent<UIPanel>().enabled = true;

        UIAwardsController.Instance.AwardScreenActivated(true);


        // Shifts the UI camera 778 units down along its own y axis instead of closing the menu
        // managers.
        uiCamera.transform.Translate(0, -778f, 0);
        Service.GameService.instance.gameWorkflow.enableWaitStatistic = false;
    }


    private void OnMap()
    {
        Service.GuiService.instance.guiManager.OnMap(gameObject);
    }
}
