// The engine's part for the two scenes: builds in code the objects a scene would hold, fills the
// scripts' [SerializeField] fields and sends them the engine's calls by reflection, one frame for each
// line of standard input, and prints what the scripts display.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using renvivo;

public class Scene
{
	/// <summary>
	/// Instance members of any visibility, so private fields and private message methods such as
	/// Start or Update are found on each script.
	/// </summary>
	const BindingFlags _M_E_MEMBER = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// Labels in wheels order: Car puts index i at x -0.8 when i is even and at z 1.25 when i is
	/// below 2, so these four names follow those positions.
	/// </summary>
	static readonly string[] _M_S_WHEEL_S = { "FL", "FR", "RL", "RR" };

	/// <summary>
	/// Receivers of Send in call order; Car adds the controller before the camera, so within each
	/// Send the controller's method runs first.
	/// </summary>
	public readonly List<MonoBehaviour> scripts = new List<MonoBehaviour> ();
	/// <summary>
	/// For the car scene Show prints them all; without a car the first is a header and the rest
	/// also show their colour.
	/// </summary>
	public readonly List<Text> texts = new List<Text> ();	// in the order they are printed
	/// <summary>
	/// Frame and Show branch on car: Ffb leaves car, camera and wheels unset, so Show never reads
	/// camera or wheels there.
	/// </summary>
	public GameObject car, wall;
	public CAWFFB_CarCamera camera;
	public WheelCollider[] wheels;
	/// <summary>
	/// Set by speed= and kept until set again; each Frame turns it into velocity along the car's
	/// forward.
	/// </summary>
	float _m_fSpeed;
	int _m_iFrame;

	Scene ()
	{
		// Time and Input are static and outlive a scene; an empty key set now means the first
		// Frame's previous set is empty, so a key given there counts as just pressed.
		Time.time = 0f;
		Input.NextFrame (new KeyCode[0]);
	}

	public static int Main (string[] ins_arg_s)
	{
		// Only the first argument picks the scene; with no argument FirstOrDefault gives null and
		// so the usage message.
		Scene lc_scene = ins_arg_s.FirstOrDefault () switch { "car" => Car (), "ffb" => Ffb (), _ => null };
		if (lc_scene == null) {
			Console.Error.WriteLine ("usage: example car|ffb");
			return 2;
		}
		// Start runs once before any frame, and the window line comes after it so it shows the
		// size and rate that Start set.
		lc_scene.Send ("Start");
		Console.WriteLine ("Window: " + Screen.width + "x" + Screen.height + " at " + Application.targetFrameRate + " fps");
		// Every line, even an empty one, is one frame; end of input ends the loop and leads to
		// OnApplicationQuit.
		for (string ls_line; (ls_line = Console.ReadLine ()) != null;) {
			lc_scene.Frame (ls_line);
			Console.WriteLine (lc_scene.Show ());
		}
		lc_scene.Send ("OnApplicationQuit");
		return 0;
	}

	public static Scene Car ()
	{
		Scene lc_scene = new Scene ();
		// Layer 8 gets the name L_Map, so scripts that look the layer up by name find the ground's
		// layer.
		LayerMask.layers ["L_Map"] = 8;
		GameObject lc_ground = new GameObject ("Ground") { layer = 8 };
		Mesh lc_mesh = new Mesh ();
		// Strips along z: Road -10 to 5, Grass 5 to 10, Sand 10 to 30, each its own submesh.
		lc_mesh.vertices = new[] { -10f, 5f, 10f, 30f }.SelectMany (z => new[] { new Vector3 (-10f, 0f, z), new Vector3 (10f, 0f, z) }).ToArray ();
		// Vertices 2i and 2i+1 are a strip's near edge and 2i+2 and 2i+3 its far edge; i = 1 gives
		// 2,4,5 and 2,5,3, the Grass strip from z 5 to 10 in submesh 1.
		for (int i = 0; i < 3; i++) {
			lc_mesh.SetTriangles (new[] { 2 * i, 2 * i + 2, 2 * i + 3, 2 * i, 2 * i + 3, 2 * i + 1 }, i);
		}
		lc_ground.AddComponent<MeshCollider> ().sharedMesh = lc_mesh;
		// Listed in submesh order, so submesh i pairs with material i; the controller gets this
		// same array.
		Material[] lc_material_s = new[] { "Road", "Grass", "Sand" }.Select (s => new Material { name = s }).ToArray ();
		lc_ground.AddComponent<MeshRenderer> ().materials = lc_material_s;
		lc_scene.wall = new GameObject ("Wall");

		lc_scene.car = new GameObject ("Car");
		lc_scene.car.transform.position = new Vector3 (0f, 0.5f, 0f);
		lc_scene.car.AddComponent<Rigidbody> ();
		CAWFFB_CarController lc_controller = lc_scene.car.AddComponent<CAWFFB_CarController> ();
		lc_scene.wheels = new WheelCollider[4];
		GameObject[] lc_tire_s = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			GameObject lc_wheel = new GameObject ("Wheel " + _M_S_WHEEL_S [i]);
			lc_tire_s [i] = new GameObject ("Tire " + _M_S_WHEEL_S [i]);
			// The tire is parented while both objects sit at the origin, so its local offset stays
			// zero and it follows the wheel exactly.
			lc_tire_s [i].transform.SetParent (lc_wheel.transform);
			lc_wheel.transform.SetParent (lc_scene.car.transform);
			// With the car at y 0.5, wheel 3 lands at (0.8, 0.3, -1.25) in the world, as the
			// Return test checks for its tire.
			lc_wheel.transform.localPosition = new Vector3 (i % 2 == 0 ? -0.8f : 0.8f, -0.2f, i < 2 ? 1.25f : -1.25f);
			lc_scene.wheels [i] = lc_wheel.AddComponent<WheelCollider> ();
		}
		// The front pair steers and drives, the rear pair does neither.
		Set (lc_controller, "_m_tWheel_Info_s", new List<CAWFFB_CarController.AWFFBT_WHEEL_INFO> {
			new CAWFFB_CarController.AWFFBT_WHEEL_INFO { cWheel_Left = lc_scene.wheels [0], cWheel_Right = lc_scene.wheels [1], bAccel = true, bSteer = true },
			new CAWFFB_CarController.AWFFBT_WHEEL_INFO { cWheel_Left = lc_scene.wheels [2], cWheel_Right = lc_scene.wheels [3] },
		});
		Set (lc_controller, "_m_cGo_Tire_s", lc_tire_s);
		Set (lc_controller, "_m_cMaterial_s", lc_material_s);
		// Text() creates and records each label, so these calls fix the print order: speed, four
		// tire labels, torque, viscosity, vibration, wall force.
		lc_scene.Texts (lc_controller, "_m_cT_Speed");
		Set (lc_controller, "_m_cT_Material_s", new[] { lc_scene.Text (), lc_scene.Text (), lc_scene.Text (), lc_scene.Text () });
		lc_scene.Texts (lc_controller, "_m_cT_Torque", "_m_cT_Viscosity", "_m_cT_Vibration", "_m_cT_WallForce");

		lc_scene.camera = new GameObject ("Camera").AddComponent<CAWFFB_CarCamera> ();
		Set (lc_scene.camera, "_m_cBody", lc_scene.car);
		lc_scene.scripts.AddRange (new MonoBehaviour[] { lc_controller, lc_scene.camera });

		// The wheel at rest: centred, pedals released.
		Input.SetAxis ("Axis1", 0f);
		// The axes must be set before any script reads them, since GetAxis throws for an axis that
		// was never set.
		Input.SetAxis ("Axis3", 1f);
		Input.SetAxis ("Axis4", 1f);
		return lc_scene;
	}

	public static Scene Ffb ()
	{
		Scene lc_scene = new Scene ();
		// With no car here, Frame only moves input and time forward and sends FixedUpdate and
		// Update.
		CAWFFB_Input lc_input = new GameObject ("AWFFB").AddComponent<CAWFFB_Input> ();
		lc_scene.Texts (lc_input, "_m_cT_Create", "_m_cT_Vibration", "_m_cT_Torque", "_m_cT_Viscosity");
		lc_scene.scripts.Add (lc_input);
		return lc_scene;
	}

	/// <summary>
	/// One frame: key names are held in this frame only; Axis1, Axis3, Axis4 and speed keep their value
	/// from this frame on; hit strikes the wall in this frame.
	/// </summary>
	public void Frame (string ins_line)
	{
		List<KeyCode> le_held_s = new List<KeyCode> ();
		float lf_hit = 0f;
		foreach (string ls_word in ins_line.Split (' ', StringSplitOptions.RemoveEmptyEntries)) {
			string[] ls_part_s = ls_word.Split ('=');
			// Key names are checked first and must match in case; IsDefined drops parsed numbers
			// that are no member.
			if (Enum.TryParse (ls_word, out KeyCode le_key) && Enum.IsDefined (le_key)) {
				le_held_s.Add (le_key);
				continue;
			}
			// A value is read only for these four names and only when the number parses; anything
			// else falls through to the message.
			if (ls_part_s.Length == 2 && float.TryParse (ls_part_s [1], out float lf_value)) {
				switch (ls_part_s [0]) {
					case "speed":
						_m_fSpeed = lf_value;
						continue;
					case "hit":
						lf_hit = lf_value;
						continue;
					case "Axis1":
					case "Axis3":
					case "Axis4":
						Input.SetAxis (ls_part_s [0], lf_value);
						continue;
				}
			}
			Console.Error.WriteLine ("skipped unknown input: " + ls_word);
		}

		// Keys go in before the clock and the scripts, so GetKeyDown compares this line's keys
		// with the previous line's.
		Input.NextFrame (le_held_s);
		// A fixed step of 1/60 s for each line, whatever the input.
		Time.time += 1f / 60f;
		_m_iFrame++;
		// FixedUpdate sees the car where the last frame left it; Update runs after this frame's
		// move and any hit.
		Send ("FixedUpdate");
		if (car) {
			Rigidbody lc_body = car.GetComponent<Rigidbody> ();
			// Any velocity the scripts left is replaced by the speed value along the current
			// forward.
			lc_body.velocity = _m_fSpeed * car.transform.forward;
			// Euler step: speed 10 moves 10/60, about 0.167, each frame, so 30 frames add 5.
			car.transform.position += (1f / 60f) * lc_body.velocity;
			if (lf_hit > 0f) {
				// A hit reaches only the controller, after this frame's move, with its impulse
				// along world z and the wall as the other object.
				Call (car.GetComponent<CAWFFB_CarController> (), "OnCollisionEnter", new Collision { impulse = new Vector3 (0f, 0f, lf_hit), gameObject = wall });
			}
		}
		Send ("Update");
	}

	// What the scripts display after a frame.
	public string Show ()
	{
		List<string> ls_line_s = new List<string> { "frame " + _m_iFrame };
		if (!car) {
			ls_line_s.Add (texts [0].text);
			ls_line_s.AddRange (texts.Skip (1).Select (t => t.text + "  colour " + _Format (t.color.r, t.color.g, t.color.b)));
			return string.Join ("\n", ls_line_s);
		}
		ls_line_s.AddRange (texts.Select (t => t.text));
		ls_line_s.Add ("Car: " + _Format (car.transform));
		ls_line_s.Add ("Camera: " + _Format (camera.transform));
		for (int i = 0; i < 4; i++) {
			ls_line_s.Add (_M_S_WHEEL_S [i] + ": steer " + _Format (wheels [i].steerAngle) + " motor " + _Format (wheels [i].motorTorque) + " brake " + _Format (wheels [i].brakeTorque));
		}
		return string.Join ("\n", ls_line_s);
	}

	public void Send (string ins_message, params object[] inc_arg_s)
	{
		foreach (MonoBehaviour lc_script in scripts) {
			Call (lc_script, ins_message, inc_arg_s);
		}
	}

	static void Call (MonoBehaviour inc_script, string ins_message, params object[] inc_arg_s)
	{
		// A script without the method is skipped through ?.; an exception thrown inside it comes
		// out wrapped in TargetInvocationException.
		inc_script.GetType ().GetMethod (ins_message, _M_E_MEMBER)?.Invoke (inc_script, inc_arg_s);
	}

	static void Set (object inc_target, string ins_field, object inc_value)
	{
		// Unlike Call, a field name that isn't found makes GetField return null, so SetValue
		// throws while the scene is being built.
		inc_target.GetType ().GetField (ins_field, _M_E_MEMBER).SetValue (inc_target, inc_value);
	}

	Text Text ()
	{
		Text lc_text = new GameObject ("Text").AddComponent<Text> ();
		texts.Add (lc_text);
		return lc_text;
	}

	void Texts (MonoBehaviour inc_script, params string[] ins_field_s)
	{
		foreach (string ls_field in ins_field_s) {
			Set (inc_script, ls_field, Text ());
		}
	}

	static string _Format (Transform inc_transform)
	{
		Vector3 av_pos = inc_transform.position, av_fwd = inc_transform.forward;
		return "position " + _Format (av_pos.x, av_pos.y, av_pos.z) + " forward " + _Format (av_fwd.x, av_fwd.y, av_fwd.z);
	}

	static string _Format (params float[] inf_value_s)
	{
		// Rounded first, and + 0 turns -0 into 0, so no "-0.00" is shown.
		string[] ls_value_s = inf_value_s.Select (f => (MathF.Round (f, 2) + 0f).ToString ("0.00")).ToArray ();
		// One value prints bare, several as a tuple, e.g. (0.00, 0.50, 0.00).
		return ls_value_s.Length == 1 ? ls_value_s [0] : "(" + string.Join (", ", ls_value_s) + ")";
	}
}
