// Stand-in for the Unity engine's physics: bodies and wheels hold their values with no simulation,
// and Physics.Raycast tests rays against the triangles of mesh colliders.
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
	public class Rigidbody: Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 centerOfMass { get; set; }
	}

	public class Collider: Component
	{
	}

	public class WheelCollider: Collider
	{
		public float steerAngle { get; set; }
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }

		// The wheel's transform, turned by steerAngle about its up axis.
		public void GetWorldPose (out Vector3 outv_pos, out Quaternion outq_rot)
		{
			outv_pos = transform.position;
			outq_rot = transform.rotation * Quaternion.AngleAxis (steerAngle, Vector3.up);
		}
	}

	public class MeshCollider: Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	public class MeshRenderer: Component
	{
		public Material[] materials { get; set; }
	}

	public class Material: Object
	{
	}

	public class Mesh: Object
	{
		readonly List<int[]> _m_iSubmesh_s = new List<int[]> ();

		public Vector3[] vertices { get; set; }
		public int subMeshCount => _m_iSubmesh_s.Count;
		public int[] triangles => _m_iSubmesh_s.SelectMany (ali_triangle => ali_triangle).ToArray ();

		public int[] GetTriangles (int ini_submesh) => _m_iSubmesh_s [ini_submesh];

		public void SetTriangles (int[] ini_triangle_s, int ini_submesh)
		{
			while (_m_iSubmesh_s.Count <= ini_submesh) {
				_m_iSubmesh_s.Add (new int[0]);
			}
			_m_iSubmesh_s [ini_submesh] = ini_triangle_s;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray (Vector3 inv_origin, Vector3 inv_direction)
		{
			origin = inv_origin;
			direction = inv_direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public int triangleIndex;	// index in mesh.triangles / 3
	}

	public class Collision
	{
		public Vector3 impulse { get; set; }
		public GameObject gameObject { get; set; }
	}

	public static class Physics
	{
		/// <summary>
		/// Finds the nearest triangle, within maxDistance, of any mesh collider on a layer in layerMask,
		/// with the mesh placed by its object's transform.
		/// </summary>
		public static bool Raycast (Ray int_ray, out RaycastHit outt_hit, float maxDistance, int layerMask)
		{
			outt_hit = default;
			N.Vector3 av_dir = N.Vector3.Normalize (int_ray.direction);
			foreach (GameObject lc_go in GameObject.all) {
				MeshCollider lc_collider = lc_go.GetComponent<MeshCollider> ();
				if (!lc_collider || !lc_collider.sharedMesh || (layerMask & (1 << lc_go.layer)) == 0) {
					continue;
				}
				int[] ali_triangle = lc_collider.sharedMesh.triangles;
				N.Vector3[] av_vertex = lc_collider.sharedMesh.vertices.Select (
					av_v => (N.Vector3)(lc_go.transform.position + lc_go.transform.rotation * av_v)).ToArray ();
				for (int i = 0; i < ali_triangle.Length / 3; i++) {
					float lf_distance = _Distance (int_ray.origin, av_dir, av_vertex [ali_triangle [3 * i]],
						av_vertex [ali_triangle [3 * i + 1]], av_vertex [ali_triangle [3 * i + 2]]);
					if (lf_distance >= 0f && lf_distance <= maxDistance) {
						maxDistance = lf_distance;
						outt_hit = new RaycastHit { collider = lc_collider, triangleIndex = i };
					}
				}
			}
			return outt_hit.collider;
		}

		// Möller–Trumbore: how far along the ray it meets the triangle, or -1 when it misses.
		static float _Distance (N.Vector3 inv_origin, N.Vector3 inv_dir, N.Vector3 inv_a, N.Vector3 inv_b, N.Vector3 inv_c)
		{
			N.Vector3 av_edge_1 = inv_b - inv_a;
			N.Vector3 av_edge_2 = inv_c - inv_a;
			N.Vector3 av_p = N.Vector3.Cross (inv_dir, av_edge_2);
			float lf_det = N.Vector3.Dot (av_edge_1, av_p);
			if (Math.Abs (lf_det) < 1e-7f) {
				return -1f;
			}
			N.Vector3 av_s = inv_origin - inv_a;
			float lf_u = N.Vector3.Dot (av_s, av_p) / lf_det;
			N.Vector3 av_q = N.Vector3.Cross (av_s, av_edge_1);
			float lf_v = N.Vector3.Dot (inv_dir, av_q) / lf_det;
			if (lf_u < 0f || lf_v < 0f || lf_u + lf_v > 1f) {
				return -1f;
			}
			return N.Vector3.Dot (av_edge_2, av_q) / lf_det;
		}
	}
}
