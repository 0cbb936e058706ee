namespace FenbeTia
{
	/// <summary>
	/// 카메라 모션 스킬_기본 데이터
	/// </summary>
	public class CameraMotionDescription
	{

	}

	/// <summary>
	/// 카메라 모션 스킬_흔들림
	/// </summary>
	public class CameraMotionDescShake : CameraMotionDescription
	{
		public CameraShakeType ShakeType;
		public float Size;
		public float DurationSeconds;
	}

	/// <summary>
	/// 카메라 모션 스킬_타겟 추적
	/// </summary>
	public class CameraMotionDescTraceActor : CameraMotionDescription
	{
		public float TraceDuration;
		public float FocusingDuration;
	}

	/// <summary>
	/// 카메라 모션 스킬_확대
	/// </summary>
	public class CameraMotionDescZoom : CameraMotionDescription
	{
		/// <summary>
		/// Plain data with no defaults, so any value not set stays at zero.
		/// </summary>
		public float Delta;
		public float ZoomInDuration;
		public float DelayTime;
		public float ZoomOutDuration;
	}
}
