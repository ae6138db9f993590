// Stand-in for UnityEngine.Collider (Unity engine): base of the colliders that Physics casts test.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		// World-space box around the collider; empty at the object's position for the base class.
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}
}
