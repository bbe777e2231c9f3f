/*
 * Fades the play button and its label and slides the bottom panel between y startPos and hidePos
 * over hideShowTime seconds, using a countdown timer that a coroutine lowers each frame. Hide ends
 * by moving the panel 5000 units to the left and then runs the caller's callback. Show moves it
 * back 5000 before fading in, so each Show expects a finished Hide before it.
 */
using UnityEngine;
using System.Collections;

class UIMainMenuPanelHider : MonoBehaviour
{
    [SerializeField] private float hideShowTime = 1.0f;
    float startPos = -286;
    float hidePos = -400;

    public Transform bottomPanel;

    public UISprite playButton;
    public UILabel playButtonText;

    float hideShowTimer = 0;
    public delegate void CompleteDelegate();
    private CompleteDelegate handler;

    public void Hide(CompleteDelegate _handler)
    {
        hideShowTimer = hideShowTime;
        handler = _handler;
        // Restarting cancels a Hide already in progress; both coroutines share hideShowTimer.
        StopCoroutine("HideCoroutine");
        StartCoroutine("HideCoroutine");
    }
    IEnumerator HideCoroutine()
    {
        while (hideShowTimer > 0)
        {
            hideShowTimer -= Time.deltaTime;
            Color c = playButton.color;
            c.a = hideShowTimer / hideShowTime;
            playButton.color = c;
            playButtonText.color = c;
            playButtonText.MakePixelPerfect();
            Vector3 v = bottomPanel.localPosition;
            // Interpolates from startPos to hidePos; at half time y = 0.5·(-114) + (-286) = -343.
            v.y = (1.0f - hideShowTimer / hideShowTime) * (hidePos - startPos) + startPos;
            bottomPanel.localPosition = v;
            yield return 0;
        }
        {
            Color c = playButton.color;
            c.a = 0;
            playButton.color = c;
            playButtonText.color = c; ;
            Vector3 v = bottomPanel.localPosition;
            v.y = hidePos;
            v.x -= 5000;
            bottomPanel.localPosition = v;
        }
        if (handler != null)
            handler();
    }
    public void Show()
    {
        // Undoes the 5000-unit shift applied at the end of HideCoroutine.
        bottomPanel.Translate(5000,0,0);
        
        hideShowTimer = hideShowTime;
        StartCoroutine("ShowCoroutine");
    }
    IEnumerator ShowCoroutine()
    {
        while (hideShowTimer > 0)
        {
            hideShowTimer -= Time.deltaTime;
            Color c = playButton.color;
            c.a = 1.0f - hideShowTimer / hideShowTime;
            playButton.color = c;
            playButtonText.color = c;
            Vector3 v = bottomPanel.localPosition;
            // The reverse of the hide: y starts at hidePos and reaches startPos as the timer runs
            // out.
            v.y = (hideShowTimer / hideShowTime) * (hidePos - startPos) + startPos;
            bottomPanel.localPosition = v;
            yield return 0;
        }
        {
            Color c = playButton.color;
            c.a = 1;
            playButton.color = c;
            playButtonText.color = c;
            Vector3 v = bottomPanel.localPosition;
            v.y = startPos;
            bottomPanel.localPosition = v;
        }
    }
}
