/*
 * Conquest map popup keyed by theme ID. Open refuses to show it until stage progress reaches the
 * conquest stage. Initialize then loads the theme's map image, enables the previous and next
 * buttons only where a neighbouring theme exists, and rebuilds one map item per conquest. Start
 * wires the theme buttons and the stage and storage events, pulls the current storage state, and
 * closes the popup silently. The popup hides when a stage starts and reopens on that conquest's
 * theme when a conquest stage exits.
 */
using ObvaTro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
	public class UIConquestMap : UIPopupGlobal<UIConquestMap, int>
	{
		/// <summary>
		/// Pads the theme ID to two digits: theme 3 loads "Conquest_03" and theme 12 loads
		/// "Conquest_12".
		/// </summary>
		private const string MAP_IMAGE_NAME_FORMAT = "Conquest_{0:00}";

		[SerializeField] private Image						m_imgMap;
		[SerializeField] private UIConquestMapItemMaker		m_itemMaker;
		[SerializeField] private Button						m_btnPrevTheme;
		[SerializeField] private Button						m_btnNextTheme;

		[SerializeField] private GameObject[]				m_objCollectIndicator;

		[SerializeField] private GameObject					m_objCollectDouble;

		private int		m_iThemeID;

		private void Initialize( int argThemeID )
		{
			// Requesting the theme already shown skips reloading, so reopening the popup keeps the
			// existing items.
			if( m_iThemeID == argThemeID ) {
				return;
			}

			if( m_imgMap != null ) {
				var mapSprite = NResourceManager.LoadSprite( ResourceCategoryType.IconMap, string.Format( MAP_IMAGE_NAME_FORMAT, argThemeID ) );
				// A missing sprite leaves the previous map image in place.
				if( mapSprite != null ) {
					m_imgMap.sprite = mapSprite;
				}
			}

			m_iThemeID = argThemeID;

			if( m_btnPrevTheme != null ) {
				m_btnPrevTheme.interactable = NConquestData.IsExistTheme( argThemeID - 1 );
			}

			if( m_btnNextTheme != null ) {
				m_btnNextTheme.interactable = NConquestData.IsExistTheme( argThemeID + 1 );
			}

			ListConquests( NConquestData.GetThemeConquests( argThemeID ) );
		}

		private void ListConquests( IEnumerable<NConquestData> argConquests )
		{
			if( m_itemMaker == null ) {
				return;
			}

			// Old items are removed first, so a null conquest list leaves the map empty.
			m_itemMaker.ClearChildren();

			if( argConquests == null ) {
				return;
			}

			var enumerator = argConquests.GetEnumerator();
			while( enumerator.MoveNext() == true ) {
				if( enumerator.Current == null ) {
					continue;
				}

				// Each conquest picks its own item prefab through iconPath; null entries are
				// skipped.
				var orginUI = NResourceManager.Load<UIConquestMapItem>( ResourceCategoryType.IconMap, enumerator.Current.iconPath );

				var itemUI = m_itemMaker.CreateChild( orginUI );
				if( itemUI != null ) {
					itemUI.Initialize( enumerator.Current );
				}
			}
		}

		public override UIConquestMap Open( int argInfo, EventEx.On onClose = null )
		{
			// Returns null without initializing when stage progress is below the conquest stage.
			if( NUserManager.IsEnoughStageProgress( NCastleSettings.data.conquestOpenStage, true, "점령지 이용 불가" ) == false ) {
				return null;
			}

			Initialize( argInfo );

			return base.Open( argInfo, onClose );
		}

		public void OnClickPrevTheme()
		{
			Initialize( m_iThemeID - 1 );
		}

		public void OnClickNextTheme()
		{
			Initialize( m_iThemeID + 1 );
		}

		public void OnClickCollectStorage()
		{
			NConquestManager.CollectStorage( false );
		}

		private void OnStartStage( IStageData argStage, int argStageNo )
		{
			CloseSilently();
		}

		private void OnExitStage( IStageData argStage )
		{
			// Only conquest stages reopen the map, and Open can still return null if its stage
			// check fails.
			var conquestData = argStage as NConquestData;
			if( conquestData != null ) {
				Open( conquestData.themeID );
			}
		}

		private void OnFullStorages( List<CURRENCY> argFullStorages )
		{
			if( m_objCollectIndicator != null ) {
				bool isOpen = false;
				// Indicators show only for a non-null list with at least one full storage.
				if( argFullStorages != null ) {
					if( argFullStorages.Count > 0 ) {
						isOpen = true;
					}
				}

				m_objCollectIndicator.SetActiveAll( isOpen );
			}
		}

		private void OnConquestStorage( List<CurrencyAmount> argAmounts )
		{
			// The double-collect object follows IsCollectable(false) whenever storage changes or
			// is collected.
			m_objCollectDouble.SafeSetActive( NConquestManager.IsCollectable( false ) );
		}

		private void OnCollectStorage( List<CurrencyAmount> argAmounts, bool argDouble )
		{
			m_objCollectDouble.SafeSetActive( NConquestManager.IsCollectable( false ) );
		}

		public void OnWatchAdCollect()
		{
			NConquestManager.CollectStorage( true );
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			NGameController.onStartStage.Delete( OnStartStage );
			NGameController.onExitStage.Delete( OnExitStage );

			NConquestManager.onFullStorages.Delete( OnFullStorages );
			NConquestManager.onConquestStorage.Delete( OnConquestStorage );
			NConquestManager.onCollectStorage.Delete( OnCollectStorage );
		}

		private void Start()
		{
			if( m_btnPrevTheme != null ) {
				m_btnPrevTheme.AddListnerOnClick( OnClickPrevTheme, true );
			}

			if( m_btnNextTheme != null ) {
				m_btnNextTheme.AddListnerOnClick( OnClickNextTheme, true );
			}

			NGameController.onStartStage.Add( OnStartStage );
			NGameController.onExitStage.Add( OnExitStage );

			NConquestManager.onFullStorages.Add( OnFullStorages );
			NConquestManager.onConquestStorage.Add( OnConquestStorage );
			NConquestManager.onCollectStorage.Add( OnCollectStorage );

			// Pulls the current storage state rather than waiting for the next event.
			OnFullStorages( NConquestManager.fullStorages );
			OnConquestStorage( null );

			CloseSilently();
		}
	}
}
