/*
 * Every frame passes the inspector's A, theta and rho to Evaluate. Evaluate clears a reused
 * property block, sets the three as shader floats with both angles converted from degrees to
 * radians, and applies the block to the MeshRenderer.
 */
using UnityEngine;

public class TestingCurl : MonoBehaviour {

  public float testingT;
  public float testingA;
  public float testingTheta;
  public float testingRho;

  // private
    private MeshRenderer meshRenderer;
    private MaterialPropertyBlock material;
	// Use this for initialization
	void Awake () {
        material = new MaterialPropertyBlock();
        meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.SetPropertyBlock(material);
	}
	
	// Update is called once per frame
	void Update () {
        Evaluate(testingA, testingTheta, testingRho);
	}

  public void Evaluate(float A, float theta, float rho)
  {
    material.Clear();
    material.SetFloat("A", A);
    material.SetFloat("theta", theta * Mathf.Deg2Rad);
    material.SetFloat("rho", rho * Mathf.Deg2Rad);
    meshRenderer.SetPropertyBlock(material);
  }
}
