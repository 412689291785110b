// Stand-in for the Unity engine's objects, components and transforms: the engine itself is not here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		/// <summary>
		/// This is only a null test; in Unity the conversion also gives false for an object that
		/// has been destroyed.
		/// </summary>
		public static implicit operator bool (Object inc_object) => inc_object != null;
	}

	public class GameObject: Object
	{
		internal static readonly List<GameObject> all = new List<GameObject> ();	// Physics searches these
		readonly List<Component> _m_cComponent_s = new List<Component> ();

		public int layer { get; set; }
		public Transform transform { get; }

		public GameObject (string ins_name)
		{
			name = ins_name;
			transform = AddComponent<Transform> ();
			all.Add (this);
		}

		public T AddComponent<T> () where T: Component, new()
		{
			T lc_component = new T { gameObject = this };
			_m_cComponent_s.Add (lc_component);
			return lc_component;
		}

		public T GetComponent<T> () => _m_cComponent_s.OfType<T> ().FirstOrDefault ();
	}

	public class Component: Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class MonoBehaviour: Component
	{
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField: Attribute
	{
	}

	/// <summary>
	/// Pose relative to the parent; the world pose follows the parent's, so children move with it.
	/// </summary>
	public class Transform: Component
	{
		Transform _m_cParent;
		readonly List<Transform> _m_cChild_s = new List<Transform> ();
		Quaternion _m_qLocal_Rotation = Quaternion.identity;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation {
			get => _m_qLocal_Rotation;
			set => _m_qLocal_Rotation = value.Normalized ();
		}

		public Vector3 position {
			get => _m_cParent ? _m_cParent.position + _m_cParent.rotation * localPosition : localPosition;
			set => localPosition = _m_cParent ? Quaternion.Inverse (_m_cParent.rotation) * (value - _m_cParent.position) : value;
		}
		public Quaternion rotation {
			get => _m_cParent ? _m_cParent.rotation * localRotation : localRotation;
			set => localRotation = _m_cParent ? Quaternion.Inverse (_m_cParent.rotation) * value : value;
		}

		public Vector3 forward => rotation * new Vector3 (0f, 0f, 1f);
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * new Vector3 (1f, 0f, 0f);

		public int childCount => _m_cChild_s.Count;
		public Transform GetChild (int ini_index) => _m_cChild_s [ini_index];

		// The world pose stays as it was.
		public void SetParent (Transform inc_parent)
		{
			Vector3 av_pos = position;
			Quaternion aq_rot = rotation;
			_m_cParent?._m_cChild_s.Remove (this);
			_m_cParent = inc_parent;
			inc_parent?._m_cChild_s.Add (this);
			position = av_pos;
			rotation = aq_rot;
		}

		public void LookAt (Vector3 inv_target, Vector3 inv_up)
		{
			rotation = Quaternion.LookRotation (inv_target - position, inv_up);
		}
	}
}
