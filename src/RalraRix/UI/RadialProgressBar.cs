using UnityEngine;
using UnityEngine.UI;
using BranoRix.Utilities;
using System;
using RalraRix.UI;

namespace RalraRix.UI
{

/// <summary>
/// <para>RadialBarInfo
/// This script is a helper object for a radial progress bar 
/// </para>
/// <para>
/// This scripts main purpose is to test a lot of different gameplay mechanics,
/// so it can be used to create Satiation meters, cooldown visualisation or any other 
/// describing of a radial progress bar. It is possible to show a header or some other symbol 
/// beside and manipulating them as well.
/// </para>
/// <para>
/// ANIMATOR
/// It contains animation states Visible and Hidden that has events called; UIEVENT_FirstFrameOfShow, UIEVENT_Hidden,  UIEVENT_Visible 
/// <br> Animator has a boolean parameter indicating show or hidden state. By default the Show and Hide methods are connected to change this state and play the animator states.</br>
/// </para>
/// </summary>
public class RadialProgressBar : MonoBehaviour
{
	/// <summary>
	/// Filling progress bar that's direction and such are set on Unity Editor
	/// </summary>
	public Image FillImage;
	/// <summary>
	/// Text header
	/// </summary>
	public Text Header;	
	/// <summary>
	/// Speed of the fill, smooths the apperance of the fill if set to be lower than 1
	/// </summary>
	public float FillSpeed = 1.0f;
	/// <summary>
	/// Represented value
	/// </summary>
	[Range(0, 1)]
	public float Value;
	/// <summary>
	/// Internal value
	/// </summary>
	protected float InternalValue;

	/// <summary>
	/// Animator component
	/// </summary>
	protected Animator animator;

	/// <summary>
	/// Show
	/// </summary>
	public void Show()
	{
		// Show or Hide can run before Unity calls Start, so Start is called here to fetch the
		// animator.
		if (null == animator)
		{
			Start();
		}

		if (null == animator)
		{
			Debug.LogError("Could not get animator component");
			return;
		}

		animator.SetBool("Visible", true);
	}

	/// <summary>
	/// Hide
	/// </summary>
	public void Hide()
	{
		if (null == animator)
		{
			Start();
		}

		if (null == animator)
		{
			Debug.LogError("Could not get animator component");
			return;
		}

		animator.SetBool("Visible", false);
	}

	/// <summary>
	/// First frame of show event
	/// </summary>
	public void UIEVENT_FirstFrameOfShow()
	{
	}

	/// <summary>
	/// Start
	/// </summary>
	private void Start()
	{
		// Set internal value to be the same
		InternalValue = Value;

		// Calling Start again from Show or Hide also snaps InternalValue to Value.
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		if (FillImage != null)
		{
			// Value is public and may be set outside 0 to 1, so it is clamped every frame.
			Value = Mathf.Clamp(Value, 0, 1);
			// The step passed is deltaTime times FillSpeed, e.g. 0.016 at 60 frames per second and
			// speed 1.
			InternalValue = MathUtilities.ConstantValueInterpolation(InternalValue, Value, Time.deltaTime * FillSpeed);
			FillImage.fillAmount = InternalValue;
		}
	}

	/// <summary>
	/// Hard set value
	/// </summary>
	/// <param name="v">Value</param>
	public void HardSetValue(float v)
	{
		// Both values are set, so Update has no gap to close and the fill jumps at once.
		InternalValue = Mathf.Clamp(v, 0, 1);
		Value = InternalValue;
	}
}
}
