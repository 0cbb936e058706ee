/*
 * Mail box popup of UIMailItem entries that hides itself silently once the base start-up has run.
 */
using System;
using String = System.String;
using Object = UnityEngine.Object;
using ObvaTro;

namespace FenbeTia
{
	public class UIMail : ObvaTro.UIMailBox<UIMailItem>
	{
		protected override void Start()
		{
			base.Start();
			CloseSilently();
		}
	}
}
