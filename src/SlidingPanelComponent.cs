/*
 * Turns a horizontal layout of pages into a page-snapping carousel in portrait, and restores the
 * plain layout when disabled. Start saves the HorizontalLayoutGroup values, wires the buttons and
 * calls openPortraitView, which sizes each page, computes one centring offset per page and jumps
 * to defaultIndex. displayPage sets the glide target and relabels the neighbour buttons, Update
 * eases the container there, and the drag handlers pick the adjacent or nearest page on release.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(ScrollRect))]
public class SlidingPanelComponent : MonoBehaviour,
    IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IDragHandler {
    
    public GameObject container;
    public GameObject containerCanvas;
    public PageDescription[] pages;
	public int defaultIndex;
	public GameObject nextButton;
	public GameObject prevButton;
    
    public float spacing = 200f;
    public float decelerationRate = 10f;

    public float fastSwipeThresholdTime = 0.3f;
    public int fastSwipeThresholdDistance = 100;

    // Runtime variables
    private int currentID;

    List<Vector2> pagePositions = new List<Vector2>();

    private float containerOffset;

	/// <summary>
	/// These layout values are captured in Start so quitPortraitView can restore them.
	/// </summary>
	int defaultPaddingLeft;
	int defaultPaddingRight;
	float defaultSpacing;
	bool isInitialized;

    private bool lerp = false;
    private Vector2 lerpTo;

    private bool _dragging = false;
    private float _timeStamp = 0;
    private Vector2 _startPosition;
	int _fastSwipeThresholdMaxLimit;

    void Start() {

		defaultPaddingLeft = container.GetComponent<HorizontalLayoutGroup> ().padding.left;
		defaultPaddingRight = container.GetComponent<HorizontalLayoutGroup> ().padding.right;
		defaultSpacing = container.GetComponent<HorizontalLayoutGroup> ().spacing;
		_fastSwipeThresholdMaxLimit = Screen.width;

        if (nextButton != null) {
			nextButton.GetComponent<Button>().onClick.AddListener(nextButton_Click);
        }
        if (prevButton != null) {
			prevButton.GetComponent<Button>().onClick.AddListener(prevButton_Click);
        }
        openPortraitView(0);
		// Unity runs the first OnEnable before Start, so this flag keeps OnEnable from laying out
		// pages before the defaults are saved.
		isInitialized = true;
    }

    void OnEnable() {
		if (isInitialized) {
			openPortraitView (0);
		}
    }

	void OnRectTransformDimensionsChange() {
		// Only in portrait, because in landscape the panel keeps its plain layout.
		if (isInitialized && GameOrientation.current == GameOrientation.ORIENTATION_MODE.PORTRAIT) {
			// re-calculating pages' panels width if screen resolution changed
			openPortraitView (0);
		}
	}

	void OnDisable() {
		// If the first page has no panel, the layout is left untouched.
		if(pages.Length > 0 && pages[0].pagePanel == null) {
			return;
		}
		quitPortraitView ();
	}

	void prevButton_Click() {
		displayPage (currentID - 1);
	}

	void nextButton_Click() {
		displayPage (currentID + 1);
	}

    public void displayPage(int id) {
		
		if (!enabled) {
			return;
		}
		// An id past the last page is ignored rather than clamped, while a negative id clamps to
		// page 0 below.
		if (pagePositions == null || !gameObject.activeSelf || pages == null || id >= pages.Length) {
            return;
        }
        currentID = Mathf.Clamp(id, 0, pagePositions.Count - 1);

		// Each neighbour button shows that page's localized title when one is set, and otherwise
		// keeps its old label.
		if (prevButton != null) {
			if (id > 0) {
				prevButton.SetActive(true);
				if(pages[currentID - 1].pageTitleText != null && pages[currentID - 1].pageTitleText != string.Empty) {
					prevButton.GetComponentInChildren<Text>().text = LocalizationEditor.LEManager.Get(pages[currentID - 1].pageTitleText);
				}
			} else {
				prevButton.SetActive(false);
			}
		}
		
		if (nextButton != null) {
			if (id < pages.Length - 1) {
				nextButton.SetActive(true);
				if(pages[currentID + 1].pageTitleText != null && pages[currentID + 1].pageTitleText != string.Empty) {
					nextButton.GetComponentInChildren<Text>().text = LocalizationEditor.LEManager.Get(pages[currentID + 1].pageTitleText);
				}
			} else {
				nextButton.SetActive(false);
			}
		}
		
        lerpTo = pagePositions[currentID];
        lerp = true;
    }

	public IEnumerator openPortraitView() {
		// Same layout pass as openPortraitView(int), run after a half-second wait.
		yield return new WaitForSeconds (0.5f);

		container.GetComponent<HorizontalLayoutGroup> ().padding.left = 0;
		container.GetComponent<HorizontalLayoutGroup> ().padding.right = (int)spacing;
		container.GetComponent<HorizontalLayoutGroup> ().spacing = (int)spacing;

		float xStep = 0f;
		pagePositions.Clear ();
		foreach (PageDescription page in pages) {
			if (page.isAutoWidth) {
				page.width = containerCanvas.GetComponent<RectTransform>().rect.width - (containerCanvas.GetComponent<RectTransform>().rect.width * page.horizontalMargin/100f);
			}
			page.pagePanel.GetComponent<LayoutElement> ().minWidth = page.width;
			pagePositions.Add (new Vector2 (-xStep + (containerCanvas.GetComponent<RectTransform> ().rect.width - page.width) / 2, 0));
			xStep += (page.width + spacing);
		}
		
		displayPage (defaultIndex);

		if(GetComponent<ScrollRect> ()) {
			GetComponent<ScrollRect> ().enabled = true;
		}
	}

	public void openPortraitView(int i) {

		lerp = false;
		// Halting the glide and ScrollRect inertia keeps earlier motion from fighting the new
		// offsets.
		GetComponent<ScrollRect> ().velocity = Vector2.zero;

		// Left padding 0 puts the first page at x 0, which the offsets below assume.
		container.GetComponent<HorizontalLayoutGroup> ().padding.left = 0;
		container.GetComponent<HorizontalLayoutGroup> ().padding.right = (int)spacing;
		container.GetComponent<HorizontalLayoutGroup> ().spacing = (int)spacing;
		
		float xStep = 0f;
		pagePositions.Clear ();
		
		foreach (PageDescription page in pages) {
			if (page.isAutoWidth) {
				// An auto-width page takes the canvas width minus horizontalMargin percent, so a
				// 1080 canvas with margin 10 gives 1080 - 108 = 972.
				page.width = containerCanvas.GetComponent<RectTransform>().rect.width - (containerCanvas.GetComponent<RectTransform>().rect.width * page.horizontalMargin/100f);
			}
			page.pagePanel.GetComponent<LayoutElement> ().minWidth = page.width;
			// The offset centres the page. Page 0 at width 972 gets (1080 - 972) / 2 = 54, then
			// with spacing 200 xStep becomes 1172, so page 1 gets -1172 + 54 = -1118.
			pagePositions.Add (new Vector2 (-xStep + (containerCanvas.GetComponent<RectTransform> ().rect.width - page.width) / 2, 0));
			xStep += (page.width + spacing);
		}
		
		displayPage (defaultIndex);
		
		if(GetComponent<ScrollRect> ()) {
			GetComponent<ScrollRect> ().enabled = true;
		}
	}

	public void quitPortraitView() {

		if(GetComponent<ScrollRect> () != null) {
			GetComponent<ScrollRect> ().enabled = false;
		}
		
        foreach(PageDescription page in pages) {
            page.pagePanel.GetComponent<LayoutElement>().minWidth = 0;
		}
		container.GetComponent<HorizontalLayoutGroup> ().padding.left = defaultPaddingLeft;
		container.GetComponent<HorizontalLayoutGroup> ().padding.right = defaultPaddingRight;
		container.GetComponent<HorizontalLayoutGroup> ().spacing = defaultSpacing;

        Vector2 position = container.GetComponent<RectTransform>().anchoredPosition;
		container.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, position.y);

		if (nextButton != null) {
			nextButton.SetActive(false);
		}
		
		if (prevButton != null) {
			prevButton.SetActive(false);
		}

		lerp = false;
		_dragging = false;
	}

    // Handling Drag events and calculating swipe speed to calculate whether it is fast swipe
    // If it is fast swipe, jumping to next or previous page, otherwise returning to the current page
    public void OnBeginDrag(PointerEventData eventData) {
        // Stops the glide so the drag controls the container, and clearing _dragging lets the
        // first OnDrag record this gesture.
        lerp = false;

        _dragging = false;
    }
    public void OnEndDrag(PointerEventData eventData) {
        // Positive when the content moved left. A move from 54 to -150 in 0.2 s gives 204, which
        // with the defaults advances one page.
        var dist = _startPosition.x - container.GetComponent<RectTransform>().anchoredPosition.x;
        if(Time.unscaledTime - _timeStamp < fastSwipeThresholdTime && Mathf.Abs(dist) > fastSwipeThresholdDistance && Mathf.Abs(dist) < _fastSwipeThresholdMaxLimit) {
            if(dist > 0) {
                displayPage(currentID + 1);
            }
            else {
                displayPage(currentID - 1);
            }
        }
        else {
            // Slow or very long drags snap to the closest page instead.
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
            // so the motion decelerates.
            float decelerate = Mathf.Min(decelerationRate * Time.deltaTime, 1f);
			container.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(container.GetComponent<RectTransform>().anchoredPosition, lerpTo, decelerate);
			// Within 0.5 units it snaps exactly, stops, and zeroes ScrollRect velocity so inertia
			// stays put.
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
        
        // Squared distances are enough for comparing, ties keep the lower index, and an empty list
        // returns currentID.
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
