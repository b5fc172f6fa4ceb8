/*
 * Fills this object's MeshFilter mesh in Awake with a plane built from the configured segment
 * counts, pivot and orientation, creating an empty Mesh first when none exists.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
  public class CreatePlane : MonoBehaviour
  {
    public Vector2 pivot;
    public bool horizontal;
    public int horizontalSegments = 6;
    public int verticalSegments = 6;
    
    void Awake()
    {
      MeshFilter meshFilter = GetComponent<MeshFilter>();
      if( meshFilter.mesh == null )
        meshFilter.mesh = new Mesh();
      MeshUtils.CreatePlane( meshFilter.mesh, horizontalSegments, verticalSegments, Vector2.one, pivot, true, horizontal );
    }
  }
}
