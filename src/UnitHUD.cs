using UnityEngine;

/// <summary>
/// Simple example script that gets attached to the unit HUD.
/// </summary>

[AddComponentMenu("NGUI/Examples/Unit HUD")]
[System.Obsolete("Old NGUI Script")]
public class UnitHUD : MonoBehaviour
{
	/// <summary>
	/// When true and the target has a collider, the HUD sits at the collider's full height above
	/// the target.
	/// </summary>
	public bool offSetHeight = true;
	public Transform target;

	Transform mTrans;
	Camera mGameCam, mUICam;
	Vector3 mPos;
	bool mVisible = true;

	/// <summary>
	/// Cache the transform.
	/// </summary>

	void Start ()
	{
		// Without a target there is nothing to follow, so the HUD object removes itself.
		if (target == null)
		{
			Object.Destroy(gameObject);
			return;
		}
		mTrans = transform;
		mGameCam = Camera.main;
		mUICam = GetComponentInParent<Camera>() ?? mGameCam;
	}

	/// <summary>
	/// Update the position of the health bar.
	/// </summary>

	void LateUpdate ()
	{
		// The target can be destroyed after Start, so it is checked every frame before its
		// position is read.
		if (target == null)
		{
			Object.Destroy(gameObject);
			return;
		}
		// World position of the unit
		Vector3 pos = target.position;

		// If there is a collider, add its full height to the unit's position
		if (offSetHeight)
		{
			if (target.GetComponent<Collider>())
			{
				// Extents are half sizes, so doubling gives the full height; extents.y 0.9 gives
				// an offset of 1.8.
				float offsetY = target.GetComponent<Collider>().bounds.extents.y*2f;
				pos.y += offsetY;
			}
		}

		// Convert the unit's world coordinate into a screen coordinate
		mPos = mGameCam.WorldToViewportPoint(pos);

		// Determine if the screen position is within camera's viewport
		bool isVisible = (mPos.z > 0f && mPos.x > 0f && mPos.x < 1f && mPos.y > 0f && mPos.y < 1f);

		// If visible
		if (mVisible)
		{
			// Convert the screen position into UI position
			mPos = mUICam.ViewportToWorldPoint(mPos);
			// Subtracting the UI camera position makes the result relative to that camera, and
			// zeroing z keeps the HUD flat on the UI plane.
			mPos -= mUICam.transform.position;
			mPos.z = 0f;

			// Update the position
			mTrans.position = mPos;
		}

		// Update visibility
		if (mVisible != isVisible)
		{
			// The new flag only takes effect next frame, because the position update above reads
			// the old value.
			mVisible = isVisible;
		}
	}
}
