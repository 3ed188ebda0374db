/*
 * Loops each effect on its own: it waits a random 0 to 1 second, turns on with a sound for
 * effectDuration, turns off, pauses 0.1 seconds and starts again with a new delay.
 */
using UnityEngine;
using System.Collections;

public class FireworksController : MonoBehaviour {
	public GameObject[] Effects;
	public float effectDuration;
	void OnEnable() {
		for (int i = 0; i < Effects.Length; i++) {
			Effects[i].SetActive(false);
			StartCoroutine(EffectsC(Effects[i], Random.Range(0f, 1f)));
		}
	}
	IEnumerator EffectsC(GameObject effect, float delay) {
		yield return new WaitForSeconds(delay);
		effect.SetActive(true);
		Audio.instance.playSound("Firework", 0.05f);
		yield return new WaitForSeconds(effectDuration);
		effect.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(EffectsC(effect, Random.Range(0f, 1f)));
	}

}
