/*
 * Destroys its object deadTime seconds after it wakes.
 */
using UnityEngine;

public class DeadTime : MonoBehaviour
{
	public float deadTime;


	void Awake () 
    {
        Destroy(gameObject, deadTime);
	}
}
