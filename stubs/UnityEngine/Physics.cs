// Stand-in for UnityEngine.Physics (Unity engine): ray and sphere casts against the enabled BoxColliders of active objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		// Casts from far away are limited to this length.
		private const float LongestCast = 1e6f;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(Cast(ray.origin, 0f, ray.direction, maxDistance, layerMask, false), out hitInfo);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, 0f, ray.direction, maxDistance, layerMask, false).ToArray();
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(Cast(origin, radius, direction, maxDistance, layerMask, false), out hitInfo);
		}

		// Unlike SphereCast, colliders that the sphere overlaps at its start are reported, at distance 0 and point zero.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, radius, direction, maxDistance, layerMask, true).ToArray();
		}

		private static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			if (hits.Count == 0)
			{
				return false;
			}
			hitInfo = hits[0];
			return true;
		}

		// Every hit of a sphere (radius 0: a ray) swept from origin along direction, nearest first.
		private static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, bool reportStartOverlaps)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
			{
				return hits;
			}
			float length = Math.Min(maxDistance, LongestCast);
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				if (box == null || !box.enabled || !box.gameObject.activeInHierarchy || (layerMask & (1 << box.gameObject.layer)) == 0)
				{
					continue;
				}
				Bounds b = box.bounds;
				if (b.SqrDistance(origin) <= radius * radius)
				{
					// A cast never reports what it starts inside; the "All" sphere cast reports it at distance 0.
					if (reportStartOverlaps && radius > 0f)
					{
						hits.Add(new RaycastHit { collider = box, point = Vector3.zero, distance = 0f });
					}
					continue;
				}
				float t;
				if (radius <= 0f ? RayBox(origin, dir, b, out t) : SphereBox(origin, radius, dir, length, b, out t))
				{
					if (t <= length)
					{
						hits.Add(new RaycastHit { collider = box, point = b.ClosestPoint(origin + dir * t), distance = t });
					}
				}
			}
			// Stable, so equal distances keep the scene's order.
			return hits.OrderBy(h => h.distance).ToList();
		}

		// Slab test; t is where the ray enters the box.
		private static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t)
		{
			Vector3 lo = b.min, hi = b.max;
			double tNear = 0.0, tFar = double.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				if (Math.Abs(d[axis]) < 1e-9f)
				{
					if (o[axis] < lo[axis] || o[axis] > hi[axis])
					{
						t = 0f;
						return false;
					}
					continue;
				}
				double t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
				tNear = Math.Max(tNear, Math.Min(t1, t2));
				tFar = Math.Min(tFar, Math.Max(t1, t2));
			}
			t = (float)tNear;
			return tNear <= tFar;
		}

		// The distance from the sphere's centre to the box is convex along the sweep, so the closest
		// approach is found by ternary search and the first touch before it by bisection.
		private static bool SphereBox(Vector3 o, float r, Vector3 d, float length, Bounds b, out float t)
		{
			t = 0f;
			Vector3 ball = new Vector3(2f * r, 2f * r, 2f * r);
			Bounds reach = new Bounds(o, ball);
			reach.Encapsulate(new Bounds(o + d * length, ball));
			if (!reach.Intersects(b))
			{
				return false;
			}
			double lo = 0.0, hi = length;
			for (int i = 0; i < 200 && hi - lo > 1e-7; i++)
			{
				double m1 = lo + (hi - lo) / 3.0, m2 = hi - (hi - lo) / 3.0;
				if (Distance(o, d, m1, b) <= Distance(o, d, m2, b))
				{
					hi = m2;
				}
				else
				{
					lo = m1;
				}
			}
			double closest = (lo + hi) / 2.0;
			if (Distance(o, d, closest, b) > r)
			{
				return false;
			}
			double outside = 0.0, touching = closest;
			for (int i = 0; i < 64; i++)
			{
				double mid = (outside + touching) / 2.0;
				if (Distance(o, d, mid, b) > r)
				{
					outside = mid;
				}
				else
				{
					touching = mid;
				}
			}
			t = (float)touching;
			return true;
		}

		private static double Distance(Vector3 o, Vector3 d, double t, Bounds b)
		{
			Vector3 lo = b.min, hi = b.max;
			double sum = 0.0;
			for (int axis = 0; axis < 3; axis++)
			{
				double p = o[axis] + d[axis] * t;
				double gap = p < lo[axis] ? lo[axis] - p : p > hi[axis] ? p - hi[axis] : 0.0;
				sum += gap * gap;
			}
			return Math.Sqrt(sum);
		}
	}
}
