// Stand-in for the Unity engine: Mesh and MeshFilter. The mesh keeps what it is given; nothing is drawn.
namespace UnityEngine {
	public sealed class Mesh : Object {
		public Vector3[] vertices { get; set; }
		public int[] triangles { get; set; }
		public Vector2[] uv { get; set; }

		public void RecalculateBounds() {
		}
	}

	public sealed class MeshFilter : Component {
		public Mesh mesh { get; set; }
	}
}
