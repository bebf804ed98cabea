/*
 * Slides a side panel in or out with 0.3-second DOTween moves. It also shifts the arrow button and
 * turns the arrows 180 degrees about Y so they point the other way. ToggleLeftPanel moves the
 * panel between world x 360 and 0, and ToggleRightPanel moves it between 1560 and 1920. Both share
 * one state flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameUIPanel : MonoBehaviour
{
    public int sign = 1;
    /// <summary>
    /// This starts true, so the first toggle takes the else branch; for example, the left panel
    /// moves to x 0.
    /// </summary>
    bool state = true;

    [SerializeField]GameObject Arrows;
    [SerializeField]GameObject ArrowButton;

    public void ToggleLeftPanel()
    {
        state = !state;
        if (state)
        {
            transform.DOMoveX(360, 0.3f);
            // The panel moves in world x, while the button moves in local x relative to its
            // parent.
            ArrowButton.transform.DOLocalMoveX(-40, 0.3f);
            Arrows.transform.DORotate(Vector3.zero, 0.3f);
        }
        else
        {
            transform.DOMoveX(0, 0.3f);
            ArrowButton.transform.DOLocalMoveX(40, 0.3f);
            Arrows.transform.DORotate(new Vector3(0, 180, 0), 0.3f);
        }
    }

    public void ToggleRightPanel()
    {
        state = !state;
        if (state)
        {
            transform.DOMoveX(1560, 0.3f);
            ArrowButton.transform.DOLocalMoveX(40, 0.3f);
            Arrows.transform.DORotate(new Vector3(0, 180, 0), 0.3f);
        }
        else
        {
            transform.DOMoveX(1920, 0.3f);
            ArrowButton.transform.DOLocalMoveX(-40, 0.3f);
            Arrows.transform.DORotate(Vector3.zero, 0.3f);
        }
    }
}
