/*
 * A base dialog that reports the player's choice through EventDispatcher and then removes itself.
 * OnOk and OnCancel each dispatch their handler with this dialog, destroy a child named "icon" if
 * one exists, and then destroy the dialog's own game object. The open flag is only stored here.
 */
using UnityEngine;

// ==================================================================================== //
public class Dialog : EventDispatcher
{
    public delegate void DialogOkHandler(Dialog dialog);
    public delegate void DialogCancelHandler(Dialog dialog);
	
    public UILabel text;
    public UILabel textOk;
    public UILabel textCancel;

	public GameObject okButton;
	public GameObject cancelButton;
	public UISprite dialogBackground;
	
	public DialogType type;
	
    private event DialogOkHandler _onDialogOk;
    private event DialogCancelHandler _onDialogCancel;
	  
    private bool _open;
	// ------------------------------------------------------------------------------------ //
	public DialogOkHandler onDialogOk
	{
		get { return _onDialogOk; }
		set { _onDialogOk = value; }
	}
	// ------------------------------------------------------------------------------------ //
	public DialogCancelHandler onDialogCancel
	{
		get { return _onDialogCancel; }
		set { _onDialogCancel = value; }
	}
	// ------------------------------------------------ //
	public bool open
	{
		get { return _open; }
		set { _open = value; }
	}
	// ------------------------------------------------------------------------------------ //
    private void OnCancel(GameObject go)
    {
        // Handlers are dispatched before any Destroy call, so they can still read the dialog and
        // its labels. Unity carries out Destroy at the end of the frame.
        _DispatchEvent(_onDialogCancel, new object[] {this}, "Dialog.OnCancel");
		
		//Destroy pic
        Transform pic = transform.FindChild("icon");
		if (pic!=null)
			Destroy(pic.gameObject);
		
        Destroy(gameObject);
    }
	// ------------------------------------------------------------------------------------ //
    private void OnOk(GameObject go)
    {
        // Same order as OnCancel: dispatch first, then remove the icon child and the dialog.
        _DispatchEvent(_onDialogOk, new object[] {this}, "Dialog.OnOk");
		
		//Destroy pic
        Transform pic = transform.FindChild("icon");
		if (pic!=null)
			Destroy(pic.gameObject);
		
        Destroy(gameObject);
    }
}
