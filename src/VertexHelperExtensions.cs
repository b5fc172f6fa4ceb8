/*
 * Extension methods that append quads to a UI VertexHelper. Each adds four vertices after the
 * current vertex count and triangles that index only them, so calls can be repeated to build
 * several quads into one mesh. The variants add a rotation applied to the corner positions, a
 * second UV set, a custom normal and tangent, double-sided triangles, or four arbitrary corners.
 * The shorter overloads fill in identity rotation and the default normal and tangent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public static class VertexHelperExtensions
{
	/// <summary>
	/// The tangent points along +x with w -1, and the normal points toward -z.
	/// </summary>
	public static readonly Vector4 DefaultTangent = new Vector4(1f, 0f, 0f, -1f);
	public static readonly Vector3 DefaultNormal = Vector3.back;

	/// <summary>
	/// The first UV rectangle also serves as the second; only the x and y of each UV are used.
	/// </summary>
	public static void AddQuad( this VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector3 uvMin, Vector3 uvMax ) {
		vertexHelper.AddQuad( posMin, posMax, color, uvMin, uvMax, uvMin, uvMax, Quaternion.identity, DefaultNormal, DefaultTangent );
	}

	/// <summary>
	/// The corners go min-min, min-max, max-max, max-min, which is bottom-left, top-left,
	/// top-right, bottom-right. The triangles (0,1,2) and (2,3,0) therefore wind clockwise. The
	/// rotation turns about the local origin, not the quad center: for posMin (0,0) and posMax
	/// (2,1), 90 degrees moves the corner (2,1) to (-1,2).
	/// </summary>
	public static void AddQuad( this VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector3 uvMin, Vector3 uvMax, Quaternion rotation ) {
		// Read before adding, so the triangle indices point at this quad: after one quad, 4 is
		// returned and the triangles become (4,5,6) and (6,7,4).
		var startVertexIndex = vertexHelper.currentVertCount;

		vertexHelper.AddVert( rotation * new Vector3( posMin.x, posMin.y ), color, new Vector2( uvMin.x, uvMin.y ), new Vector2( uvMin.x, uvMin.y ), DefaultNormal, DefaultTangent );
		vertexHelper.AddVert( rotation * new Vector3( posMin.x, posMax.y ), color, new Vector2( uvMin.x, uvMax.y ), new Vector2( uvMin.x, uvMax.y ), DefaultNormal, DefaultTangent );
		vertexHelper.AddVert( rotation * new Vector3( posMax.x, posMax.y ), color, new Vector2( uvMax.x, uvMax.y ), new Vector2( uvMax.x, uvMax.y ), DefaultNormal, DefaultTangent );
		vertexHelper.AddVert( rotation * new Vector3( posMax.x, posMin.y ), color, new Vector2( uvMax.x, uvMin.y ), new Vector2( uvMax.x, uvMin.y ), DefaultNormal, DefaultTangent );

		vertexHelper.AddTriangle( startVertexIndex, startVertexIndex + 1, startVertexIndex + 2 );
		vertexHelper.AddTriangle( startVertexIndex + 2, startVertexIndex + 3, startVertexIndex );
	}
	
	public static void AddQuad( this VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector3 uvMin, Vector3 uvMax, Vector3 uvMin2, Vector3 uvMax2 ) {
		vertexHelper.AddQuad( posMin, posMax, color, uvMin, uvMax, uvMin2, uvMax2, Quaternion.identity, DefaultNormal, DefaultTangent );
	}

	/// <summary>
	/// The second UV set is mapped corner by corner in the same way as the first.
	/// </summary>
	public static void AddQuad( this VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector3 uvMin, Vector3 uvMax, Vector3 uvMin2, Vector3 uvMax2, Quaternion rotation, Vector3 normal, Vector4 tangent ) {
		var startVertexIndex = vertexHelper.currentVertCount;

		vertexHelper.AddVert( rotation * new Vector3( posMin.x, posMin.y ), color, new Vector2( uvMin.x, uvMin.y ),  new Vector2( uvMin2.x, uvMin2.y ), normal, tangent );
		vertexHelper.AddVert( rotation * new Vector3( posMin.x, posMax.y ), color, new Vector2( uvMin.x, uvMax.y ),  new Vector2( uvMin2.x, uvMax2.y ), normal, tangent );
		vertexHelper.AddVert( rotation * new Vector3( posMax.x, posMax.y ), color, new Vector2( uvMax.x, uvMax.y ),  new Vector2( uvMax2.x, uvMax2.y ), normal, tangent );
		vertexHelper.AddVert( rotation * new Vector3( posMax.x, posMin.y ), color, new Vector2( uvMax.x, uvMin.y ),  new Vector2( uvMax2.x, uvMin2.y ), normal, tangent );

		vertexHelper.AddTriangle( startVertexIndex, startVertexIndex + 1, startVertexIndex + 2 );
		vertexHelper.AddTriangle( startVertexIndex + 2, startVertexIndex + 3, startVertexIndex );
	}

	/// <summary>
	/// Vector2 positions widen to Vector3 with z 0, and Vector3 UVs narrow to Vector2.
	/// </summary>
	public static void AddQuadTwoSides( this VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector3 uvMin, Vector3 uvMax ) {
		vertexHelper.AddQuadTwoSides( posMin, posMax, color, uvMin, uvMax, Quaternion.identity );
	}

	/// <summary>
	/// Uses the short AddVert overload, so normals and tangents come from VertexHelper itself and
	/// there is no second UV; the z of the positions is ignored.
	/// </summary>
	public static void AddQuadTwoSides( this VertexHelper vertexHelper, Vector3 posMin, Vector3 posMax, Color32 color, Vector2 uvMin, Vector2 uvMax, Quaternion rotation ) {
		var startVertexIndex = vertexHelper.currentVertCount;

		vertexHelper.AddVert( rotation * new Vector3( posMin.x, posMin.y ), color, new Vector2( uvMin.x, uvMin.y ) );
		vertexHelper.AddVert( rotation * new Vector3( posMin.x, posMax.y ), color, new Vector2( uvMin.x, uvMax.y ) );
		vertexHelper.AddVert( rotation * new Vector3( posMax.x, posMax.y ), color, new Vector2( uvMax.x, uvMax.y ) );
		vertexHelper.AddVert( rotation * new Vector3( posMax.x, posMin.y ), color, new Vector2( uvMax.x, uvMin.y ) );

		vertexHelper.AddTriangle( startVertexIndex, startVertexIndex + 1, startVertexIndex + 2 );
		vertexHelper.AddTriangle( startVertexIndex + 2, startVertexIndex + 3, startVertexIndex );

		// The same two triangles with reversed winding, so the quad shows from both sides under
		// back-face culling.
		vertexHelper.AddTriangle( startVertexIndex, startVertexIndex + 2, startVertexIndex + 1 );
		vertexHelper.AddTriangle( startVertexIndex + 2, startVertexIndex, startVertexIndex + 3 );
	}
	
	/// <summary>
	/// Needs at least four points; any beyond the fourth are ignored. The UVs run (0,0), (1,0),
	/// (0,1), (1,1) across verts 0 to 3, so verts 2 and 3 form the top row. The triangles split the
	/// quad along the diagonal from vertex 0 to vertex 3, and every vertex is white.
	/// </summary>
	public static void AddQuad(this VertexHelper vertexHelper, Vector3[] verts)
	{
		var startVertexIndex = vertexHelper.currentVertCount;

		vertexHelper.AddVert(verts[0], Color.white, new Vector2(0, 0));
		vertexHelper.AddVert(verts[1], Color.white, new Vector2(1, 0));
		vertexHelper.AddVert(verts[2], Color.white, new Vector2(0, 1));
		vertexHelper.AddVert(verts[3], Color.white, new Vector2(1, 1));
		
		vertexHelper.AddTriangle(startVertexIndex, startVertexIndex + 1, startVertexIndex + 3);
		vertexHelper.AddTriangle(startVertexIndex + 3, startVertexIndex + 2, startVertexIndex);
	}
}
