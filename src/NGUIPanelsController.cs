/*
 * Maps each PanelType to a UIPanel, built from an inspector list, and shows or hides panels by
 * enabling them and activating their object trees. openedPanels tracks which types are visible, so
 * that leaving the exit menu can decide whether the gray background stays. Show and Hide first
 * close every panel unless told not to, which lets the exit menu and options open or close on top
 * of others. Start hides everything and opens startPanel.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PanelByType
{
	public PanelType type;
	public UIPanel panel;
}

public class NGUIPanelsController : MonoBehaviour, IWindowHideable {
	
	[SerializeField] private PanelType startPanel;
	
	
	public static NGUIPanelsController Instance;
	
	/// <summary>
	/// Exit dialog, put here because or singleton
	/// </summary>
	[SerializeField] private UIPanel exitPanel;
	
	/// <summary>
	/// Used to remeber gray background status, when we leave Exit Menu
	/// </summary>
	private bool isBackgroundBeforeExitPanel = false;
	
	[SerializeField] private List<PanelByType> panelsByType;
	
	private Dictionary<PanelType, UIPanel> panels;

	
	void Awake ()
	{
		Instance = this;
		panels = new Dictionary<PanelType, UIPanel>();
		foreach(var entry in panelsByType)
		{
			// Types must be unique, because Dictionary.Add throws on a duplicate key.
			panels.Add(entry.type, entry.panel);
		}
	}
	
	void Start ()
	{	
		HideAllPanels();
		ShowPanel(startPanel);
	}
	
	public void HideAllPanels()
	{
		foreach(var panel in panels)
		{
			ChangePanelVisibility(panel.Key, false);
			if(openedPanels.Contains(panel.Key))
			{
				openedPanels.Remove(panel.Key);
				Debug.Log("RemoveAll" + panel.Key);
			}
		}
	}
	
	/// <summary>
	/// A list rather than a set; the Contains checks keep each type in it at most once.
	/// </summary>
	private List<PanelType> openedPanels = new List<PanelType>();
	
	public void ShowPanel(PanelType type, bool hideOtherPanels)
	{
		if(hideOtherPanels) HideAllPanels();
		if(type == PanelType.OPTIONS)
		{
			// InitData runs every time the options panel opens, so its view shows the current
			// options.
			NGUIOptionsController.Instance.InitData();
		}
		// NONE has nothing to show, so ShowPanel(NONE) with hiding just closes all panels.
		if(type!=PanelType.NONE)
		{
			ChangePanelVisibility(type, true);
			if(!openedPanels.Contains(type))
			{
				openedPanels.Add(type);		
				Debug.Log("Add " + type);
			}
		}
	}
	
	public void HidePanel(PanelType type, bool hideOtherPanels = true)
	{
		if(hideOtherPanels) HideAllPanels();
		ChangePanelVisibility(type, false);
		if(openedPanels.Contains(type))
		{
			openedPanels.Remove(type);	
			Debug.Log("Remove " + type);
		}
	}
	
	public void ChangePanelVisibility(PanelType type, bool isShow)
	{
		// Scale is reset to one on every change, and a type with no entry throws
		// KeyNotFoundException.
		panels[type].transform.localScale = Vector3.one;
		panels[type].enabled = isShow;
		panels[type].gameObject.SetActiveRecursively(isShow);
	}
	
	public void ShowPanel(PanelType type)
	{
		ShowPanel(type, true);
	}
	
	public void HidePanel(PanelType type)
	{
		HidePanel(type, true);
	}
	
	//*****************************************************************************
	//					   IWindowHideable implementation
	//*****************************************************************************
	public void HideAllWindows()
	{
		HideAllPanels();
	}
	
	//*****************************************************************************
	//					   Method specified for concreate buttons
	//*****************************************************************************
	public void ShowDiary()
	{
		Service.GuiService.instance.guiManager.OnDiary();
	}
	
	public void HideOptions()
	{
		HidePanel(PanelType.OPTIONS,false);
	}
	
	public void ShowExitMenu()
	{
		if(!Service.GuiService.instance.guiManager.exitMenuOpened)
		{
			Debug.Log("NGUIExit");
			Service.GameService.instance.gameWorkflow.skipBriefStep = true;
			// The gray background state is remembered before the exit menu forces it on.
			isBackgroundBeforeExitPanel = Service.GuiService.instance.guiManager.showGrayBackground;
			Service.GuiService.instance.guiManager.OnExitMenu();
			Service.GuiService.instance.guiManager.showGrayBackground = true;
			ShowPanel(PanelType.EXIT, false);
		}
	}
	
	public void HideExitMenu()
	{
		Service.GuiService.instance.guiManager.HideExitMenu();
		HidePanel(PanelType.EXIT, false);
		if(openedPanels.Count ==0) // Nothing else opened so no need gray background
		{
			Service.GuiService.instance.guiManager.showGrayBackground = false;
		}
		else // if we leaving diary then this cheking lose it point, so return it back
		{
			Service.GuiService.instance.guiManager.showGrayBackground = isBackgroundBeforeExitPanel;
		}
	}
}
