/*
 * Child maker for UIMailItem entries that declares nothing of its own, so creation comes from the
 * generic base.
 */
using System;
using String = System.String;
using Object = UnityEngine.Object;
using ObvaTro;

namespace FenbeTia
{
	public class UIMailItemMaker : ObvaTro.ChildMakerBehaviour<UIMailItem>
	{
	}
}
