// Stand-in for FairyGUI (a UI library no registry serves): GoWrapper and NTexture, outside objects shown in the UI.
using UnityEngine;

namespace FairyGUI
{
	/// <summary>Holds a scene GameObject inside the UI (a GGraph shows it).</summary>
	public class GoWrapper
	{
		GameObject _wrapTarget;
		bool _disposed;

		public GoWrapper(GameObject go)
		{
			_wrapTarget = go;
		}

		public GameObject wrapTarget { get { return _wrapTarget; } set { _wrapTarget = value; } }

		/// <summary>Lets go of the wrapped object (destroying it, as the UI owned it while wrapped).</summary>
		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			if (_wrapTarget != null)
				Object.Destroy(_wrapTarget);
			_wrapTarget = null;
		}
	}

	/// <summary>A texture as the UI uses it.</summary>
	public class NTexture
	{
		readonly Texture _native;

		public NTexture(Texture texture)
		{
			_native = texture;
		}

		public Texture nativeTexture { get { return _native; } }
	}
}
