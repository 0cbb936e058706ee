/*
 * Builds and clears UIAttendanceItem rows through ChildMakerBehaviour and adds no behaviour of its
 * own.
 */
using ObvaTro;

namespace FenbeTia
{
    public class UIAttendanceItemMaker : ChildMakerBehaviour<UIAttendanceItem>
	{
	}
}
