/*
 * Works as a test panel for the native force-feedback library: it opens the device at start, shows
 * whether creation succeeded along with the instance name, then lets number keys switch vibration,
 * torque and viscosity on or off and set their strengths. The held modifier picks the effect:
 * Control for torque, Shift for viscosity, none for vibration, with Control checked first. Each
 * press sends the new value straight to the device. Every frame the three UI texts show the stored
 * settings, white when active and grey when off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

namespace renvivo
{
	public class CAWFFB_Input: MonoBehaviour
	{
		[SerializeField]
		private Text	_m_cT_Create;			// テキスト：作成
		[SerializeField]
		private Text	_m_cT_Vibration;		// テキスト：振動
		[SerializeField]
		private Text	_m_cT_Torque;			// テキスト：トルク
		[SerializeField]
		private Text	_m_cT_Viscosity;		// テキスト：粘性

		// FFB出力制御
		private bool	_m_bVibration_Active = false;				// 振動アクティブ
		private bool	_m_bTorque_Active = false;					// トルクアクティブ
		private bool	_m_bViscosity_Active = false;				// 粘性アクティブ
		private float	_m_fVibration_Power = 0f;					// 振動の力
		private float	_m_fVibration_Freq = 0.2f;					// 振動の周波数
		private float	_m_fTorque_Power = 0.5f;					// トルクの力
		private float	_m_fTorque_Angle = 0f;						// トルクの角度
		private float	_m_fViscosity_Power = 0f;					// 粘性の力

		[DllImport ("AWForceFeedBack", CharSet = CharSet.Unicode)]
		private static extern bool AWFFB_Create(string ins_name);
		[DllImport ("AWForceFeedBack", CharSet = CharSet.Unicode)]
		private static extern bool AWFFB_Delete();
		[DllImport ("AWForceFeedBack", CharSet = CharSet.Unicode)]
		private static extern bool AWFFB_SetVibration(float inf_power, float inf_freq);
		[DllImport ("AWForceFeedBack", CharSet = CharSet.Unicode)]
		private static extern bool AWFFB_SetTorque(float inf_power, float inf_angle);
		[DllImport ("AWForceFeedBack", CharSet = CharSet.Unicode)]
		private static extern bool AWFFB_SetViscosity(float inf_power);
		[DllImport ("AWForceFeedBack", CharSet = CharSet.Unicode)]
		private static extern System.IntPtr AWFFB_GetInstanceName();
		[DllImport ("AWForceFeedBack", CharSet = CharSet.Unicode)]
		private static extern System.IntPtr AWFFB_GetProductName();

		// Use this for initialization
		void Start ()
		{
			// 解像度の変更
			float	lf_height = 0.8f * Screen.currentResolution.height;
			Screen.SetResolution ((int)(1920.0f*lf_height/1080.0f), (int)lf_height, false);

			// VSyncは使わずに固定
			Application.targetFrameRate = 60;

			// AWFFB作成
			bool	lb_create = AWFFB_Create(null);
			// The library returns a pointer to a UTF-16 string, which PtrToStringUni copies into a
			// managed string.
			string	ls_inst_name = Marshal.PtrToStringUni(AWFFB_GetInstanceName());
			_m_cT_Create.text = "AWFFB Create: " + lb_create.ToString() + "  InstName:" + ls_inst_name;
		}
	
		// Update is called once per frame
		void Update ()
		{
			if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) {
				// トルクを変更
				if (Input.GetKeyDown (KeyCode.Alpha0)) {
					_m_bTorque_Active = false;
					_m_fTorque_Angle = 0f;
					AWFFB_SetTorque (0f, 0f);
				} else {
					for (int i = 0; i < 9; i++) {
						// Alpha1 + i walks the consecutive digit key codes 1 to 9.
						if (Input.GetKeyDown (KeyCode.Alpha1 + i)) {
							_m_bTorque_Active = true;
							// The angle steps by 0.25 from -1: key 1 gives -1.0, key 5 gives 0.0,
							// key 9 gives 1.0.
							_m_fTorque_Angle = -1.0f + 0.25f * i;
							AWFFB_SetTorque (_m_fTorque_Power, _m_fTorque_Angle);
						}
					}
				}

				// トルクの量を変更
				for (int i = 0; i < 10; i++) {
					if (Input.GetKeyDown (KeyCode.Keypad0 + i)) {
						// Keypad 0 to 9 give 0.0 to 0.9; while torque is off the value is only
						// stored and is sent when torque is next switched on.
						_m_fTorque_Power = 0.1f * i;
						if (_m_bTorque_Active) {
							AWFFB_SetTorque (_m_fTorque_Power, _m_fTorque_Angle);
						}
					}
				}
			} else if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) {
				// 粘性を変更
				if (Input.GetKeyDown (KeyCode.Alpha0)) {
					_m_bViscosity_Active = false;
					_m_fViscosity_Power = 0f;
					AWFFB_SetViscosity (0f);
				} else {
					for (int i = 0; i < 9; i++) {
						if (Input.GetKeyDown (KeyCode.Alpha1 + i)) {
							_m_bViscosity_Active = true;
							// Keys 1 to 9 give viscosity 0.1 to 0.9, while Shift+0 turns it off
							// and zeroes the stored power.
							_m_fViscosity_Power = 0.1f * (i + 1);
							AWFFB_SetViscosity (_m_fViscosity_Power);
						}
					}
				}
			} else {
				// 振動を変更
				if (Input.GetKeyDown (KeyCode.Alpha0)) {
					_m_bVibration_Active = false;
					_m_fVibration_Power = 0f;
					AWFFB_SetVibration (0f, 0f);
				} else {
					for (int i = 0; i < 9; i++) {
						if (Input.GetKeyDown (KeyCode.Alpha1 + i)) {
							_m_bVibration_Active = true;
							_m_fVibration_Power = 0.1f * (i + 1);
							// Sends the stored frequency, 0.2 until a keypad key changes it.
							AWFFB_SetVibration (_m_fVibration_Power, _m_fVibration_Freq);
						}
					}
				}

				// 振動振動数を変更
				for (int i = 0; i < 10; i++) {
					if (Input.GetKeyDown (KeyCode.Keypad0 + i)) {
						// Keypad 0 to 9 set the frequency 0.0 to 0.9, resent at once only while
						// vibration is active.
						_m_fVibration_Freq = 0.1f * i;
						if (_m_bVibration_Active) {
							AWFFB_SetVibration (_m_fVibration_Power, _m_fVibration_Freq);
						}
					}
				}

			}

			// 表示
			if (_m_bVibration_Active) {
				_m_cT_Vibration.color = new Color (1, 1, 1);
			} else {
				_m_cT_Vibration.color = new Color (0.5f, 0.5f, 0.5f);
			}
			_m_cT_Vibration.text = "Active: " + _m_bVibration_Active.ToString() + "    Power: " + _m_fVibration_Power.ToString("0.00") + "    Freq : " + _m_fVibration_Freq.ToString("0.00");

			if (_m_bTorque_Active) {
				_m_cT_Torque.color = new Color (1, 1, 1);
			} else {
				_m_cT_Torque.color = new Color (0.5f, 0.5f, 0.5f);
			}
			_m_cT_Torque.text = "Active: " + _m_bTorque_Active.ToString() + "    Angle: " + _m_fTorque_Angle.ToString("0.00") + "    Power: " + _m_fTorque_Power.ToString("0.00");

			if (_m_bViscosity_Active) {
				_m_cT_Viscosity.color = new Color (1, 1, 1);
			} else {
				_m_cT_Viscosity.color = new Color (0.5f, 0.5f, 0.5f);
			}
			_m_cT_Viscosity.text = "Active: " + _m_bViscosity_Active.ToString() + "    Power: " + _m_fViscosity_Power.ToString("0.00");
		}

		// アプリ終了時
		private void OnApplicationQuit ()
		{
			// Releases the native device when the application quits.
			AWFFB_Delete();
		}
	}
}
