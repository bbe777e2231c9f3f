/*
 * Holds references to a delete-confirmation menu, a nickname label, a string of invalid symbols
 * and a shown flag; its create and delete handlers write a log line, and its other methods are
 * empty.
 */
using UnityEngine;

public class UISelectMenuController : MonoBehaviour 
{
    [SerializeField]
    private GameObject confirmDeletePlayerMenu;

    [SerializeField]
    private UILabel uiLabelNickname;

    /// <summary>
    /// string with symbols which are not validate
    /// </summary>
    [SerializeField]
    private string notValidateSymbols;

    private bool isShown = false;

    private void OnCreatePressed()
    {
        Debug.Log("Create player : ");
    }

    private void OnDeletePressed()
    {
        Debug.Log("Delete player : ");
    }

    private void OnDownPressed()
    {
    }

    private void OnUpPressed()
    {
    }

    private void Start()
    {
    }
    
    private void Update ()
    {
    }
}
