using UnityEngine;

namespace RalraRix.UI
{
	/// <summary>
	/// <para>
	/// This class is for all windows inheritance. It implements IWindow interface
	/// and contains some basic methods.
	/// </para>
	/// <para>
	/// The animator is used to call the opening and closing and it has specific ui event called methods that I use in the UI inspector.
	/// This is used in a very specific way so you might need to modify this class to suit certain mannerisms of yours.
	/// </para>
	/// </summary>
	public class WindowBase : MonoBehaviour, IWindow
	{
		/// <summary>
		/// Delegate of a callback for open close events
		/// </summary>
		/// <param name="val"></param>
		public delegate void OpenCloseCallBack(bool val);


		/// <summary>
		/// open/close boolean state
		/// </summary>
		private bool _windowOpen = false;

		public SoundData OpenSound;
		public SoundData CloseSound;

		/// <summary>
		/// Window animator
		/// </summary>
		protected Animator _windowAnimator;
		/// <summary>
		/// If true, the window can't be opened or closed
		/// </summary>
		public bool LockWindow = false;

		/// <summary>
		/// Event operation delegate
		/// </summary>
		public OpenCloseCallBack OpenCloseEvent;
		/// <summary>
		/// Window is open
		/// </summary>
		public bool IsOpen
		{
			get { 
				return this._windowOpen; 
			}
		}

		/// <summary>
		/// Window animator
		/// </summary>
		public Animator windowAnimator
		{
			get
			{
				// Animator...
				if (_windowAnimator == null)
				{
					_windowAnimator = GetComponent<Animator>();
				}

				return _windowAnimator;
			}
		}

		/// <summary>
		/// Toggles window
		/// </summary>
		private bool ToggleBool = false;

		/// <summary>
		/// A window that starts closed deactivates its GameObject here, and Open activates it
		/// again.
		/// </summary>
		public virtual void Start()
		{
			if (this.IsOpen == false)
			{
				UIEVENT_Hidden();
			}
		}

		[ContextMenu("OpenWindow")]
		public virtual void Open()
		{
			// Repeated or locked calls return here, so the sound and the callback fire once per
			// real change.
			if (LockWindow || IsOpen) {

				return;
			}

			// Call event that is assigned in the editor
			if (OpenCloseEvent != null)
			{
				OpenCloseEvent(true);
			}
				
			Debug.Log ("WINDOW OPEN " + gameObject.name);
			if (!IsOpen && SoundManager.instance != null)
			{
				SoundManager.instance.PlayClip(OpenSound, 1f);

			}
			// Activates the GameObject before SetBool so the animator is running when Visible
			// changes.
			UIEVENT_Visible();


			_windowOpen = true;
			ToggleBool = true;

			if (windowAnimator != null)
			{
				windowAnimator.SetBool("Visible", true);
			}
			else
			{
				Logger.Log (Logger.Channel.Pasi,"<color=red>No ANIMATOR!</color>");
			}
		}

		[ContextMenu("CloseWindow")]
		public virtual void Close()
		{
			if (LockWindow || !IsOpen)
			{

				return;
			}

			// Call event that is assigned in the editor
			if (OpenCloseEvent != null)
			{
				OpenCloseEvent(false);
			}

			if (IsOpen && SoundManager.instance != null)
			{
				SoundManager.instance.PlayClip(CloseSound, 1f);
			}



			// Close leaves the GameObject active. Only UIEVENT_Hidden deactivates it.
			_windowOpen = false;
			ToggleBool = false;

			if (windowAnimator != null)
			{
				windowAnimator.SetBool("Visible", false);
			}
			else
			{
				Logger.Log (Logger.Channel.Pasi,"<color=red>No ANIMATOR!</color>");
			}
		}

		public virtual void Toggle()
		{
			// Taken from IsOpen, the real state, so a toggle refused by a lock leaves no stale flag.
			ToggleBool = !IsOpen;
			if (ToggleBool)
			{
				Open();
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// This let's UI system know that widnow is hidden
		/// </summary>
		public virtual void UIEVENT_Hidden()
		{
			_windowOpen = false;
			gameObject.SetActive(false);
		}


		/// <summary>
		/// This let's UI system know that this window is visible
		/// </summary>
		public virtual void UIEVENT_Visible()
		{
			gameObject.SetActive(true);
			_windowOpen = true;
		}


		/// <summary>
		/// When animator shows the window first time, it calls this event
		/// and it hides the window if it should be.	
		/// </summary>
		public virtual void UIEVENT_FirstFrameOfShow()
		{
			// If this window is not visible, hide it.
			if (_windowOpen == false)
			{
				// Covers a window that was closed before the first frame of its show animation.
				UIEVENT_Hidden();
			}
		}
	}
}
