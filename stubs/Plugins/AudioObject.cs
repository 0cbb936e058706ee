// Stand-in for the Audio Toolkit's AudioObject (asset-store code no registry serves): the game only
// keeps one in a field that is never assigned and stops it. Nothing plays here, so Stop has nothing to end.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	public void Stop() { }
}
