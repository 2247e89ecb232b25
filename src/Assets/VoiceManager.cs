/*
 * Treats the AudioSources on its GameObject as numbered channels. Start caches them, and every
 * method addresses a channel by index into that array. PlayAudioClip sets the clip, the loop flag
 * and a linear 3D rolloff from 1 to 50 units, then plays. Play first loads the clip from Resources
 * by path, and the two IsPlaying overloads report any channel or one channel.
 */
using UnityEngine;

public class VoiceManager : MonoBehaviour {
	// Use this for initialization
    AudioSource[] arrAllAudioSource;

	void Start () {
        // Cached once; sources added later are not included, and before Start the array is null.
        arrAllAudioSource = this.gameObject.GetComponents<AudioSource>(); 
	}
	public void Play(string str, int index, bool loop = false)
	{
        // If the path loads nothing, the clip is null and PlayAudioClip returns without playing.
        AudioClip clip = (AudioClip)Resources.Load(str, typeof(AudioClip));
        PlayAudioClip(clip,index,loop);
	}

    public void Stop(int index)
    {

        // The index must lie within the cached array; a destroyed source tests false and is
        // skipped.
        AudioSource audio = arrAllAudioSource[index];
        if (audio)
            audio.Stop();
    }

    public void StopAll()
    {
        for (int i = 0; i < arrAllAudioSource.Length; i++)
        {
            AudioSource audio = arrAllAudioSource[i];
            if (audio)
                audio.Stop();
        }
    }

    public bool IsPlaying()
    {
        for (int i = 0; i < arrAllAudioSource.Length; i++)
        {
            AudioSource audio = arrAllAudioSource[i];
            if (audio)
            {
                if (audio.isPlaying)
                    return true;
            }
        }
        return false;
    }
    public bool IsPlaying(int index)
    {
        AudioSource audio = arrAllAudioSource[index];
        if (audio)
        {
            if (audio.isPlaying)
                return true;
        }
        return false;
    }
	public void PlayAudioClip(AudioClip clip, int index, bool loop = false)
	{
        if (clip == null)
            return;
		if (arrAllAudioSource == null) 
			return;
        AudioSource audio = arrAllAudioSource[index];
        // The replacement source serves this call only and is not written back into the array.
        if (audio == null)
            audio = gameObject.AddComponent<AudioSource>();
         
        audio.clip = clip;
        audio.loop = loop;
         
        audio.minDistance = 1;
        audio.maxDistance = 50;
        audio.rolloffMode = AudioRolloffMode.Linear;
        
        audio.transform.position = this.transform.position;
		audio.Play();
	}
	
}
