// Stand-in for UnityEngine.BoxCollider (Unity engine): a box given in local space, scaled and moved to world space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Axis-aligned in world space: the transform's rotation is not applied.
		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 worldSize = Vector3.Scale(size, scale);
				worldSize = new Vector3(Mathf.Abs(worldSize.x), Mathf.Abs(worldSize.y), Mathf.Abs(worldSize.z));
				return new Bounds(transform.position + Vector3.Scale(center, scale), worldSize);
			}
		}
	}
}
