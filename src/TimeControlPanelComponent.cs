/*
 * Toggles the time control panel on each click. When isHidden is true, it plays the down animation
 * and clears the flag; otherwise it plays the up animation and sets the flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TimeControlPanelComponent : MonoBehaviour, IPointerClickHandler{

    public Animator timeControlPanelAnimator;
    /// <summary>
    /// Starts true, so the first click plays the down animation.
    /// </summary>
    public bool isHidden = true;

    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isHidden)
            show();
        else
            hide();
    }

	public void hide(){
		timeControlPanelAnimator.Play("Time Control Pannel Up");
        isHidden = true;
	}

	public void show(){
		timeControlPanelAnimator.Play("Time Control Pannel Down");
        isHidden = false;
	}
    #endregion
}
