// One test a job, through the example's own scenes and frame step. The engine's state is static, so
// the tests stay in this one class, which xunit runs one test at a time.
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
	/// <summary>
	/// Sends Start only; unlike Main, it prints no window line.
	/// </summary>
	static Scene Started (Scene inc_scene)
	{
		inc_scene.Send ("Start");
		return inc_scene;
	}

	// Runs the frames and returns what the last one shows.
	static string Run (Scene inc_scene, params string[] ins_line_s)
	{
		// Stays null when no lines are given.
		string ls_shown = null;
		foreach (string ls_line in ins_line_s) {
			inc_scene.Frame (ls_line);
			ls_shown = inc_scene.Show ();
		}
		return ls_shown;
	}

	static string[] Frames (int ini_count, string ins_line) => Enumerable.Repeat (ins_line, ini_count).ToArray ();

	/// <summary>
	/// Values follow wheels order, the front pair first.
	/// </summary>
	static float[] Wheels (Scene inc_scene, System.Func<WheelCollider, float> inc_value) => inc_scene.wheels.Select (inc_value).ToArray ();

	[Fact]
	public void CarStartSetsWindowCentreOfMassAndAutoCenter ()
	{
		// Zeroed first, so the values asserted below can only come from this Start.
		Screen.SetResolution (0, 0, false);
		Application.targetFrameRate = 0;
		Scene lc_scene = Started (Scene.Car ());
		// 1536x864 is 0.8 times the 1920x1080 that Screen.currentResolution reports.
		Assert.Equal ((1536, 864, 60), (Screen.width, Screen.height, Application.targetFrameRate));
		Vector3 av_centre = lc_scene.car.GetComponent<Rigidbody> ().centerOfMass;
		Assert.Equal ((0f, -0.4f, 0.7f), (av_centre.x, av_centre.y, av_centre.z));
		Assert.Contains ("Speed: 000 km/h  AutoCenter_Off:True", Run (lc_scene, ""));
	}

	[Fact]
	public void KeysSteerDriveAndBrakeEachPair ()
	{
		Scene lc_scene = Started (Scene.Car ());
		// Arrow steering gives the full 40 degrees, on the front pair only.
		Run (lc_scene, "LeftArrow");
		Assert.Equal (new[] { -40f, -40f, 0f, 0f }, Wheels (lc_scene, w => w.steerAngle));
		// The tire is the wheel's only child; its forward is (sin, 0, cos) of the steer angle, and
		// sin 40° ≈ 0.643, cos 40° ≈ 0.766.
		Vector3 av_tire = lc_scene.wheels [0].transform.GetChild (0).forward;
		Assert.Equal (-0.643f, av_tire.x, 0.001f);	// turned by -40 degrees
		Assert.Equal (0.766f, av_tire.z, 0.001f);
		// Keys last one frame, so LeftArrow is no longer held here.
		Run (lc_scene, "RightArrow UpArrow");
		Assert.Equal (new[] { 40f, 40f, 0f, 0f }, Wheels (lc_scene, w => w.steerAngle));
		Assert.Equal (new[] { 4000f, 4000f, 0f, 0f }, Wheels (lc_scene, w => w.motorTorque));
		Run (lc_scene, "DownArrow Space");
		Assert.Equal (new[] { -4000f, -4000f, 0f, 0f }, Wheels (lc_scene, w => w.motorTorque));
		Assert.Equal (new[] { 600f, 600f, 400f, 400f }, Wheels (lc_scene, w => w.brakeTorque));
	}

	[Fact]
	public void WheelAxesSteerDriveAndBrakeAndArrowsOverrideSteering ()
	{
		Scene lc_scene = Started (Scene.Car ());
		// Axis1 at 0.5 gives half the arrow steer, 20 of 40; pedals at 0 give half the key values,
		// 2000 of 4000 torque and 300 and 200 of 600 and 400 brake.
		Run (lc_scene, "Axis1=0.5 Axis3=0 Axis4=0");
		Assert.Equal (new[] { 20f, 20f, 0f, 0f }, Wheels (lc_scene, w => w.steerAngle));
		Assert.Equal (new[] { 2000f, 2000f, 0f, 0f }, Wheels (lc_scene, w => w.motorTorque));
		Assert.Equal (new[] { 300f, 300f, 200f, 200f }, Wheels (lc_scene, w => w.brakeTorque));
		// The axes keep their values, yet the arrow key wins over the axis steer.
		Run (lc_scene, "LeftArrow");
		Assert.Equal (new[] { -40f, -40f, 0f, 0f }, Wheels (lc_scene, w => w.steerAngle));
	}

	[Fact]
	public void SpeedSetsTorqueAndViscosity ()
	{
		Scene lc_scene = Started (Scene.Car ());
		Assert.Contains ("Torque:0.000\nViscosity:0.600\n", Run (lc_scene, ""));
		Assert.Contains ("Torque:0.116\nViscosity:0.384\n", Run (lc_scene, "speed=0.5"));
		string ls_shown = Run (lc_scene, "speed=2.5");
		// The shown km/h is speed times 3.6: 2.5 gives 9 and 20 gives 72.
		Assert.Contains ("Speed: 009 km/h", ls_shown);
		Assert.Contains ("Torque:0.220\nViscosity:0.000\n", ls_shown);
		ls_shown = Run (lc_scene, "speed=20");
		Assert.Contains ("Speed: 072 km/h", ls_shown);
		Assert.Contains ("Torque:0.400\n", ls_shown);
	}

	[Fact]
	public void GroundUnderTheTiresSetsTheirTextsAndVibration ()
	{
		Scene lc_scene = Started (Scene.Car ());
		// All four tires start on Road, which covers z -10 to 5.
		Assert.Contains ("Tire FL: Road\nTire FR: Road\nTire RL: Road\nTire RR: Road\n", Run (lc_scene, "speed=10"));
		Assert.Contains ("Vibration: Power:0.000  Freq:0.000", Run (lc_scene, ""));
		// With speed 10 kept, 30 frames in all put the car at z 5; the front tires at z + 1.25 are
		// then on Grass, the rear ones at z - 1.25 still on Road.
		string ls_shown = Run (lc_scene, Frames (28, ""));	// car at z 5
		Assert.Contains ("Tire FL: Grass\nTire FR: Grass\nTire RL: Road\nTire RR: Road\n", ls_shown);
		Assert.Contains ("Vibration: Power:0.216  Freq:0.050", ls_shown);
		ls_shown = Run (lc_scene, Frames (30, ""));	// car at z 10
		Assert.Contains ("Tire FL: Sand\nTire FR: Sand\nTire RL: Grass\nTire RR: Grass\n", ls_shown);
		Assert.Contains ("Vibration: Power:0.360  Freq:0.100", ls_shown);
		// At z 30 the front tires sit at 31.25, beyond the last strip, so no ray hits and their
		// labels are empty.
		ls_shown = Run (lc_scene, Frames (120, ""));	// car at z 30, past the ground's end
		Assert.Contains ("Tire FL: \nTire FR: \nTire RL: Sand\nTire RR: Sand\n", ls_shown);
	}

	[Fact]
	public void WallImpactVibratesAndFades ()
	{
		Scene lc_scene = Started (Scene.Car ());
		Assert.Contains ("Vibration: Power:0.350  Freq:0.150\nName:Wall  Force:2500\n", Run (lc_scene, "hit=2500"));
		// The hit frame plus these 44 puts the next frame 45 frames, 45/60 = 0.75 s, after the
		// impact.
		Run (lc_scene, Frames (44, ""));
		// 0.75 s on, a knock weaker than what is left of the impact does not replace it.
		Assert.Contains ("Vibration: Power:0.247  Freq:0.150\nName:Wall  Force:2500\n", Run (lc_scene, "hit=1000"));
		// 91 frames, about 1.5 s, after the impact the vibration is off.
		Assert.Contains ("Vibration: Power:0.000  Freq:0.000\n", Run (lc_scene, Frames (46, "")));
	}

	[Fact]
	public void ReturnPutsTheCarBackWithItsTires ()
	{
		Scene lc_scene = Started (Scene.Car ());
		// Moves the car 1/6 forward, then stops it, so Return has a position to undo.
		Run (lc_scene, "speed=10", "speed=0");
		// A 90-degree turn about up, so Return must restore the rotation too.
		lc_scene.car.transform.rotation = Quaternion.AngleAxis (90f, Vector3.up);
		Assert.Contains ("Car: position (0.00, 0.50, 0.00) forward (0.00, 0.00, 1.00)", Run (lc_scene, "Return"));
		Vector3 av_tire = lc_scene.wheels [3].transform.GetChild (0).position;
		// The tire follows the car back: 0.5 - 0.2 gives its height 0.3.
		Assert.True ((av_tire - new Vector3 (0.8f, 0.3f, -1.25f)).magnitude < 1e-5f);
	}

	[Fact]
	public void CameraKeysPickAModeThatStaysAndWaitsForABody ()
	{
		Scene lc_scene = Started (Scene.Car ());
		// The car now faces +x, so the first view sits behind it on -x.
		lc_scene.car.transform.rotation = Quaternion.AngleAxis (90f, Vector3.up);
		Assert.Contains ("Camera: position (-5.00, 3.00, 0.00) forward (0.97, -0.24, 0.00)", Run (lc_scene, ""));
		Assert.Contains ("Camera: position (0.55, 2.00, 0.00) forward (1.00, 0.00, 0.00)", Run (lc_scene, "Alpha1"));
		Assert.Contains ("Camera: position (-10.00, 10.50, 0.00) forward (0.83, -0.55, 0.00)", Run (lc_scene, "Alpha3"));
		// The empty second frame shows that Alpha4's view stays without the key being held.
		Assert.Contains ("Camera: position (2.00, 5.50, -5.00) forward (0.00, -0.71, 0.71)", Run (lc_scene, "Alpha4", ""));
		Assert.Contains ("Camera: position (-5.00, 3.00, 0.00)", Run (lc_scene, "Alpha2"));
		// With no body, Alpha1 leaves the camera where it was; once the body is back, the mode it
		// picked applies on the next frame with no key.
		lc_scene.camera._m_cBody = null;
		Assert.Contains ("Camera: position (-5.00, 3.00, 0.00)", Run (lc_scene, "Alpha1", ""));
		lc_scene.camera._m_cBody = lc_scene.car;
		Assert.Contains ("Camera: position (0.55, 2.00, 0.00)", Run (lc_scene, ""));
	}

	[Fact]
	public void ForceFeedbackKeysSetEachEffect ()
	{
		Scene lc_scene = Started (Scene.Ffb ());
		// Labels are white when their line reads Active True and grey when it reads False.
		string ls_white = "  colour (1.00, 1.00, 1.00)", ls_grey = "  colour (0.50, 0.50, 0.50)";
		Assert.Contains ("AWFFB Create: True  InstName:Stand-in wheel\n", Run (lc_scene, ""));
		// With a Control key, Alpha3 turns this effect on at angle -0.5 and power 0.5, a keypad
		// digit then changes power alone, and Alpha0 turns it off but keeps the power.
		Assert.Contains ("Active: True    Angle: -0.50    Power: 0.50" + ls_white, Run (lc_scene, "LeftControl Alpha3"));
		Assert.Contains ("Active: True    Angle: -0.50    Power: 0.70" + ls_white, Run (lc_scene, "RightControl Keypad7"));
		Assert.Contains ("Active: False    Angle: 0.00    Power: 0.70" + ls_grey, Run (lc_scene, "LeftControl Alpha0"));
		Assert.Contains ("Active: True    Power: 0.40" + ls_white, Run (lc_scene, "LeftShift Alpha4"));
		Assert.Contains ("Active: False    Power: 0.00" + ls_grey, Run (lc_scene, "RightShift Alpha0"));
		// Plain digits drive a third effect: Alpha5 sets power 0.5 and frequency 0.2, Keypad3 only
		// the frequency, and Alpha0 zeroes the power but keeps the frequency.
		Assert.Contains ("Active: True    Power: 0.50    Freq : 0.20" + ls_white, Run (lc_scene, "Alpha5"));
		Assert.Contains ("Active: True    Power: 0.50    Freq : 0.30" + ls_white, Run (lc_scene, "Keypad3"));
		Assert.Contains ("Active: False    Power: 0.00    Freq : 0.30" + ls_grey, Run (lc_scene, "Alpha0"));
	}
}
