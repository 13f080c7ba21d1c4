using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>
///	 Sliding menu from given references
/// </para>
/// </summary>
public class SlidingMenu : MonoBehaviour {

	/// <summary>
	/// Any button may be left unassigned, because Activate and Deactivate skip null buttons.
	/// </summary>
	[System.Serializable]
	public class MenuStructure
	{
		public Button MapButton;
		public Button DecorateButton;
		public Button PlayerButton;
		public Button DogsButton;
		public Button SettingsButton;
	}
	public MenuStructure Structure;

	/// <summary>
	/// Callback for when menu is opened/closed
	/// </summary>
	public System.Action onSlidingMenuToggled;

	/// <summary>
	/// Animator
	/// </summary>
	public Animator	Anim;

	/// <summary>
	/// Show or hide
	/// </summary>
	private bool ToggleBool = false;

	/// <summary>
	/// Start
	/// </summary>
	public void Start(){
		// Start forces the closed state so the animator bool matches ToggleBool from the first
		// frame.
		Hide ();
	}
	/// <summary>
	/// Toggle sliding menu
	/// </summary>
	public void Toggle(){

		// The callback fires before the flip and only from Toggle. Show and Hide don't raise it.
		if (onSlidingMenuToggled != null)
		{
			onSlidingMenuToggled();
		}

		ToggleBool = !ToggleBool;
		Anim.SetBool ("ShowBool" , ToggleBool);
	}

	/// <summary>
	/// Show
	/// </summary>
	public void Show()
	{
		ToggleBool = true;
		Anim.SetBool ("ShowBool" , ToggleBool);
	}

	/// <summary>
	/// Hide
	/// </summary>
	public void Hide()
	{
		ToggleBool = false;
		Anim.SetBool ("ShowBool" , ToggleBool);
	}
		
	/// <summary>
	/// Deactivates all buttons but settings
	/// </summary>
	public void DeactivateAllButSettings()
	{
		// Settings keeps whatever state it had.
		DeactivateButton(Structure.MapButton);
		DeactivateButton(Structure.DecorateButton);
		DeactivateButton(Structure.PlayerButton);
		DeactivateButton(Structure.DogsButton);
	}
		
	/// <summary>
	/// Activates all except edit button
	/// </summary>
	public void AllButEdit()
	{
		Debug.Log ("All but edit");
		ActivateButton (Structure.MapButton);
		DeactivateButton (Structure.DecorateButton);
		ActivateButton (Structure.PlayerButton);
		ActivateButton (Structure.DogsButton);
		ActivateButton (Structure.SettingsButton);
	}
	/// <summary>
	/// Activate edit button, deactivate others
	/// </summary>
	public void EditMode(){
		// Settings is left as it was.
		DeactivateButton (Structure.MapButton);
		DeactivateButton (Structure.PlayerButton);
		DeactivateButton (Structure.DogsButton);
		ActivateButton (Structure.DecorateButton);
	}

	/// <summary>
	/// Deactivate edit button
	/// </summary>
	public void DisableEdit(){
		DeactivateButton (Structure.DecorateButton);
	}

	/// <summary>
	/// Deactivate given button
	/// </summary>
	/// <param name="button"></param>
	private void DeactivateButton(Button button)
	{
		if (button != null)
		{
			// A disabled button's first child image turns white at 30 percent alpha, and
			// ActivateButton restores opaque white.
			Color temp = Color.white;
			temp.a = 0.3f;

			// Change button interactable
			button.interactable = false;

			// Change button child color
			Transform child = button.transform.GetChild(0);

			// Image
			Image img = child.GetComponentInChildren<Image>();

			if (img != null)
			{
				img.color = temp;
			}
		}
	}
		
	/// <summary>
	/// Activate given button
	/// </summary>
	/// <param name="button"></param>
	private void ActivateButton(Button button)
	{
		if (button != null)
		{
			// Change button interactable
			button.interactable = true;

			// Change button child color
			Transform child = button.transform.GetChild(0);

			// Image
			Image img = child.GetComponentInChildren<Image>();

			if (img != null)
			{
				img.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Activate all buttons
	/// </summary>
	public void ActivateAll()
	{
		ActivateButton(Structure.MapButton);
		ActivateButton(Structure.DecorateButton);
		ActivateButton(Structure.PlayerButton);
		ActivateButton(Structure.DogsButton);
		ActivateButton(Structure.SettingsButton);
	}
}
