/*
 * Colors a UI graphic's vertices with a vertical gradient, from bottomColor at the lowest vertex
 * to topColor at the highest. The Mesh overload reads the mesh into a vertex list, recolors it
 * through ModifyVertices, then writes the list back into the same mesh as a triangle stream.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect {
	
	[SerializeField] Color32 topColor = Color.white;
	[SerializeField] Color32 bottomColor = Color.black;
		
	public override void ModifyMesh(Mesh mesh)
	{
		if (!IsActive())
			return;

		var vertexList = new List<UIVertex>();
		using (var helper = new VertexHelper(mesh))
		{
			helper.GetUIVertexStream(vertexList);
		}
		
		ModifyVertices(vertexList);

		using (var helper = new VertexHelper())
		{
			helper.AddUIVertexTriangleStream(vertexList);
			helper.FillMesh(mesh);
		}
	}
	
	public override void ModifyMesh(VertexHelper vh)
	{
		// generic method is mandatory,
		//  but works via deferred call from .mesh = variant
		//  so can normally be no-op
	}

	public void ModifyVertices(List<UIVertex> vertexList) 
	{
		if (!IsActive() || vertexList.Count == 0)
			return ;
		
		var count = vertexList.Count;
				
		var minY = vertexList[0].position.y;
		var maxY = vertexList[0].position.y;
		for (int i = 1; i < count; i++)
		{
			var position = vertexList[i].position.y;
			if (position > maxY)
				maxY = position;
			else if (position < minY)
				minY = position;
		}
						
		// A vertex at minY gets bottomColor and one at maxY gets topColor. For example, with minY
		// 0 and maxY 40, a vertex at y 10 gets t = 0.25.
		var span = maxY - minY;
		for (int i = 0; i < count; i++) {
			var vv = vertexList [i];
			vv.color = Color32.Lerp (bottomColor, topColor, (vv.position.y - minY) / span);
			vertexList [i] = vv;
		}
	}
}
