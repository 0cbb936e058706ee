/*
 * Keeps the object's position from Awake as the rally centre. GetRallyPointOffset returns the z
 * distance of a position from that centre, limited to plus or minus Radius.
 */
using UnityEngine;

namespace FenbeTia
{
	public class NRallyPoint : MonoBehaviour
	{
		public float Radius = 4f;

		public Vector3 Position { get; private set; }

		#region Unity event function

		private void Awake ()
		{
			Position = transform.position;
		}

		#endregion

		/// <summary>
		/// 진형의 방향값
		/// </summary>
		/// <param name="direction">캐릭터가 몰려가는 방향값</param>
		/// <param name="position">캐릭터의 랠리포인트</param>
		/// <returns></returns>
		public Vector3 GetRallyPointOffset (Vector3 direction, Vector3 position)
		{
			// With centre z 10 and Radius 4, a position at z 16 gives (0,0,4) and one at z 12
			// gives (0,0,2).
			if (position.z > Position.z + Radius)
			{
				return new Vector3 (0, 0, Radius);
			}

			if (position.z < Position.z - Radius)
			{
				return new Vector3 (0, 0, -Radius);
			}

			// 원점을 기준으로 한 현재 값 반환
			return new Vector3 (0, 0, position.z - Position.z);
		}

		/// <summary>
		/// The red line drawn here covers the same z range the offset is limited to.
		/// </summary>
		protected virtual void OnDrawGizmos ()
		{
			Gizmos.color = Color.red;

			Vector3 pos1 = transform.position - Vector3.forward * Radius;
			Vector3 pos2 = transform.position + Vector3.forward * Radius;

			Gizmos.DrawLine (pos1, pos2);
		}
	}
}
