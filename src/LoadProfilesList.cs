using UnityEngine;

public class LoadProfilesList : MonoBehaviour
{
    public ExtendedUITextList textList;
    public UIScrollBar scrollBar;

    private void Start()
    {
        init();
    }

    /// <summary>
    /// Refills the list from saved profiles. The bar size is 5 over the line count: 10 lines gives
    /// 0.5, and 5 or fewer gives 0.
    /// </summary>
    public void init()
    {
        textList.Clear();
        // -1 leaves no entry selected.
        textList.setSelectedIndex(-1);
        
        if (textList != null)
        {
            System.Collections.Generic.List<string> profiles = Service.ProfileService.instance.profiles;
            foreach (string item in profiles)
            {
                textList.Add(item);
            }
        }
                
        //original was textList.mTotalLines, but this is not the case for Unicode strings which takes more than a single char by definition
        //therefore we calculated own mTotalLines from TextList which is based on calculated visible Unicode chars
        //simple change in ExtendedUITextList
        scrollBar.barSize = textList.extendedMTotalLines > 5 ? 5f / textList.extendedMTotalLines : 0f;
    }
}
