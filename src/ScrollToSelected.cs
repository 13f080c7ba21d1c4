using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Each frame this eases the content so the selected child sits at the scrolling anchor. With none
/// of its own children selected, it keeps the content between the first and last child.
/// </summary>
public class ScrollToSelected : ScrollRect
{
	public RectTransform targetScrollObject;
	public float scrollSpeed = 100.0f;
	public float scrollTime = 0.3f;

	[Range(0, 1)]
	public float scrollingAnchorHorizontal = 0.5f;

	[Range(0, 1)]
	public float scrollingAnchorVertical = 0.5f;

	public ReleaseMode releaseMode = ReleaseMode.FullSelection;

	public enum ReleaseMode
	{
		None,
		FullSelection
	}

	RectTransform currentCanvas;

	/// <summary>
	/// Counts every child of content, including any without a Selectable, which Select then
	/// ignores.
	/// </summary>
	public int itemCount { get { return content.childCount; } }

	bool IsMyChild(RectTransform selection)
	{
		if (selection == null)
		{
			return false;
		}
		return (selection.transform.parent == content.transform);
	}

	protected override void Start()
	{
		base.Start();

		// Get current canvas
		currentCanvas = GetComponentInParent<Canvas>().GetComponent<RectTransform>();


		// Set movement type
		movementType = MovementType.Unrestricted;
	}

	public override void OnBeginDrag(PointerEventData data)
	{
		base.OnBeginDrag(data);

		// Under FullSelection, dragging or scrolling drops the selection so Update stops pulling
		// the content back to it.
		HandleReleaseMode(data);
	}

	private void HandleReleaseMode(PointerEventData data)
	{
		switch (releaseMode)
		{
			case ReleaseMode.FullSelection:
				// Keep selection
				targetScrollObject = null;
				// Clearing the event system selection is what frees the view. With
				// ReleaseMode.None the selection keeps winning over the user's scroll.
				data.selectedObject = null;
				break;
		}
	}

	public override void OnScroll(PointerEventData data)
	{
		base.OnScroll(data);

		HandleReleaseMode(data);
	}

	void Update()
	{
		ScrollRectToLevelSelection();
	}

	void ScrollRectToLevelSelection()
	{
		if (content == null || viewRect == null || EventSystem.current == null)
		{
			// Missing something to scroll. 
			return;
		}

		// Current selected
		GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
		RectTransform currentSelection = currentSelected == null ? null : currentSelected.GetComponent<RectTransform>();

		// If manual
		RectTransform selection = targetScrollObject == null ? currentSelection : targetScrollObject;

		// If not my child
		if (!IsMyChild(currentSelection))
		{
			// The selection is outside this list, so only clamp to the child range.
			ClampPosition();
			return;
		}

		// Selection
		targetScrollObject = currentSelection;

		// Get center point
		Vector2 centerPoint = GetCenterPoint();

		// Position of selection
		Vector2 selectionPosition = currentSelection.anchoredPosition;

		// Get offset from item position
		Vector2 itemOffset = GetItemOffset(currentSelection);

		// Compute value
		Vector2 set = centerPoint - selectionPosition - itemOffset;

		// Scroll to
		ScrollTo(set);
	}

	public bool hasTarget { get { return targetScrollObject != null; } }

	public Vector2 scrollingAnchor
	{
		// An axis the ScrollRect can't scroll gets anchor 0, so it adds no offset.
		get { return new Vector2(horizontal ? scrollingAnchorHorizontal : 0, vertical ? scrollingAnchorVertical : 0); }

		set
		{
			scrollingAnchorHorizontal = value.x;
			scrollingAnchorVertical = value.y;
		}
	}

	private Vector2 GetSize(Rect rect)
	{
		return new Vector2(horizontal ? rect.width : 0, vertical ? rect.height : 0);
	}

	private Vector2 GetViewSize()
	{
		return GetSize(viewRect.rect);
	}

	private Vector2 GetItemSize(RectTransform selection)
	{
		return GetSize(selection.rect);
	}

	/// <summary>
	/// With a 400 wide view, a 100 wide item at x 300 and anchor 0.5, the target is 200 - 300 - 50
	/// = -150.
	/// </summary>
	private Vector2 GetItemOffset(RectTransform selection)
	{
		// Get offset
		return Vector2.Scale(GetItemSize(selection), scrollingAnchor);
	}

	private Vector2 GetCenterPoint()
	{
		// Get center point
		return Vector2.Scale(GetViewSize(), scrollingAnchor);
	}

	/// <summary>
	/// SmoothDamp shares the ScrollRect velocity, so drag inertia and the eased scroll use one
	/// value. scrollSpeed caps speed at 100 units per second by default.
	/// </summary>
	private void ScrollTo(Vector2 set)
	{
		// Calculate new position
		Vector2 newPosition = content.anchoredPosition;
		Vector2 velocity = this.velocity;
		newPosition.x = Mathf.SmoothDamp(newPosition.x, set.x, ref velocity.x, scrollTime, scrollSpeed);
		newPosition.y = Mathf.SmoothDamp(newPosition.y, set.y, ref velocity.y, scrollTime, scrollSpeed);

		// Apply velocity
		this.velocity = velocity;

		// Set position
		SetContentAnchoredPosition(newPosition);
	}

	/// <summary>
	/// Both bounds use the first child's size for the anchor offset.
	/// </summary>
	private void ClampPosition()
	{
		int childCount = content.childCount - 1;

		if (childCount < 0)
		{
			// Don't have children
			return;
		}

		// Get first child
		RectTransform first = content.GetChild(0).GetComponent<RectTransform>();

		// Get last child
		RectTransform last = content.GetChild(childCount).GetComponent<RectTransform>();

		// Get position
		Vector2 newPosition = content.anchoredPosition;

		// Get center point
		Vector2 centerPoint = GetCenterPoint();

		// Get min
		Vector2 min = centerPoint - last.anchoredPosition - GetItemOffset(first);

		// Get max
		Vector2 max = centerPoint - first.anchoredPosition - GetItemOffset(first);

		// Normalize
		if (horizontal)
		{
			newPosition.x = Mathf.Clamp(newPosition.x, min.x, max.x);
		}

		if (vertical)
		{
			newPosition.y = Mathf.Clamp(newPosition.y, min.y, max.y);
		}

		// Within 0.1 units the content counts as settled, and velocity is zeroed so inertia stops
		// pushing against the clamp.
		if (Vector2.SqrMagnitude(content.anchoredPosition - newPosition) > (0.01f))
		{
			// Set position
			SetContentAnchoredPosition(newPosition);
			content.hasChanged = true;
		}
		else
		{
			// Stop velocity
			velocity = Vector2.zero;
		}
	}
	//SCROLLING
	public void Next()
	{
		// Past the last item this wraps to the first, and Previous wraps the other way.
		if (!IsMyChild(targetScrollObject))
		{
			// Next can be calle only when selecting child of mine
			return;
		}

		// Get current
		int siblingIndex = targetScrollObject.GetSiblingIndex() + 1;

		// New selection
		Transform selection;

		if (siblingIndex < itemCount)
		{
			selection = content.GetChild(siblingIndex);
		}
		else
		{
			// Select first
			selection = content.GetChild(0);
		}

		// Select new sibling
		Select(selection);
	}

	public void Previous()
	{
		if (!IsMyChild(targetScrollObject))
		{
			// Previous can be called only when selecting child of mine
			return;
		}

		// Get current
		int siblingIndex = targetScrollObject.GetSiblingIndex();

		// Next
		if (siblingIndex > 0)
		{
			--siblingIndex;
		}
		else
		{
			// Select last
			siblingIndex = itemCount - 1;
		}

		// Get new selection
		Transform selection = content.GetChild(siblingIndex);

		// Select new sibling
		Select(selection);
	}

	/// <summary>
	/// Selecting through the event system makes Update scroll to the item on later frames.
	/// </summary>
	public void Select(Transform t)
	{
		if (t != null)
		{
			// Get selectable and select
			Select(t.GetComponent<Selectable>());
		}
	}

	public void Select(Selectable select)
	{
		if (select != null)
		{
			// Select
			select.Select();
		}
	}
}
