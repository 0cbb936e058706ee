/*
 * Dungeon menu button that unlocks once stage progress reaches the configured dungeon stage. It
 * also shows an indicator while the dungeon manager reports an enterable dungeon.
 */
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
	public class UIButtonDungeon : UIButtonOpenLevel
	{
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_objIndicator;

		protected override void InitCondition()
		{
			// The condition must be added before base.InitCondition, which scans the list to
			// decide which progress values to observe.
			m_lstConditions.Add( new OpenCondition( CONDITION_TYPE.STAGE_PROGRESS, NCastleSettings.data.dungeonOpenStage ) );
			base.InitCondition();
		}

		public void OnClick()
		{
			UIDungeon.RequestOpen( null );
		}

		// 입장 가능한 던전 존재 유무
		public void OnExistEnterableDungeon( ObBool argExistEnterable )
		{
			m_objIndicator.SafeSetActive( argExistEnterable );
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			NDungeonManager.isExistEnterableDungeon.DelObserver( OnExistEnterableDungeon );
		}

		protected override void Start()
		{
			base.Start();

			NDungeonManager.isExistEnterableDungeon.AddObserver( OnExistEnterableDungeon, true );
		}
	}
}
