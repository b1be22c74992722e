// Stand-in for Unity's UnityEngine.Mesh and CombineInstance (the engine is not rebuilt): a mesh keeps its UVs and sub-mesh count.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
	}

	public sealed class Mesh : Object
	{
		private Vector2[] uvs = new Vector2[0];

		public Mesh()
		{
			subMeshCount = 1;
		}

		public int subMeshCount { get; set; }

		public Vector2[] uv
		{
			get { return (Vector2[])uvs.Clone(); }
			set { uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		// Each instance brings its mesh's vertices (here their UVs); merged, they make one sub-mesh, else one each.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// useMatrices and subMeshIndex are ignored here; Unity applies both.
			List<Vector2> all = new List<Vector2>();
			foreach (CombineInstance ci in combine)
			{
				if ((object)ci.mesh != null)
					all.AddRange(ci.mesh.uvs);
			}
			uvs = all.ToArray();
			subMeshCount = mergeSubMeshes ? 1 : combine.Length;
		}

		internal override Object Copy()
		{
			Mesh m = (Mesh)base.Copy();
			m.uvs = (Vector2[])uvs.Clone();
			return m;
		}
	}
}
