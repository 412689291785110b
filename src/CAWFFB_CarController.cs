/*
 * Drives a car built from wheel colliders using the keyboard or, when the native force-feedback
 * device opened, its wheel and pedal axes, and turns the car's state into force-feedback outputs.
 * FixedUpdate converts input into steer angle, motor torque and brake torque for each wheel pair,
 * then moves the visual tires to the collider poses. Update computes speed, raycasts under each
 * tire to find the ground material, and derives torque, viscosity and vibration from them. It
 * sends these to the device only when creation succeeded, but always shows them in UI texts.
 * OnCollisionEnter records impacts that Update turns into a fading vibration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

namespace renvivo
{
	public class CAWFFB_CarController: MonoBehaviour
	{
		/// <summary>
		/// One axle's pair of wheel colliders; bAccel marks a driven pair and also decides the
		/// pair's share of brake torque, bSteer marks a steered pair.
		/// </summary>
		[System.Serializable]
		public struct AWFFBT_WHEEL_INFO
		{
			public WheelCollider	cWheel_Left;	// 左側のウィールコライダー
			public WheelCollider	cWheel_Right;	// 右側のウィールコライダー

			public bool				bAccel;			// 加速
			public bool				bSteer;			// ステア（ハンドル)
		}
		[SerializeField]
		private List<AWFFBT_WHEEL_INFO>	_m_tWheel_Info_s;		//	ウィールコライダー

		[SerializeField]
		private float	_m_fAccel_Torque_Max = 4000f;			// 最大アクセルトルク
		[SerializeField]
		private float	_m_fBrake_Torque_Max = 1000f;			// 最大ブレーキトルク
		[SerializeField]
		private float	_m_fSteer_Angle_Max = 40f;				// ハンドル最大角度

		[SerializeField]
		private GameObject[]	_m_cGo_Tire_s;					// タイヤゲームオブジェクト

		/// <summary>
		/// Reference materials in _E_MATERIAL order (index 0 road, 1 grass, 2 sand); the ground
		/// found under each tire is matched against them by name.
		/// </summary>
		[SerializeField]
		private Material[]		_m_cMaterial_s;					// マテリアル
		[SerializeField]
		private Text			_m_cT_Speed;					// テキスト:速度

		private int				_m_iLayer = -1;					// タイヤのレイヤー

		// タイヤ表示文字列
		private string[]		_m_cTire_Text_s = {	"Tire FL: ", "Tire FR: ","Tire RL: ","Tire RR: "};

		[SerializeField]
		private Text[]			_m_cT_Material_s;				// タイヤ文字列

		[SerializeField]
		private Text			_m_cT_WallForce;				// テキスト:壁の方向
		[SerializeField]
		private Text			_m_cT_Torque;					// テキスト:トルク
		[SerializeField]
		private Text			_m_cT_Viscosity;				// テキスト:粘性
		[SerializeField]
		private Text			_m_cT_Vibration;				// テキスト:振動


		private enum _E_MATERIAL
		{
			ROAD = 0,
			GRASS,
			SAND,
			COUNT
		}

		private Rigidbody		_m_cRb_Car;						// RigidBody
		private int				_m_iVibration;					// 振動タイプ
		private Material[]		_m_cM_Tire_s = new Material[(int)_E_TIRE.COUNT];	// タイヤに乗っているもののマテリアル

		private enum _E_TIRE
		{
			FRONT_LEFT	= 0,
			FRONT_RIGHT,
			REAR_LEFT,
			REAR_RIGHT,
			COUNT
		}

		/// <summary>
		/// Set when AWFFB_Create succeeds; the outputs and wheel axes are used only then, so the car
		/// drives from the keys alone without a device.
		/// </summary>
		private bool			_m_bAWFFB_Create = false;		// FFBの作成フラグ
		private bool			_m_bAutoCenter_Off;				// オートセンターをオフ

		float					_m_fCar_Speed = 0f;				// 車の速度

		// 力覚出力値
		float					_m_fTorque = 0f;				// トルク
		float					_m_fViscosity = 0f;				// 粘性
		float					_m_fVibration_Power = 0f;		// 振動パワー
		float					_m_fVibration_Freq = 0f;		// 振動周波数
		float					_m_fWall_Vibration = 0f;		// 壁の衝撃による力
		float					_m_fWall_Power = 0;				// 壁の衝撃力
		float					_m_fWall_Time = 0;				// 壁にあだったあとの経過時間

		/// <summary>
		/// Impulse magnitude at which the wall strength saturates to 1.
		/// </summary>
		float					_M_F_WALL_IMPULSE = 5000f;		// 壁のインパルスの最大
		float					_M_F_WALL_TIME = 1.5f;			// 壁の力の出る時間
		float					_M_F_WALL_POWER_MAX = 0.7f;		// 壁の力の最大値
		float					_M_F_WALL_FREQ = 0.15f;			// 壁の力の周波数

		[DllImport ("AWForceFeedBack")]
		private static extern bool AWFFB_Create(string ins_instance_name);
		[DllImport ("AWForceFeedBack")]
		private static extern bool AWFFB_Delete();
		[DllImport ("AWForceFeedBack")]
		private static extern bool AWFFB_SetVibration(float inf_power, float inf_freq);
		[DllImport ("AWForceFeedBack")]
		private static extern bool AWFFB_SetTorque(float inf_power, float inf_angle);
		[DllImport ("AWForceFeedBack")]
		private static extern bool AWFFB_SetViscosity(float inf_power);
		[DllImport ("AWForceFeedBack")]
		private static extern bool AWFFB_IsAutoCenterOff();

		// Use this for initialization
		void Start ()
		{
			// 解像度の変更
			float	lf_height = 0.8f * Screen.currentResolution.height;
			// Uses 80% of the monitor height with a 16:9 width in a window; e.g. height 1080 gives
			// 864 high and 1536 wide.
			Screen.SetResolution ((int)(1920.0f*lf_height/1080.0f), (int)lf_height, false);

			// VSyncは使わずに固定
			Application.targetFrameRate = 60;

			// 剛体
			_m_cRb_Car = GetComponent<Rigidbody> ();

			// 地面のレイヤー
			_m_iLayer = LayerMask.NameToLayer ("L_Map");


			// 重心を前側へ移動
			Vector3	av_pos	= GetComponent<Rigidbody> ().centerOfMass;
			// Moves the centre of mass 0.7 forward along local z and 0.4 lower along local y.
			av_pos.z += 0.7f;
			av_pos.y -= 0.4f;
			GetComponent<Rigidbody> ().centerOfMass = av_pos;

			// FFB作成
			_m_bAWFFB_Create = AWFFB_Create(null);
			if (_m_bAWFFB_Create) {
				// オートセンターオフ情報取得
				_m_bAutoCenter_Off = AWFFB_IsAutoCenterOff();
			}
		}
	
		// Update is called once per frame
		void Update ()
		{

			// 車の速度
			_m_fCar_Speed = _m_cRb_Car.velocity.magnitude * 3.6f;
			// Velocity in m/s times 3.6 gives km/h.
			_m_cT_Speed.text = "Speed: "  + _m_fCar_Speed.ToString("000") + " km/h  AutoCenter_Off:" + _m_bAutoCenter_Off.ToString();

			// タイヤの下のマテリアルを取得
			_m_iVibration = (int)_E_MATERIAL.ROAD;
			// Starts at ROAD each frame, and the highest matched index across the four tires wins,
			// so one tire on sand gives sand vibration even if the rest are on road.
			for (int i = 0; i < (int)_E_TIRE.COUNT; i++) {
				Vector3	av_pos = _m_cGo_Tire_s[i].transform.position;
				_m_cM_Tire_s [i] = _Material_Get_f_Ray (av_pos, new Vector3 (0f, -1f, 0f), 10f, _m_iLayer);

				if (_m_cM_Tire_s [i]) {
					for (int j = 0; j < (int)_E_MATERIAL.COUNT; j++) {
						// Containment, not equality: a ground material whose name merely contains
						// the reference name counts as a match.
						if (_m_cM_Tire_s [i].name.IndexOf (_m_cMaterial_s [j].name) >= 0) {
							if (j > _m_iVibration) {
								_m_iVibration = j;
							}
						}
					}
						
					_m_cT_Material_s [i].text = _m_cTire_Text_s [i] + _m_cM_Tire_s [i].name;
				} else {
					_m_cT_Material_s [i].text = _m_cTire_Text_s [i];
				}
			}

			if (Input.GetKeyDown (KeyCode.Return)) {
				transform.localPosition = new Vector3 (0f, 0.5f, 0f);
				transform.localRotation = new Quaternion (0f, 0f, 0f, 0f);
			}


			// 車の速度に応じてのトルク
			float	lf_speed = _m_fCar_Speed;
			if (lf_speed > 40f) {
				lf_speed = 40;
			}
			// Torque rises steeply at low speed and saturates at 40 km/h; e.g. 20 km/h gives
			// 0.5^0.4 ≈ 0.758, so torque ≈ 0.303, and 40 km/h or more gives 0.4.
			float	lf_rate = lf_speed / 40f;		// 0.0 ～　1.0
			lf_rate = Mathf.Pow (lf_rate, 0.4f);
			_m_fTorque = 0.4f * lf_rate;
			_m_cT_Torque.text = "Torque:" + _m_fTorque.ToString ("0.000");
			if (_m_bAWFFB_Create) {
				AWFFB_SetTorque(_m_fTorque, 0f);
			}

			// 車の速度に応じての粘性
			lf_speed = _m_fCar_Speed;
			if (lf_speed > 5f) {
				lf_speed = 5f;
			}
			// Viscosity falls linearly from 0.6 at standstill to 0 at 5 km/h and above; e.g. 2.5
			// km/h gives 0.3.
			_m_fViscosity = 0.6f * (5f - lf_speed) / 5f;
			_m_cT_Viscosity.text = "Viscosity:" + _m_fViscosity.ToString ("0.000");
			if (_m_bAWFFB_Create) {
				AWFFB_SetViscosity(_m_fViscosity);
			}

			// 壁にあたったときの振動力の解消
			float	lf_time = Time.time - _m_fWall_Time;
			if (lf_time > _M_F_WALL_TIME) {
				_m_fWall_Power = 0f;
				_m_fWall_Vibration = 0f;
			} else {
				float	lf_rate_1 = _m_fWall_Power / _M_F_WALL_IMPULSE;
				if (lf_rate_1 > 1f) {
					lf_rate_1 = 1f;
				}
				// A quarter cosine falls from 1 at impact to 0 after _M_F_WALL_TIME; e.g. impulse
				// 2500 seen 0.75 s later gives 0.5 × cos 45° ≈ 0.354.
				float	lf_rate_2 = Mathf.Cos (90f*lf_time / _M_F_WALL_TIME*Mathf.Deg2Rad);
				_m_fWall_Vibration = lf_rate_1 * lf_rate_2;
			}

			// 車の速度に応じての振動
			if (_m_fWall_Vibration > 0.01) {
				_m_fVibration_Power = _m_fWall_Vibration * _M_F_WALL_POWER_MAX;
				_m_fVibration_Freq = _M_F_WALL_FREQ;
			} else {
				lf_speed = _m_fCar_Speed;
				if (lf_speed > 50f) {
					lf_speed = 50f;
				}
				// Ground vibration scales with speed up to 50 km/h; road gives none.
				lf_speed /= 50.0f;
				// E.g. 25 km/h on sand gives power 0.5 × 0.5 = 0.25 at frequency 0.1.
				switch (_m_iVibration) {
					case (int)_E_MATERIAL.ROAD:
						_m_fVibration_Power = 0f;
						_m_fVibration_Freq = 0f;
						break;
					case (int)_E_MATERIAL.GRASS:
						_m_fVibration_Power = 0.3f * lf_speed;
						_m_fVibration_Freq = 0.05f;
						break;
					case (int)_E_MATERIAL.SAND:
						_m_fVibration_Power = 0.5f * lf_speed;
						_m_fVibration_Freq = 0.1f;
						break;
				}
			}
			_m_cT_Vibration.text = "Vibration: Power:" + _m_fVibration_Power.ToString ("0.000") + "  Freq:" + _m_fVibration_Freq.ToString ("0.000");
			if (_m_bAWFFB_Create) {
				AWFFB_SetVibration(_m_fVibration_Power, _m_fVibration_Freq);
			}
		}

		// 固定フレーム更新
		void FixedUpdate ()
		{

			// ハンドル
			float	lf_steer = 0f;
			// アナログスティック
			if (_m_bAWFFB_Create) {
				// Axes are read only with a device; a held arrow key then overrides the axis
				// value.
				lf_steer = Input.GetAxis ("Axis1");
			}

			// キーボード
			if (Input.GetKey (KeyCode.LeftArrow)) {
				lf_steer = -1.0f;
			} else if (Input.GetKey (KeyCode.RightArrow)) {
				lf_steer = 1.0f;
			}
			lf_steer = _m_fSteer_Angle_Max * lf_steer;

			// アクセル
			float	lf_accel = 0f;
			// アナログスティック
			if (_m_bAWFFB_Create) {
				// Maps the pedal axis from -1..1 to 1..0, so a reading of -1 is full throttle; the
				// down arrow gives -1, a negative motor torque that drives backwards.
				lf_accel = (-Input.GetAxis ("Axis3") + 1.0f) / 2.0f;
			}

			// キーボード
			if (Input.GetKey (KeyCode.UpArrow)) {
				lf_accel = 1f;
			} else if (Input.GetKey (KeyCode.DownArrow)) {
				lf_accel = -1;
			}
			lf_accel = _m_fAccel_Torque_Max * lf_accel;

			// ブレーキ
			float	lf_brake = 0f;
			// アナログスティック
			if (_m_bAWFFB_Create) {
				lf_brake = (-Input.GetAxis ("Axis4") + 1.0f) / 2.0f;
			}

			// キーボード
			if (Input.GetKey (KeyCode.Space)) {
				lf_brake = 1f;
			}
			lf_brake = _m_fBrake_Torque_Max * lf_brake;

			// foreach copies the struct, but its wheel colliders are references, so the
			// assignments reach the real colliders.
			foreach (AWFFBT_WHEEL_INFO	lt_wheel in _m_tWheel_Info_s) {
				// ハンドル
				if (lt_wheel.bSteer) {
					lt_wheel.cWheel_Left.steerAngle = lf_steer;
					lt_wheel.cWheel_Right.steerAngle = lf_steer;
				}

				// アクセル
				if (lt_wheel.bAccel) {
					lt_wheel.cWheel_Left.motorTorque = lf_accel;
					lt_wheel.cWheel_Right.motorTorque = lf_accel;
				}

				// ブレーキ
				float	lf_pair_brake;
				// Driven pairs receive 60% of the brake torque and other pairs 40%.
				if (lt_wheel.bAccel) {
					lf_pair_brake = lf_brake * 0.6f;
				} else {
					lf_pair_brake = lf_brake * 0.4f;
				}
				lt_wheel.cWheel_Left.brakeTorque = lf_pair_brake;
				lt_wheel.cWheel_Right.brakeTorque = lf_pair_brake;


				// タイヤ位置を移動
				_WheelObj_Set_Pos (lt_wheel.cWheel_Left);
				_WheelObj_Set_Pos (lt_wheel.cWheel_Right);
			}

		}

		// コリジョンに衝突したとき
		void OnCollisionEnter (Collision inc_col)
		{
			// A new impact replaces the current one only if its impulse exceeds what the fading
			// vibration still stands for in impulse units; e.g. at vibration 0.354 it must exceed
			// 1770.
			if (inc_col.impulse.magnitude > _m_fWall_Vibration * _M_F_WALL_IMPULSE) {
				_m_fWall_Power = inc_col.impulse.magnitude;
				_m_fWall_Time = Time.time;
				_m_cT_WallForce.text = "Name:" + inc_col.gameObject.name + "  Force:" + _m_fWall_Power.ToString ();
			}
		}


		/*!
		 * ウィールコライダー位置更新
		 * \param[in]	inc_collider	ウィールコライダー
		 */
		void _WheelObj_Set_Pos (WheelCollider inc_collider)
		{
			// The visual tire is taken to be the collider's first child; colliders without
			// children are left alone.
			if (inc_collider.transform.childCount == 0) {
				return;
			}
			// 表示モデルの座標と回転を計算に合わせます
			Transform	lc_wheel = inc_collider.transform.GetChild(0);
			Vector3		av_pos;
			Quaternion	aq_rot;
			inc_collider.GetWorldPose (out av_pos, out aq_rot);
			lc_wheel.position = av_pos;
			lc_wheel.rotation = aq_rot;
		}

		/*!
	 * マテリアルを返す
	 * \param[in]	inv_pos			検索開始の座標
	 * \param[in]	inv_dir			検索方向
	 * \param[in]	inf_distance	検索する距離
	 * \param[in]	ini_layer_id	検索するレイヤーID
	 * \return	引数の情報にあたるマテリアル
	 */
		Material  _Material_Get_f_Ray (Vector3 inv_pos, Vector3 inv_dir, float inf_distance, int ini_layer_id)
		{
			RaycastHit	lt_hit;
			int			li_layer = 1 << ini_layer_id;

			// レイを求めて取得する
			if (Physics.Raycast (new Ray (inv_pos, inv_dir), out lt_hit, inf_distance, li_layer)) {
				int			li_submesh = -1;
				// Only a MeshCollider yields a mesh and triangle index here; any other collider gives no material.
				MeshCollider	lc_mesh_collider = lt_hit.collider as MeshCollider;
				Mesh		lc_mesh = lc_mesh_collider ? lc_mesh_collider.sharedMesh : null;
				if (lc_mesh) {
					int		li_triangle = lt_hit.triangleIndex;
					if (li_triangle >= 0) {

						// Vertex indices of the hit triangle in the whole mesh; each submesh's
						// triangle list is searched for the same triple in the same order, and the
						// matching submesh index selects the renderer material in that slot.
						int		li_point_1 = lc_mesh.triangles [3 * li_triangle + 0];
						int		li_point_2 = lc_mesh.triangles [3 * li_triangle + 1];
						int		li_point_3 = lc_mesh.triangles [3 * li_triangle + 2];

						for (int j = 0; j < lc_mesh.subMeshCount; j++) {
							int[]	ali_triangle = lc_mesh.GetTriangles (j);
							for (int i = 0; i < (ali_triangle.Length / 3); i++) {
								if ((ali_triangle [3 * i + 0] == li_point_1) &&
								    (ali_triangle [3 * i + 1] == li_point_2) &&
								    (ali_triangle [3 * i + 2] == li_point_3)) {
									li_submesh = j;	// ここにヒットしました
									break;	// ここでループ終了
								}
							}
							if (li_submesh != -1) {
								break;
							}
						}
						if (li_submesh != -1) {
							return	lt_hit.collider.GetComponent<MeshRenderer> ().materials [li_submesh];
						}

					}
				}
			}
			// Reached when nothing is hit within the distance, the collider is not a MeshCollider,
			// the triangle index is negative, or no submesh holds the triple.
			return null;
		}


		// アプリ終了時
		private void OnApplicationQuit ()
		{
			AWFFB_Delete();
		}
	}
}
