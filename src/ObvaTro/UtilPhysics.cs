/*
 * Constant-acceleration kinematics for thrown objects. GetThrowSpeed solves the horizontal speeds,
 * and the gravity that lands a throw with a given upward power on a target offset after a set
 * time. GetThrowPosition evaluates the resulting offset from the launch point at a given time.
 * Both rest on the shared distance, speed, time and acceleration formulas below.
 */
using UnityEngine;

namespace ObvaTro
{
	public static class UtilPhysics
	{
		/// <summary>
		/// Elapsed time is curTime minus startTime and is capped at duration, so the position holds at
		/// the landing offset. x and z move at constant speed, and y is under gravity.
		/// </summary>
		public static Vector3 GetThrowPosition(Vector3 speed, float gravity, float startTime, float duration, float curTime)
		{
			var fTime = Mathf.Min(duration, curTime - startTime);
			var position = new Vector3(
				UtilPhysics.GetDistance(fTime, speed.x),
				UtilPhysics.GetAccelDistance(fTime, gravity, speed.y),
				UtilPhysics.GetDistance(fTime, speed.z)
			);
			return position;
		}

		public static Vector3 GetThrowSpeed(float time, float power, Vector3 distance, out float gravity)
		{
			// Gravity comes from d = v t + a t² / 2. Time 1, power 5 and distance.y 0 give (0 - 5)
			// * 2 / 1 = -10, which brings y back to 0 at t = 1.
			gravity = UtilPhysics.GetAccel(power, time, distance.y);
			return new Vector3(UtilPhysics.GetSpeed(time, distance.x), power, UtilPhysics.GetSpeed(time, distance.z));
		}

		public static Vector2 GetThrowPosition(float time, float gravity, Vector2 speed)
		{
			return new Vector2(
				UtilPhysics.GetDistance(time, speed.x),
				UtilPhysics.GetAccelDistance(time, gravity, speed.y)
			);
		}

		// 지형 탄도예측을 위한 함수 임시 추가
		public static Vector2 GetThrowPosition(float time, Vector2 accel, Vector2 speed)
		{
			return new Vector2(
				UtilPhysics.GetAccelDistance(time, accel.x, speed.x),
				UtilPhysics.GetAccelDistance(time, accel.y, speed.y)
			);
		}

		public static Vector2 GetThrowSpeed(JumpData jumpData, Vector2 distance, out float gravity)
		{
			// Reads duration and power from JumpData.
			return GetThrowSpeed(jumpData.duration, jumpData.power, distance, out gravity);
		}

		public static Vector2 GetThrowSpeed(float time, float power, Vector2 distance, out float gravity)
		{
			gravity = UtilPhysics.GetAccel(power, time, distance.y);
			return new Vector2(UtilPhysics.GetSpeed(time, distance.x), power);
		}

		public static float GetDistance(float time, float speed)
		{
			return speed * time;
		}

		public static float GetSpeed(float time, float distance)
		{
			// Zero time returns positive infinity instead of dividing; GetTime does the same for
			// zero speed.
			if (time == 0)
			{
				return float.PositiveInfinity;
			}

			return distance / time;
		}

		public static float GetTime(float distance, float speed)
		{
			if (speed == 0)
			{
				return float.PositiveInfinity;
			}

			return distance / speed;
		}

		public static float GetAccelDistance(float time, float accel, float speed)
		{
			return (speed * time) + ((1f / 2f) * accel * time * time);
		}

		public static float GetAccelSpeed(float time, float accel, float distance)
		{
			// Solves d = v t + a t² / 2 for v; time must be nonzero here and in GetAccel for a
			// finite result.
			return (distance - ((1f / 2f) * accel * time * time)) / time;
		}

		public static float GetAccel(float speed, float time, float distance)
		{
			return (distance - (speed * time)) * 2 / (time * time);
		}
	}
}
