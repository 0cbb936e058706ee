// Stand-in for the Michsky UI packs (Frost, Modern UI Pack; asset-store code no registry serves): the
// switch and the horizontal selector keep the state the game sets and reads.
using UnityEngine;

namespace Michsky.UI.Frost
{
	public class SwitchManager : MonoBehaviour
	{
		public bool isOn;

		public void SetToggle(bool on) { isOn = on; }
	}
}

namespace Michsky.UI.ModernUIPack
{
	public class HorizontalSelector : MonoBehaviour
	{
		public int currentIndex;

		public void SetIndex(int index) { currentIndex = index; }
	}
}
