/*
 * Mesh effect that shades a UI graphic from bottomColor at its lowest vertex to topColor at its
 * highest. The graphic's vertices are read out, recoloured by height and written back as
 * triangles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    [SerializeField]
    private Color32 topColor = Color.white;
    [SerializeField]
    private Color32 bottomColor = Color.black;
    
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
			return;
		}

        // GetUIVertexStream lists the vertices of each triangle in turn. The list must therefore
        // be rebuilt with AddUIVertexTriangleStream after clearing.
        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        ModifyVertices(vertexList);

        vh.Clear();
        vh.AddUIVertexTriangleStream(vertexList);
    }
    
    public void ModifyVertices(List<UIVertex> vertexList)
    {
        if (!IsActive() || vertexList.Count == 0)
        {
			return;
		}

        int count = vertexList.Count;
        
        float bottomY, topY;
        // Both bounds start from the first vertex. The else-if can then safely skip the bottom
        // check whenever a new top is found.
        bottomY = vertexList[0].position.y;
        topY = vertexList[0].position.y;
        for (int i = 1; i < count; i++) {
    		float y = vertexList[i].position.y;
			if (y > topY) {
    			topY = y;
			} else if (y < bottomY) {
    			bottomY = y;
			}
		}

        float uiElementHeight = topY - bottomY;

		for (int i=0; i < count; i++)
        {
            UIVertex uiVertex = vertexList[i];
            // Each colour is blended by the vertex's relative height. For example, with bottomY 0
            // and topY 40, a vertex at y 10 gets 25% of the way from bottomColor to topColor.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
			vertexList[i] = uiVertex;
		}
	}
}
