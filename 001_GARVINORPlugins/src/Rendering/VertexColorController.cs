/*
 * Gives every vertex of this object's mesh one colour, applied at Awake and again whenever color
 * differs from the last applied value in Update; the inspector button and context menu rebuild and
 * reapply it.
 */
using HeavyDutyInspector;
using UnityEngine;

namespace GARVINOR.Plugins.Rendering
{
	public class VertexColorController:MonoBehaviour
	{
		[SerializeField] private Color color;
		[Button("Set Vertex Colors", "SetVertexColorsFromInspector", true)]
		public bool _SetVertexColorsFromInspectorButton;
			
		private Mesh mesh;
		Color[] verticesColors;

		private Color previousColor;
		
		private void Awake()
		{
			Init();
			SetVertexColors();
			previousColor = color;
		}

		private void Init()
		{
			MeshFilter mF= GetComponent<MeshFilter>();
			// MeshFilter.mesh gives this renderer its own mesh instance, so the shared asset is
			// not recoloured.
			mesh=mF.mesh;
			verticesColors=new Color[mesh.vertexCount];
		}
		
		private void Update()
		{
			if (color != previousColor)
			{
				SetVertexColors();
				previousColor = color;
			}
		}

		[ContextMenu("SetVertexColorsFromInspector")]
		private void SetVertexColorsFromInspector()
		{
			Init();
			SetVertexColors();
		}
		
		private void SetVertexColors()
		{
			for(int i=0;i<mesh.vertexCount;i++)
			{
				verticesColors[i]=color;
			}
			mesh.colors = verticesColors;
		} 
	}
}
