using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
    public Transform target;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Aims this object's forward axis at target every frame.
        transform.LookAt(target);
    }
}
