// Stand-in for Unity's UnityEngine.Animator (the engine is not rebuilt): nothing animates; it keeps the state last played.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private string state;
		private float stateTime;

		/// <summary>
		/// The layer argument is ignored here; Unity plays the state on that layer, and with -1
		/// plays the first state with that name.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			state = stateName;
			stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}
	}
}
