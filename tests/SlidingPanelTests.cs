/*
 * Tests the two sliding-panel components through their lifecycle. Panels are built under an
 * inactive root so every field is set before the components wake, and one frame lets them lay out.
 * Button clicks, displayPage calls and simulated drags are then checked against the container's
 * anchored position, the current page and the visible buttons. The container field is shared with
 * BasicPanel and is only valid after it has run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SlidingPanelTests : EngineTest
{
    /// <summary>
    /// Cached by BasicPanel for the panel it built most recently.
    /// </summary>
    private RectTransform container;

    /// <summary>
    /// Three pages 500 apart, started on page 0.
    /// </summary>
    private BasicSlidingPanelComponent BasicPanel()
    {
        // Keeping the root inactive stops the panel from initialising before its pages and buttons
        // are assigned.
        GameObject root = Inactive("Panel");
        root.AddComponent<ScrollRect>();
        BasicSlidingPanelComponent panel = root.AddComponent<BasicSlidingPanelComponent>();
        panel.container = new GameObject("Container", typeof(RectTransform));
        panel.container.transform.SetParent(root.transform, false);
        panel.pages = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            panel.pages[i] = new GameObject("Page" + i, typeof(RectTransform));
            panel.pages[i].transform.SetParent(panel.container.transform, false);
            // With pages 500 apart, page n is shown when the container sits at −500·n, so page 2
            // is at −1000.
            panel.pages[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(500 * i, 0);
        }
        panel.nextButton = new GameObject("Next").AddComponent<Button>();
        panel.prevButton = new GameObject("Prev").AddComponent<Button>();
        root.SetActive(true);
        Frames(1);
        container = panel.container.GetComponent<RectTransform>();
        return panel;
    }

    [Fact]
    public void PagesClampAndShowOnlyTheButtonsThatLeadSomewhere()
    {
        BasicSlidingPanelComponent panel = BasicPanel();
        // On page 0 there is no previous page, so only the next button should be visible.
        Assert.False(panel.prevButton.gameObject.activeSelf);
        Assert.True(panel.nextButton.gameObject.activeSelf);

        // Page 5 does not exist and clamps to the last page, 2. The click on next then has nowhere
        // to go, so the panel stays on page 2.
        panel.displayPage(5);
        panel.nextButton.onClick.Invoke();
        Frames(1);

        Assert.Equal(2, panel.currentID);
        Assert.Equal(new Vector2(-1000, 0), container.anchoredPosition);
        Assert.True(panel.prevButton.gameObject.activeSelf);
        Assert.False(panel.nextButton.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(0.1f, 1)]
    [InlineData(0.5f, 0)]
    public void AFastSwipeTurnsOnePageAndASlowDragSnapsToTheNearest(float dragSeconds, int expectedPage)
    {
        BasicSlidingPanelComponent panel = BasicPanel();
        PointerEventData pointer = new PointerEventData(null);

        panel.OnBeginDrag(pointer);
        panel.OnDrag(pointer);
        // The container is pulled 150 toward page 1, less than half of the 500 spacing. A 0.1 s
        // swipe still turns one page, while a 0.5 s drag snaps back to page 0 as the nearest.
        container.anchoredPosition = new Vector2(-150, 0);
        Frames(1, dragSeconds);
        panel.OnEndDrag(pointer);
        Frames(1);

        Assert.Equal(expectedPage, panel.currentID);
        Assert.Equal(new Vector2(-500 * expectedPage, 0), container.anchoredPosition);
    }

    [Fact]
    public void PortraitPagesTakeTheCanvasWidthAndTheLayoutComesBackWhenDisabled()
    {
        GameObject root = Inactive("Panel");
        SlidingPanelComponent panel = root.AddComponent<SlidingPanelComponent>();
        panel.containerCanvas = new GameObject("Canvas", typeof(RectTransform));
        // With a 1000-wide canvas the test expects each auto-width page to get a minWidth of 900
        // and the container to start at x 50.
        panel.containerCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 800);
        panel.container = new GameObject("Container", typeof(RectTransform));
        // The padding of 7 is checked again after disabling, to confirm the component restores the
        // layout it changed.
        panel.container.AddComponent<HorizontalLayoutGroup>().padding.left = 7;
        panel.pages = new PageDescription[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject page = new GameObject("Page" + i);
            page.AddComponent<LayoutElement>();
            panel.pages[i] = new PageDescription { pagePanel = page, pageTitleText = "title" + i, isAutoWidth = true, horizontalMargin = 10 };
        }
        panel.prevButton = new GameObject("Prev");
        panel.prevButton.AddComponent<Button>();
        new GameObject("Label").AddComponent<Text>().transform.SetParent(panel.prevButton.transform);
        root.SetActive(true);
        Frames(1);
        Assert.Equal(new Vector2(50, 0), panel.container.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(900, panel.pages[1].pagePanel.GetComponent<LayoutElement>().minWidth);

        PointerEventData pointer = new PointerEventData(null);
        panel.OnBeginDrag(pointer);
        panel.OnDrag(pointer);
        // A drag to −100 is expected to snap to page 1 at x −1050.
        panel.container.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100, 0);
        panel.OnEndDrag(pointer);
        Frames(1);
        Assert.Equal(new Vector2(-1050, 0), panel.container.GetComponent<RectTransform>().anchoredPosition);

        // Asking for page 2 of a two-page panel must leave the container on page 1. The previous
        // button is then labelled with page 0's title.
        panel.displayPage(1);
        panel.displayPage(2);
        Frames(1);
        Assert.Equal(new Vector2(-1050, 0), panel.container.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal("title0", panel.prevButton.GetComponentInChildren<Text>().text);

        // Disabling must undo the layout: original padding, minWidth 0, container back at x 0, and
        // the previous button hidden.
        root.SetActive(false);
        Assert.Equal(7, panel.container.GetComponent<HorizontalLayoutGroup>().padding.left);
        Assert.Equal(0, panel.pages[0].pagePanel.GetComponent<LayoutElement>().minWidth);
        Assert.Equal(0, panel.container.GetComponent<RectTransform>().anchoredPosition.x);
        Assert.False(panel.prevButton.activeSelf);
    }
}
