/*
 * Plays one-shot animal sound effects on this object's AudioSource. Every method first stops the
 * source, so a new clip cuts off the one already playing. The come and return clips play only
 * while their flags are clear. onHideSound clears both flags and stops this component's
 * coroutines, plays its clip at volume scale 7 instead of 4, and so also resets the gating.
 */
using UnityEngine;

public class AnimalSound : MonoBehaviour
{

    AudioSource animalAudio;

    public AudioClip eatSound;
    public AudioClip comeSound;
    public AudioClip hideSound;
    public AudioClip returnSound;
    public AudioClip stunSound;

    bool comeSoundPlay;
    bool returnSoundPlay;

    void Awake()
    {
        // animal
        animalAudio = GetComponent<AudioSource>();
    }

    void Start()
    {
        comeSoundPlay = false;
        returnSoundPlay = false;
    }

    public void onComeSound()
    {
        // The come sound is skipped while either flag is set, so it cannot cut into a return
        // sound.
        if (!comeSoundPlay && !returnSoundPlay)
        {
            animalAudio.Stop();
            animalAudio.PlayOneShot(comeSound, 4f);
        }
    }

    public void onEatSound()
    {
        animalAudio.Stop();
        animalAudio.PlayOneShot(eatSound, 4f);
    }

    public void onHideSound()
    {
        StopAllCoroutines();
        comeSoundPlay = false;
        returnSoundPlay = false;
        animalAudio.Stop();
        animalAudio.PlayOneShot(hideSound, 7f);
    }

    public void onReturnSound()
    {
        if (!returnSoundPlay)
        {
            animalAudio.Stop();
            animalAudio.PlayOneShot(returnSound, 4f);
        }
    }

    public void onStunSound()
    {
        animalAudio.Stop();
        animalAudio.PlayOneShot(stunSound, 4f);
    }
}
