/*
 * Wraps the object's AudioSource, starting it muted and letting a UI value callback set its
 * volume.
 */
using UnityEngine;

public class SoundMG : MonoBehaviour
{

    public AudioSource m_Audio;

    void Awake()
    {
        m_Audio = gameObject.GetComponent<AudioSource>();
        m_Audio.volume = 0;
    }

    public void OnChangeValue(float Value)
    {
        m_Audio.volume = Value;
    }
}
