/*
 * Keeps one music player alive across scenes, along with the music, sound-effect and volume
 * settings. On the menu scene it finds the settings toggles and slider by path and reads them back
 * every frame. Generator checks PlaySFX before playing its sounds. The music is paused or resumed
 * each frame according to PlayMusic.
 */
using UnityEngine;
using UnityEngine.UI;

public class Music : MonoBehaviour
{
    public AudioSource MusicSource;
    public bool PlayMusic;
    public bool PlaySFX;
    public Toggle MusicToggle;
    public Toggle SFXToggle;
    public Slider VolumeSlider;

    private void Start()
    {
        if (FindObjectsOfType<AudioSource>().Length > 1)
        {
            // A newer duplicate destroys itself, so the first player survives scene loads. Start
            // continues to the end because Destroy is deferred.
            Destroy(gameObject);
        }
        DontDestroyOnLoad(MusicSource);
        if (VolumeSlider != null)
        {
            VolumeSlider.value = MusicSource.volume;
        }

        if (Application.loadedLevel == 0)
        {
            if (MusicToggle == null)
            {
                MusicToggle = GameObject.Find("Canvas/设置/MT").GetComponent<Toggle>();
                // A checked toggle means off, so it is set to the inverse of the flag.
                MusicToggle.isOn = !PlayMusic;
            }
            if (SFXToggle == null)
            {
                SFXToggle = GameObject.Find("Canvas/设置/ST").GetComponent<Toggle>();
                SFXToggle.isOn = !PlaySFX;
            }
            if (VolumeSlider == null)
            {
                VolumeSlider = GameObject.Find("Canvas/设置/VS").GetComponent<Slider>();
                VolumeSlider.value = MusicSource.volume;
            }
            SetVolume();
        }
    }

    void Update()
    {
        if (Application.loadedLevel == 0)
        {            
            if (MusicToggle == null)
            {
                MusicToggle = GameObject.Find("Canvas/设置/MT").GetComponent<Toggle>();
                MusicToggle.isOn = !PlayMusic;
            }
            if (SFXToggle == null)
            {
                SFXToggle = GameObject.Find("Canvas/设置/ST").GetComponent<Toggle>();
                SFXToggle.isOn = !PlaySFX;
            }
            if (VolumeSlider == null)
            {
                VolumeSlider = GameObject.Find("Canvas/设置/VS").GetComponent<Slider>();
                VolumeSlider.value = MusicSource.volume;
            }
            // The settings are copied from the widgets every frame while the menu is open.
            SetVolume();
            SwitchSFX();
            SwitchMusic();
        }
        
        
        if (!PlayMusic)
        {
            // Runs in every scene, so the setting holds outside the menu too.
            MusicSource.Pause();
        }
        else
        {
            MusicSource.UnPause();
        }
    }
    public void SwitchMusic()
    {
        PlayMusic = !MusicToggle.isOn;
    }
    public void SwitchSFX()
    {
        PlaySFX = !SFXToggle.isOn;
    }
    public void SetVolume()
    {
        MusicSource.volume = VolumeSlider.value;
    }
}
