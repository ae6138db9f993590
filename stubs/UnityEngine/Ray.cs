// Stand-in for UnityEngine.Ray (Unity engine): origin and normalised direction.
using System.Globalization;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin { get; set; }
		/// <summary>
		/// Private here, unlike Unity, whose setter is public and normalises the value.
		/// </summary>
		public Vector3 direction { get; private set; }

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 GetPoint(float distance)
		{
			return origin + direction * distance;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", origin, direction);
		}
	}
}
