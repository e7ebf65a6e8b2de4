// Stand-in for the community script ScrollSnapRect (a ScrollRect that snaps to whole pages). Not the
// original script: written from the game's calls. The pages are the children of the ScrollRect's
// content; the content is moved (eased on the engine's clock) so that the current page is in view.
// Nothing is drawn. With no pages (blank scene content) the page index is kept as asked.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollSnapRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public int startingPage = 0;
    /// <summary>How fast the content eases to its page (per second).</summary>
    public float decelerationRate = 10f;

    ScrollRect _scrollRect;
    RectTransform _container;
    bool _horizontal = true;
    int _currentPage;
    bool _lerp;
    Vector2 _lerpTo;
    bool _initialized;

    public int CurrentPage { get { return _currentPage; } }
    int PageCount { get { return _container == null ? 0 : _container.childCount; } }

    protected void Start()
    {
        if (!_initialized) Init();
    }

    /// <summary>Finds the content and shows the starting page at once.</summary>
    public void Init()
    {
        _initialized = true;
        _scrollRect = GetComponent<ScrollRect>();
        _container = _scrollRect.content;
        _horizontal = _scrollRect.horizontal || !_scrollRect.vertical;
        SetPage(startingPage);
    }

    public void LerpToPage(int aPageIndex)
    {
        if (!_initialized) Init();
        _currentPage = Clamp(aPageIndex);
        if (_container == null || PageCount == 0) return;
        _lerpTo = PagePosition(_currentPage);
        _lerp = true;
    }

    public void NextScreen() { LerpToPage(_currentPage + 1); }
    public void PreviousScreen() { LerpToPage(_currentPage - 1); }

    void SetPage(int aPageIndex)
    {
        _currentPage = Clamp(aPageIndex);
        _lerp = false;
        if (_container != null && PageCount > 0) _container.anchoredPosition = PagePosition(_currentPage);
    }

    int Clamp(int page) { return PageCount == 0 ? page : Mathf.Clamp(page, 0, PageCount - 1); }

    /// <summary>Where the content sits when the page is in view: one viewport size per page.</summary>
    Vector2 PagePosition(int page)
    {
        var size = ((RectTransform)transform).rect.size;
        return _horizontal ? new Vector2(-page * size.x, _container.anchoredPosition.y) : new Vector2(_container.anchoredPosition.x, page * size.y);
    }

    protected void Update()
    {
        if (!_lerp || _container == null) return;
        float step = Mathf.Min(decelerationRate * Time.deltaTime, 1f);
        _container.anchoredPosition = Vector2.Lerp(_container.anchoredPosition, _lerpTo, step);
        if ((_container.anchoredPosition - _lerpTo).sqrMagnitude < 0.25f)
        {
            _container.anchoredPosition = _lerpTo;
            _lerp = false;
            if (_scrollRect != null) _scrollRect.velocity = Vector2.zero;
        }
    }
}
