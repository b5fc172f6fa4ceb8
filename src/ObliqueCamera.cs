/*
 * Skews the attached camera's projection every frame, in the editor too, by writing horizObl and
 * vertObl into the matrix's third column.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObliqueCamera : MonoBehaviour 
{
	public float horizObl;
	public float vertObl;
	
	/// Update is called once per frame
	public void Update() 
	{
		Camera cam = GetComponent<Camera>();
		cam.ResetProjectionMatrix();
		Matrix4x4 mat = cam.projectionMatrix;
		mat[0, 2] = horizObl;
		mat[1, 2] = vertObl;
		cam.projectionMatrix = mat;
	}
}
