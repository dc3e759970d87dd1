/*
 * Gives accelerometer tilt negated and scaled per axis (x by 1.5, y by 1), then smoothed by one
 * FilterHelper per axis that is seeded with the first reading. Every read of X or Y pushes a new
 * sample into that axis's window.
 */
using UnityEngine;

public abstract class AccelerometerHelper
{
	private const float MAX_ACCELEROMETER_ROTATION_X = 1.5f;
	private const float MAX_ACCELEROMETER_ROTATION_Y = 1f;

	static FilterHelper filterRotX;
	static FilterHelper filterRotY;


	static AccelerometerHelper()
	{
		filterRotX = new FilterHelper(Input.acceleration.x * MAX_ACCELEROMETER_ROTATION_X * -1);
		filterRotY = new FilterHelper(Input.acceleration.y * MAX_ACCELEROMETER_ROTATION_Y * -1);
	}

	public static float X
	{
		get
		{
			return filterRotX.angle(Input.acceleration.x * MAX_ACCELEROMETER_ROTATION_X * -1);
		}
	}

	public static float Y
	{
		get
		{
			return filterRotY.angle(Input.acceleration.y * MAX_ACCELEROMETER_ROTATION_Y * -1);
		}
	}
}
