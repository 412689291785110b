// Stand-in for the Unity engine's vector, rotation and colour types; the arithmetic is System.Numerics'.
using System;
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float inf_x, float inf_y, float inf_z)
		{
			x = inf_x;
			y = inf_y;
			z = inf_z;
		}

		public static Vector3 up => new Vector3 (0f, 1f, 0f);
		public float magnitude => ((N.Vector3)this).Length ();

		public static Vector3 operator + (Vector3 inv_a, Vector3 inv_b) => N.Vector3.Add (inv_a, inv_b);
		public static Vector3 operator - (Vector3 inv_a, Vector3 inv_b) => N.Vector3.Subtract (inv_a, inv_b);
		public static Vector3 operator * (float inf_scale, Vector3 inv_v) => N.Vector3.Multiply (inf_scale, inv_v);

		public static implicit operator N.Vector3 (Vector3 inv_v) => new N.Vector3 (inv_v.x, inv_v.y, inv_v.z);
		public static implicit operator Vector3 (N.Vector3 inv_v) => new Vector3 (inv_v.X, inv_v.Y, inv_v.Z);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float inf_x, float inf_y, float inf_z, float inf_w)
		{
			x = inf_x;
			y = inf_y;
			z = inf_z;
			w = inf_w;
		}

		public static Quaternion identity => new Quaternion (0f, 0f, 0f, 1f);

		public static Quaternion operator * (Quaternion inq_a, Quaternion inq_b) => N.Quaternion.Multiply (inq_a, inq_b);
		public static Vector3 operator * (Quaternion inq_rot, Vector3 inv_v) => N.Vector3.Transform (inv_v, inq_rot);

		public static Quaternion Inverse (Quaternion inq_rot) => N.Quaternion.Inverse (inq_rot);

		public static Quaternion AngleAxis (float inf_angle, Vector3 inv_axis)
		{
			return N.Quaternion.CreateFromAxisAngle (N.Vector3.Normalize (inv_axis), inf_angle * Mathf.Deg2Rad);
		}

		// Forward becomes +z and up +y, as in the engine.
		public static Quaternion LookRotation (Vector3 inv_forward, Vector3 inv_up)
		{
			// A zero forward, or one parallel to up, gives NaN components here, while Unity
			// returns the identity rotation in both cases.
			N.Vector3 av_z = N.Vector3.Normalize (inv_forward);
			N.Vector3 av_x = N.Vector3.Normalize (N.Vector3.Cross (inv_up, av_z));
			N.Vector3 av_y = N.Vector3.Cross (av_z, av_x);
			return N.Quaternion.CreateFromRotationMatrix (new N.Matrix4x4 (
				av_x.X, av_x.Y, av_x.Z, 0f, av_y.X, av_y.Y, av_y.Z, 0f, av_z.X, av_z.Y, av_z.Z, 0f, 0f, 0f, 0f, 1f));
		}

		// The zero quaternion becomes no rotation.
		internal Quaternion Normalized () => ((N.Quaternion)this).Length () == 0f ? identity : N.Quaternion.Normalize (this);

		public static implicit operator N.Quaternion (Quaternion inq_rot) => new N.Quaternion (inq_rot.x, inq_rot.y, inq_rot.z, inq_rot.w);
		public static implicit operator Quaternion (N.Quaternion inq_rot) => new Quaternion (inq_rot.X, inq_rot.Y, inq_rot.Z, inq_rot.W);
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)Math.PI / 180f;

		public static float Pow (float inf_f, float inf_p) => (float)Math.Pow (inf_f, inf_p);
		public static float Cos (float inf_f) => (float)Math.Cos (inf_f);
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float inf_r, float inf_g, float inf_b)
		{
			r = inf_r;
			g = inf_g;
			b = inf_b;
			a = 1f;
		}
	}
}
