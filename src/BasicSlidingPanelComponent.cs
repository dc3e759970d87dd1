/*
 * Snaps a horizontally dragged strip of pages to whole pages, after a swipe or from the next and
 * previous buttons. Start stores one container offset per page. The drag callbacks time each
 * gesture and pick a page on release. displayPage sets the glide target, and Update eases the
 * container toward it. currentID is shared by the buttons, the drag logic and the nearest-page
 * search.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BasicSlidingPanelComponent : MonoBehaviour,
    IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IDragHandler {

    public GameObject container;
    public GameObject[] pages;
    public Button nextButton;
    public Button prevButton;

    public float decelerationRate = 10f;
    public float fastSwipeThresholdTime = 0.3f;
    public int fastSwipeThresholdDistance = 100;

    // Runtime variables
    public int currentID;

    List<Vector2> pagePositions = new List<Vector2>();

    private float containerOffset;

    private bool lerp = false;
    private Vector2 lerpTo;

    private bool _dragging = false;
    private float _timeStamp = 0;
    private Vector2 _startPosition;
    private int _fastSwipeThresholdMaxLimit;

	void Start() {
		nextButton.onClick.AddListener (nextPage);
		prevButton.onClick.AddListener (previousPage);
		_fastSwipeThresholdMaxLimit = Screen.width;

		foreach (GameObject page in pages) {
			// Negating the page's anchored x gives the container offset that brings it into view,
			// so a page at x = 800 gets a target of -800.
			pagePositions.Add(new Vector2(-page.GetComponent<RectTransform>().anchoredPosition.x, 0));
		}

		checkDirectionalButtonsActivity ();
	}

    void OnEnable() {
        lerp = false;
        _dragging = false;
    }

    void OnDisable() {}

	public void previousPage() {
		displayPage (currentID - 1);
	}

	public void nextPage() {
		displayPage (currentID + 1);
	}

    public void displayPage(int id) {
        if(pagePositions == null) {
            return;
        }
		// Out-of-range ids are clamped, so next on the last page just glides back to that page.
		currentID = Mathf.Clamp(id, 0, pagePositions.Count - 1);

        // activation of "next" and "previous" buttons
		checkDirectionalButtonsActivity ();
		
        lerpTo = pagePositions[currentID];
        lerp = true;
    }

	void checkDirectionalButtonsActivity() {
		// Previous is hidden on the first page and next on the last, judged from currentID.
		if (currentID > 0) {
			prevButton.gameObject.SetActive (true);
		} else {
			prevButton.gameObject.SetActive (false);
		}

		if (currentID < pages.Length - 1) {
			nextButton.gameObject.SetActive(true);
		} else {
			nextButton.gameObject.SetActive(false);
		}
	}

    // Handling Drag events and calculating swipe speed to calculate whether it is fast swipe
    // If it is fast swipe, jumping to next or previous page, otherwise returning to the current page
    public void OnBeginDrag(PointerEventData eventData) {
        // Stopping the glide hands the container to the drag, and clearing _dragging makes the
        // first OnDrag of this gesture record its start time and position.
        lerp = false;

        _dragging = false;
    }
    public void OnEndDrag(PointerEventData eventData) {
        // This is positive when the content moved left, meaning a swipe toward the next page.
        var dist = _startPosition.x - container.GetComponent<RectTransform>().anchoredPosition.x;
        // A fast swipe is shorter than fastSwipeThresholdTime and travels between
        // fastSwipeThresholdDistance and a screen width. With the defaults, 150 units in 0.2 s
        // moves one page, while anything else snaps to the closest page.
        if(Time.unscaledTime - _timeStamp < fastSwipeThresholdTime && Mathf.Abs(dist) > fastSwipeThresholdDistance && Mathf.Abs(dist) < _fastSwipeThresholdMaxLimit) {
            if(dist > 0) {
                displayPage(currentID + 1);
            }
            else {
                displayPage(currentID - 1);
            }
        }
        else {
            displayPage(getNearestPage());
        }
        _dragging = false;
    }
    public void OnDrag(PointerEventData eventData) {
        if(!_dragging) {
            _dragging = true;
            _timeStamp = Time.unscaledTime;

            _startPosition = container.GetComponent<RectTransform>().anchoredPosition;
        }
    }

    void Update() {
        if(lerp) {
            // Each frame covers this share of the remaining gap, about 0.17 at rate 10 and 60 fps,
            // so the motion slows near the target.
            float decelerate = Mathf.Min(decelerationRate * Time.deltaTime, 1f);
			container.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(container.GetComponent<RectTransform>().anchoredPosition, lerpTo, decelerate);
			// Within 0.5 units it snaps exactly, stops, and zeroes ScrollRect velocity so inertia
			// cannot carry it off.
			if (Vector2.SqrMagnitude(container.GetComponent<RectTransform>().anchoredPosition - lerpTo) < 0.25f) {
				container.GetComponent<RectTransform>().anchoredPosition = lerpTo;
                lerp = false;

				GetComponent<ScrollRect>().velocity = Vector2.zero;
            }
        }
    }

    int getNearestPage() {
		Vector2 currentPosition = container.GetComponent<RectTransform>().anchoredPosition;

        float distance = float.MaxValue;
        int nearestPage = currentID;
        
        // Squared distances are enough for comparing, and ties keep the lower index.
        for(int i = 0; i < pagePositions.Count; i++) {
            float testDist = Vector2.SqrMagnitude(currentPosition - pagePositions[i]);
            if(testDist < distance) {
                distance = testDist;
                nearestPage = i;
            }
        }
        return nearestPage;
    }
}
