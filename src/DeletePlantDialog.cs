/*
 * A dialog with a "don't ask" checkbox and label. When OnDontAskChanged is called, it dispatches
 * onDontAsk subscribers with this dialog as their only argument.
 */
using UnityEngine;

// ==================================================================================== //
public class DeletePlantDialog : Dialog
{
	public UILabel textDontAsk;
	public UICheckbox cbDontAsk;
	// ------------------------------------------------------------------------------------ //
    public delegate void DialogDontAskChangedHandler(DeletePlantDialog dialog);
    private event DialogDontAskChangedHandler _onDontAsk;
	// ------------------------------------------------------------------------------------ //
	public DialogDontAskChangedHandler onDontAsk
	{
		get { return _onDontAsk; }
		set { _onDontAsk = value; }
	}
	// ------------------------------------------------------------------------------------ //
	private void OnDontAskChanged(GameObject go)
	{
		_DispatchEvent(_onDontAsk, new object[] {this}, "DeletePlantDialog.OnDontAsk");
	}
}
