using static ObvaTro.EventEx;


using UnityEngine;

using UnityEngine.UI;


namespace FenbeTia
{
	public class UIPlayScene : MonoBehaviour
	{
		private void OnSceneReady()
		{

		}

		private void OnDestroy()
		{
			// Pairs with the subscription in Start, so the static event holds no reference to a
			// destroyed object.
			PlayScene.onSceneReady.Delete(OnSceneReady);
		}
		
		// Use this for initialization
		private void Start()
		{
			PlayScene.onSceneReady.Add(OnSceneReady);
		}

		// Update is called once per frame
		private void Update()
		{

		}
	}
}
