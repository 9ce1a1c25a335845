/*
 * Plays a spoken explanation for a source class on this object's AudioSource. PlayClassExplanation
 * picks a random clip from the array for that class. If this source or the intro source is already
 * playing, the request is dropped, not queued. Start must have run before any call, because it
 * fetches the AudioSource.
 */
using UnityEngine;

public class SoundControl : MonoBehaviour
{
    public AudioClip[] naClip;
    public AudioClip[] s1Clip;
    public AudioClip[] s2Clip;
    public AudioClip[] blClip;
    public AudioClip[] xrbClip;
    public AudioClip[] starClip;
    public AudioClip[] cvClip;
    public AudioClip[] nanClip;
    
    AudioSource audioSource;
    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Checked alongside the own source, so class explanations never overlap the intro.
    /// </summary>
    public AudioSource introAudioSource;

    public void PlayClassExplanation(string _sourceclass)
    {
        if (!audioSource.isPlaying && !introAudioSource.isPlaying)
        {
            Debug.Log("Playing sound for class: " + _sourceclass);

            if (_sourceclass == "NA")
            {
                // Random.Range with int bounds excludes the upper bound, so an array of 3 clips
                // yields index 0, 1 or 2.
                audioSource.clip = naClip[Random.Range(0, naClip.Length)];
                audioSource.Play();
            }
            else if (_sourceclass == "S1")
            {
                audioSource.clip = s1Clip[Random.Range(0, s1Clip.Length)];
                audioSource.Play();
            }
            else if (_sourceclass == "S2")
            {
                audioSource.clip = s2Clip[Random.Range(0, s2Clip.Length)];
                audioSource.Play();
            }
            else if (_sourceclass == "BL")
            {
                audioSource.clip = blClip[Random.Range(0, blClip.Length)];
                audioSource.Play();
            }
            else if ((_sourceclass == "LMXRB")|| (_sourceclass == "HMXRB"))
            {
                audioSource.clip = xrbClip[Random.Range(0, xrbClip.Length)];
                audioSource.Play();
            }
            else if (_sourceclass == "STAR")
            {
                audioSource.clip = starClip[Random.Range(0, starClip.Length)];
                audioSource.Play();
            }
            else if (_sourceclass == "CV")
            {
                audioSource.clip = cvClip[Random.Range(0, cvClip.Length)];
                audioSource.Play();
                Debug.Log("CV is playing");
            }
            else
            {
                // Any class not matched above uses the first nanClip entry, with no random choice.
                audioSource.clip = nanClip[0];
                audioSource.Play();
                Debug.Log("NAN is playing");
            }
        }
        else
        {
            Debug.Log("Sound ist Playing!");
        }
        
    }
}
