using UnityEngine;


// ==================================================================================== //
public class BaseQuestCompleteDialog : Dialog
{
}
