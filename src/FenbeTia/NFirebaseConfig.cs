/*
 * Reads the integer BEGINNER_ATTEND_REWARD through the base FirebaseConfig (default 0) and passes
 * on only 10 or 20, so a value such as 15 becomes 0.
 */
using UnityEngine;

namespace FenbeTia
{
public class NFirebaseConfig : ObvaTro.FirebaseConfig
{
    public NFirebaseConfig()
    {
    }

    public static int GetBeginnerAttendRewardType()
    {
	    int beginner = ObvaTro.FirebaseConfig.GetInt("BEGINNER_ATTEND_REWARD", 0);
	    return (beginner == 10) ? 10 : (beginner == 20) ? 20 : 0;
    }

    private void Awake()
    {
    }
}
}
