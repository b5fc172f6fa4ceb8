/*
 * Swings the sprite material's alpha from minAlpha to maxAlpha and back, taking duration seconds
 * each way, driven by game time.
 */
using UnityEngine;

public class MatAlphaPingPong : MonoBehaviour 
{
    public SpriteRenderer _renderer;
    public float minAlpha;
    float alpha;
    public float maxAlpha = 1;
    public float duration = 1f;

	void Update () 
    {
        lerpAlpha();
	}

    void  lerpAlpha()
    {
        float t = Mathf.PingPong(Time.time, duration) / duration;
        alpha  = Mathf.Lerp(minAlpha, maxAlpha, t);

        Color c = _renderer.material.color;
        c.a = alpha;
        _renderer.material.color = c;
    }
}
