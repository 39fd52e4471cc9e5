/*
 * Puts a particle system on the UI sorting layer and destroys its object once it stops playing.
 */
using UnityEngine;

public class DestroyParticle : MonoBehaviour {
	private ParticleSystem ThisParticle;

	void Awake () {
		ThisParticle=GetComponent<ParticleSystem>();
		ThisParticle.GetComponent<Renderer>().sortingLayerName="UI";
	}

	// Update is called once per frame
	void Update () {
		if(!ThisParticle.isPlaying) {
			Destroy(gameObject);
		}
	}
}
