/*
 * Spawns and clears UICastlePassItem rows for the castle pass popup through ChildMakerBehaviour.
 */
using ObvaTro;

namespace FenbeTia {
	public class UICastlePassItemMaker : ChildMakerBehaviour<UICastlePassItem> {
		
	}
}
