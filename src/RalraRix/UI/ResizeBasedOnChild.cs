using UnityEngine;

namespace RalraRix.UI
{
    //*************************************************************************
	/// <summary>
	/// This script resizes its own rect transform to a serialized rect transform's size plus an added size
	/// </summary>
	//*************************************************************************
	public class ResizeBasedOnChild : MonoBehaviour
	{

	    //*************************************************************************
	    /// <summary>
	    /// Rect reference.
	    /// </summary>
	    //*************************************************************************
	    public RectTransform child;

	    //*************************************************************************
	    /// <summary>
	    /// Size added onto the child's rect transform size
	    /// </summary>
	    //*************************************************************************
	    public Vector2 SizeDt = Vector2.zero * 100;

        //*************************************************************************
        /// <summary>
        /// Reset Size to the child's rect transform size
        /// </summary>
        //*************************************************************************
		[ContextMenu("Resize")]
		private void Resize()
		{
			// Calculate new width and height
			float newwidth = child.rect.width + this.SizeDt.x;
			// The result is child's size plus SizeDt, e.g. 200x80 plus (20, 10) gives 220x90.
			float newheight = child.rect.height + this.SizeDt.y;
			
			// Setting the size
			RectTransform me = (RectTransform)transform;
			// sizeDelta equals the size only for non-stretching anchors. With stretched anchors it
			// is added to the anchor area. The z of this Vector3 is dropped.
			me.sizeDelta  = new Vector3(newwidth, newheight);
		}
	}
}
