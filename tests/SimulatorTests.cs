/*
 * Opens the simulator from the YTYL menu and checks the Drone object after timed stick input:
 * height from the left stick held up, sideways travel and a turn from both sticks, a narrower
 * camera view, then a fall.
 */
using UnityEngine;
using Xunit;

// The simulator: the sticks fly the simulated drone, the camera follows it, Back returns.
public class SimulatorTests
{
	[Fact]
	public void TheSticksFlyTheDroneAndTheCameraFollows ()
	{
		Player player = Phone.Start ("YTYLMainScene");
		player.Do ("wait 0.2", "press simulatorButton", "wait 0.3");
		Assert.Equal ("Simulator", player.Scene);
		Transform drone = player.Find ("Drone").transform;
		UnityEngine.Camera camera = player.Find<UnityEngine.Camera> ("Main Camera");
		player.Do ("wait 0.5");
		// After 0.5 s with no input the drone still rests at height 0.
		Assert.Equal (0, drone.position.y);
		player.Do ("touch leftJoystick 0 1", "wait 2");
		Assert.True (drone.position.y > 2);
		player.Do ("drag leftJoystick 1 0", "touch rightJoystick 1 0", "wait 1.5");
		Assert.True (drone.position.x > 1);
		Assert.InRange (drone.rotation.eulerAngles.y, 20, 180);
		Assert.True (camera.fieldOfView < 66);
		player.Do ("drag leftJoystick 0 -1", "wait 2.5");
		Assert.True (player.Find<Rigidbody> ("Drone").velocity.y < 0);
		player.Do ("press backButton", "wait 0.2");
		Assert.Equal ("YTYLMainScene", player.Scene);
	}
}
