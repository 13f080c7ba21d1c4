/*
 * Exposes music and sound volume stored on the game manager. Setting Music notifies
 * OnMusicVolumeChanged subscribers, and setting Sound applies the level to AudioListener. Start
 * copies both stored values into the sliders and applies them once.
 */
using UnityEngine;


using UnityEngine.UI;
#region UIComponents
namespace RalraRix.UI
{
  public class SettingsWindow : MonoBehaviour
  {
    public delegate void AudioDelegate(float vol);

    public Slider AudioSlider;
    public Slider MusicSlider;
    public AudioDelegate OnMusicVolumeChanged;

    public float Music
    {
      get
      {
        return SlimeTools.GM.MusicVolume;
      }
      set
      {
        SlimeTools.GM.MusicVolume = value;
        MusicVolumeChanged();
      }
    }

    public float Sound
    {
      get
      {
        return SlimeTools.GM.SoundVolume;
      }
      set
      {
		SlimeTools.GM.SoundVolume = value;
        AudioVolumeChanged();
      }
    }

    protected void MusicVolumeChanged()
    {
      if(OnMusicVolumeChanged != null)
        OnMusicVolumeChanged(Music);
    }

    protected void AudioVolumeChanged()
    {
       // Clamped to 0..1 and raised to 1/log4(10), about 0.602, so a value of 0.5 gives a listener
       // volume of about 0.66.
       AudioListener.volume = Mathf.Pow(Mathf.Clamp01(Sound), 1.0f / Mathf.Log(10f, 4f));
    }

    void Start()
    {	
      MusicSlider.value = SlimeTools.GM.MusicVolume;
      MusicVolumeChanged();
      AudioSlider.value = SlimeTools.GM.SoundVolume;
      AudioVolumeChanged();
    }

  }
}
#endregion
