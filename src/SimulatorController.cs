/*
 * Flies the simulator's drone from the two sticks: each fixed step it fills SYSAREN_Protocol from
 * them, as the protocol controllers do, and hands it to the drone.
 */
using UnityEngine;

public class SimulatorController : MonoBehaviour
{
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	public Drone drone;

	private SYSAREN_Protocol protocol;

	void Start ()
	{
		protocol = SYSAREN_Protocol.Instance;
	}

	void FixedUpdate ()
	{
		protocol.AIL = (byte)((rightJoystick.Horizontal () + 1) / 2 * 255);
		protocol.ELE = (byte)((rightJoystick.Vertical () + 1) / 2 * 255);
		protocol.THR = (byte)((leftJoystick.Vertical () + 1) / 2 * 255);
		protocol.RUDD = (byte)((leftJoystick.Horizontal () + 1) / 2 * 255);
		drone.SendSignal (protocol);
	}
}
