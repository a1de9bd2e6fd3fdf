using UnityEngine;

/// <summary>
/// Music and sound volumes, and the music, kept across scenes.
/// </summary>
public class SoundManager : MonoBehaviour
{
    // While set, init leaves the music off; the main menu sets it while the logo shows.
    [HideInInspector]
    public bool m_isDelayInit;

    private AudioSource m_musicSource;
    private float m_musicVolume = 1.0f;
    private float m_soundVolume = 1.0f;

    static SoundManager m_Instance;

    public static SoundManager getInstance()
    {
        return m_Instance;
    }

    void initSingleton()
    {
        if (!m_Instance)
        {
            m_Instance = this;
        }
        else
        {
            Debug.Log("Error! Create duplicate singleton");
        }
    }

    void Awake()
    {
        initSingleton();
        DontDestroyOnLoad(gameObject);
        m_musicSource = gameObject.AddComponent<AudioSource>();
        m_musicSource.volume = m_musicVolume;
    }

    public void init()
    {
        if (!m_isDelayInit && !m_musicSource.isPlaying)
        {
            m_musicSource.Play();
        }
    }

    public float getMusicVolume()
    {
        return m_musicVolume;
    }

    public void setMusicVolume(float volume)
    {
        m_musicVolume = volume;
        m_musicSource.volume = volume;
    }

    public float getSoundVolume()
    {
        return m_soundVolume;
    }

    public void setSoundVolume(float volume)
    {
        m_soundVolume = volume;
    }
}
