using UnityEngine;

namespace FenbeTia
{
/// <summary>
/// Adds nothing to ObvaTro.FirebaseManager beyond an empty constructor.
/// </summary>
public class NFirebaseManager : ObvaTro.FirebaseManager
{
    public NFirebaseManager()
    {
    }
}
}
