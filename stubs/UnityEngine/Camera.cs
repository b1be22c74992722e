// Stand-in for Unity's UnityEngine.Camera (the engine is not rebuilt): nothing is drawn; screen points map to the world
// one to one (screen x,y is world x,y), looking along +z.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public Color backgroundColor { get; set; }

		// The layers it would draw (all by default).
		public int cullingMask { get; set; } = -1;

		// The first enabled camera tagged "MainCamera" in the scene.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.Objects())
				{
					if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
						continue;
					Camera c = go.GetComponent<Camera>();
					if ((object)c != null && c.enabled)
						return c;
				}
				return null;
			}
		}

		// Half the height of the world it would show (zoom); kept, nothing is drawn.
		public float orthographicSize { get; set; } = 5f;

		// Screen x,y is world x,y; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z - transform.position.z);
		}

		public Ray ScreenPointToRay(Vector3 pos)
		{
			return new Ray(new Vector3(pos.x, pos.y, transform.position.z), Vector3.forward);
		}
	}
}
