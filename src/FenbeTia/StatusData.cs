/*
 * A plain record of one stat modifier: which status it changes, the amount, and whether that
 * amount is a rate.
 */
namespace FenbeTia
{
	public class StatusData
	{
		public StatusType Type;

		public float Value;

		public bool IsRate;

		public static StatusData Create(StatusType type, float value, bool isRate)
		{
			return new StatusData()
			{
				Type = type,

				Value = value,

				IsRate = isRate
			};
		}
	}
}
