/*
 * Places this object as a camera around an assigned car body every frame, using one of four
 * framings picked by holding keys 1 to 4. The chosen mode persists between frames. Each mode
 * derives a position and a look target from the body's position and its forward or right axis,
 * then orients using the body's up vector, so the view rolls with the car.
 */
using UnityEngine;

namespace renvivo
{
	public class CAWFFB_CarCamera: MonoBehaviour
	{
		[SerializeField]
		public GameObject _m_cBody;
		CCE_MODE _m_iMode = CCE_MODE.NEAR;

		public enum CCE_MODE
		{
			INSIDE,
			NEAR,
			FAR,
			SIDE,
		}

		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
			// カメラ位置を切り替え
			if (Input.GetKey (KeyCode.Alpha1)) {
				_m_iMode = CCE_MODE.INSIDE;
			} else if (Input.GetKey (KeyCode.Alpha2)) {
				_m_iMode = CCE_MODE.NEAR;
			} else if (Input.GetKey (KeyCode.Alpha3)) {
				_m_iMode = CCE_MODE.FAR;
			} else if (Input.GetKey (KeyCode.Alpha4)) {
				_m_iMode = CCE_MODE.SIDE;
			}
	
			// Keys still change the mode when no body is assigned; only the repositioning is
			// skipped.
			if (!_m_cBody) {
				return;
			}

			if (_m_iMode == CCE_MODE.INSIDE) {
				// 車内からのカメラ
				Vector3 av_pos = _m_cBody.transform.position;
				av_pos.y += 1.5f;
				av_pos += 0.55f * _m_cBody.transform.forward;
				Vector3 av_look = av_pos + _m_cBody.transform.forward;

				Vector3 av_up = _m_cBody.transform.up;

				transform.localPosition = av_pos;
				transform.LookAt (av_look, av_up);

			} else if (_m_iMode == CCE_MODE.NEAR) {
				// 車の後を追跡するカメラ
				Vector3 av_pos = _m_cBody.transform.position;
				// The target lies 5 units ahead while the camera sits 5 behind and 2.5 up, so the
				// view line spans 10 units along the car's heading.
				Vector3 av_look = av_pos + 5f * _m_cBody.transform.forward;

				Vector3 av_up = _m_cBody.transform.up;

				av_pos.y += 2.5f;
				av_pos -= 5f * _m_cBody.transform.forward;

				transform.localPosition = av_pos;
				transform.LookAt (av_look, av_up);

			} else if (_m_iMode == CCE_MODE.FAR) {
				// 車の後を追跡するカメラ
				Vector3 av_pos = _m_cBody.transform.position;
				Vector3 av_look = av_pos + 5f * _m_cBody.transform.forward;
				Vector3 av_up = _m_cBody.transform.up;

				av_pos.y += 10.0f;
				av_pos -= 10f * _m_cBody.transform.forward;

				transform.localPosition = av_pos;
				transform.LookAt (av_look, av_up);

			} else if (_m_iMode == CCE_MODE.SIDE) {
				// 横からのカメラ
				Vector3 av_pos = _m_cBody.transform.position + 2f * _m_cBody.transform.forward;
				Vector3 av_look = _m_cBody.transform.position + 2f * _m_cBody.transform.forward;
				Vector3 av_up = _m_cBody.transform.up;

				av_pos.y += 5.0f;
				av_pos += 5f * _m_cBody.transform.right;

				transform.localPosition = av_pos;
				transform.LookAt (av_look, av_up);
			}
		}

	}
}
