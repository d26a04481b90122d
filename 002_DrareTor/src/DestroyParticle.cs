/*
 * Removes an effect object SecondsToDestroy seconds after it is enabled, optionally playing a
 * sound at its position first; with Pooling on it is deactivated for reuse through the pool,
 * otherwise destroyed.
 */
using UnityEngine;

public class DestroyParticle : MonoBehaviour {
	
    [DescriptionBox("Destrói o objeto automaticamente no tempo da duração da particula")]
    public float SecondsToDestroy;
    public AudioClip sfxDestroy;
    public bool Pooling = true;
    [Range(0,1)]
    public float sfxDestroyVolume = 1;
    // Use this for initialization
    void OnEnable() {
        if (Pooling)
        {
            if (sfxDestroy != null)
            {
                AudioSingleton.instance.PlaySFX(sfxDestroy, transform.position, sfxDestroyVolume);
            }
            UniversalObjectPooling.DesativateObjectAfterSeconds(gameObject, SecondsToDestroy);
        }
        else
        {
            if (sfxDestroy != null)
            {
                AudioSingleton.instance.PlaySFX(sfxDestroy, transform.position, sfxDestroyVolume);
            }
            Destroy(gameObject, SecondsToDestroy);
        }
    }

	/// <summary>
	/// Selecting the object in the editor copies the particle system's duration into
	/// SecondsToDestroy.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		ParticleSystem ps = GetComponent<ParticleSystem>();
		if (ps != null)
		{
			SecondsToDestroy = ps.main.duration; 
		}
	}
}
