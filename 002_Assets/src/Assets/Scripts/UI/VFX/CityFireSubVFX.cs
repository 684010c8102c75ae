/*
 * Holds a particle system and its render-queue helper for other components to read.
 */
using UnityEngine;

public class CityFireSubVFX : MonoBehaviour {

	public ParticleSystem particle;
	public NGUISetRenderQueue setRenderQueue;
}
