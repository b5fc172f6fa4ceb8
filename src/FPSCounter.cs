/*
 * Reports the average frame rate since Reset as the Update count over summed unscaled time,
 * ignoring timeScale.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	public float fps
	{
		get { return (float)(this.frames / this.total); }
	}

	public void Reset()
	{
		this.total = 0.0;
		this.frames = 0;
	}

	private void Update()
	{
		this.total += Time.unscaledDeltaTime;
		this.frames++;
	}

	private double total;

	private int frames;
}
