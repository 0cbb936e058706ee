/*
 * Groups analytics logging, user properties and funnel steps under a MonoBehaviour, with a
 * thread-safe initialization flag that starts false. Every method here has an empty body, so calls
 * return at once without storing or sending anything.
 */
using UnityEngine;
using static ObvaTro.EventEx;

namespace ObvaTro
{
	public partial class FirebaseManager : MonoBehaviour
	{
		public static ValueThreadSafe<bool> isInitialized = new ValueThreadSafe<bool>(false);

		protected virtual void OnInitialized()
		{
		}

		/// <summary>
		/// Each constructor takes a key with an int, string or double value but keeps neither, so a
		/// Parameter holds no data.
		/// </summary>
		public class Parameter
		{
			public Parameter(string argKey, int argValue)
			{
			}

			public Parameter(string argKey, string argValue)
			{
			}

			public Parameter(string argKey, double argValue)
			{
			}
		}

		public class Analytics
		{
			public static void SetUserProperty(string argName, string argProperty)
			{
			}

			public static void LogEvent(string name, string parameterName, long parameterValue)
			{
			}

			public static void LogEvent(string name, string parameterName, int parameterValue)
			{
			}

			public static void LogEvent(string name)
			{
			}

			public static void LogEvent(string name, string parameterName, string parameterValue)
			{
			}

			public static void LogEvent(string name, string parameterName, double parameterValue)
			{
			}

			/// <summary>
			/// Because of params, callers can pass any number of Parameter objects, including none.
			/// </summary>
			public static void LogEvent(string name, params Parameter[] parameters)
			{
			}

			public static void LogEvent()
			{
				
			}
		}

		[System.Serializable]
		public partial class Funnel
		{
			/// <summary>
			/// AddSteps takes a Type, while the AddStep and LogStep overloads take boxed values,
			/// StepInfo objects or step numbers; all of them have empty bodies.
			/// </summary>
			public static void AddSteps(System.Type type)
			{
			}

			public static void AddStep(System.ValueType newValue)
			{
			}

			public static void AddStep(StepInfo newValue)
			{
			}

			public static void LogStep(System.ValueType newStep)
			{
			}

			public static void LogStep(int newStepNo)
			{
			}
		}
	}
}
