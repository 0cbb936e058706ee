/*
 * Child factory for unit select rows, adding nothing to ChildMakerBehaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
	public class UIUnitSelectItemMaker : ChildMakerBehaviour<UIUnitSelectItem>
	{
	}
}
