/*
 * Apply replaces this object's MeshFilter and MeshRenderer with new ones. The new components take
 * the mesh, shadow, lightmap and material settings from the matching components on m_modelPrefab.
 * Both prefab components must exist.
 */
using UnityEngine;

public class ReferencedModel : MonoBehaviour
{
	public GameObject m_modelPrefab;

	public void Apply()
	{
		// Replace the mesh filter and renderer components with copies of the model's
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		if(meshFilter != null)
		{
			// Destroyed immediately so that AddComponent below can add a new one, because an
			// object holds only one MeshFilter.
			DestroyImmediate(meshFilter);
		}
		
		MeshFilter origMeshFilter = m_modelPrefab.GetComponent<MeshFilter>();
		meshFilter = gameObject.AddComponent<MeshFilter>();
		
		meshFilter.sharedMesh = origMeshFilter.sharedMesh;
		
		MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
		if(renderer != null)
		{
			DestroyImmediate(renderer);
		}
		
		MeshRenderer origRenderer = m_modelPrefab.GetComponent<MeshRenderer>();
		renderer = gameObject.AddComponent<MeshRenderer>();
		
		renderer.castShadows = origRenderer.castShadows;
		renderer.lightmapIndex = origRenderer.lightmapIndex;
		renderer.lightmapTilingOffset = origRenderer.lightmapTilingOffset;
		renderer.receiveShadows = origRenderer.receiveShadows; 
		renderer.sharedMaterial = origRenderer.sharedMaterial;
		// This is assigned after sharedMaterial, so the prefab's full material array is what
		// remains.
		renderer.sharedMaterials = origRenderer.sharedMaterials;
	}
}
