/*
 * A UI marker placed over a deck slot's unit position in the game world, projected from the world
 * camera onto the UI camera. Initialize sets the deck type and slot index and must come first.
 * SetDeck then binds a UserDeck, looks up the slot's world transform, positions the marker, sets
 * the lock against the conquest deck max count and checks the slot's member. Camera move events
 * hide the marker during a move and reposition it afterwards. The max-count observers relock it
 * and play an unlock effect when a slot opens.
 */
using ObvaTro;
using ObvaTro.EncryptType;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
	public class UIUnitSlotDeckItem : MonoBehaviour
	{
		[SerializeField] private GameObject m_objSlotNo;
		[SerializeField] private Text m_txtSlotNo;
		
		[SerializeField] private GameObject m_objLocked;

		private DECK_TYPE m_eDeckType = DECK_TYPE.NONE;

		private UserDeck m_deckSave;

		/// <summary>
		/// Stays -1 until Initialize; SetDeck looks up no transform while the index is negative.
		/// </summary>
		private int m_iSlotIndex = -1;

		/// <summary>
		/// When this is null, UpdatePosition hides the marker.
		/// </summary>
		private Transform m_tfSlotInGame;
		/// <summary>
		/// Starts locked; the max-count handlers compare the old value with the new one to detect
		/// an unlock.
		/// </summary>
		private bool m_bLocked = true;
		
		public void Initialize(DECK_TYPE argType, int argSlot)
		{
			m_eDeckType = argType;
			m_iSlotIndex = argSlot;

			if(argType == DECK_TYPE.HERO)
			{
				// Hero slots show a one-based number, so index 0 shows "1".
				if(m_txtSlotNo != null)
					m_txtSlotNo.text = (m_iSlotIndex + 1).ToString();
			}
			else
			{
				m_objSlotNo.SafeSetActive(false);
			}
		}

		/// <summary>
		/// Deck이 변경된 경우
		/// </summary>
		public void SetDeck(UserDeck argDeck)
		{
			m_deckSave = argDeck;
			// The transform is looked up only for an index inside members; otherwise
			// m_tfSlotInGame keeps its earlier value, which is null at first.
			if(argDeck != null && m_iSlotIndex >= 0 && m_iSlotIndex < argDeck.members.Length)
			{
				m_tfSlotInGame = NMapSettings.ReqGetUnitTransform(m_eDeckType, m_iSlotIndex);
			}

			// 포지션 위치 설정
			UpdatePosition();
			// 잠금여부 설정
			UpdateLock(NConquestManager.GetConquestDeckMaxCount(m_eDeckType));
			// 슬롯번호 체크(영웅)
			OnDeckChanged(m_deckSave);
		}
		
		/// <summary>
		/// 현재 위치 갱신
		/// </summary>
		private void UpdatePosition()
		{
			if(m_tfSlotInGame == null)
			{
				gameObject.SetActive(false);
				return;
			}

			// 화면 좌표 계산
			transform.position = WorldPosToUiPos(UIEventManager.uiCamera, CameraInGame.current, m_tfSlotInGame.position);
			gameObject.SetActive(true);
		}
		
		/// <summary>
		/// 슬롯 잠금여부 갱신
		/// </summary>
		private void UpdateLock(int argCount)
		{
			// An index at or past the count is locked; a count of 3 locks index 3 and up.
			m_bLocked = m_iSlotIndex >= argCount;
			m_objLocked.SafeSetActive(m_bLocked);
		}
		
		public void OnClick()
		{
			if(m_deckSave == null)
				return;

			// 현재 선택한 슬롯에 영웅이 배치되어있다면, 슬롯해제후 유닛배치팝업창 호출
			int nUnitId = m_deckSave.GetMember(m_iSlotIndex);
			// Only a slot holding an existing unit is emptied. The deploy tab then switches to
			// this deck type in both cases.
			UserUnit userUnit = NHeroManager.GetUserUnit(nUnitId);
			if(userUnit != null)
			{
				m_deckSave.DelMember(m_iSlotIndex);
			}

			UIBattleUnitDeployTab.selectedTab.value = m_eDeckType;
		}
		
		/// <summary>
		/// 카메라 이동이 시작된 경우
		/// </summary>
		private void OnStartMoveCamera(CameraInGame argMoveCam, CameraInGame argTargetCam)
		{
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// 카메라 이동이 종료된 경우
		/// </summary>
		private void OnFinishMoveCamera(CameraInGame argMoveCam, CameraInGame argTargetCam)
		{
			UpdatePosition();
		}

		private void OnDeckChanged(UserDeck argDeck)
		{
			if(argDeck == null)
				return;
			// The change event is shared by all decks, so changes to other decks are ignored.
			if(argDeck != m_deckSave)
				return;
			
			if(m_eDeckType == DECK_TYPE.HERO)
			{
				int nUnitId = argDeck.GetMember(m_iSlotIndex);

				// 유닛정보 체크
				UserUnit userUnit = null;
				// A member id with no matching user unit is removed from the deck, and the slot
				// number shows only when a unit was found.
				if(nUnitId > 0)
				{
					userUnit = NHeroManager.GetUserUnit(nUnitId);
					// 유저유닛이 없는 경우 0으로 설정하도록 처리함
					if(userUnit == null)
					{
						argDeck.DelMember(m_iSlotIndex);
					}
				}

				m_objSlotNo.SafeSetActive(userUnit != null);
			}
		}
		
		private void OnConquestHeroMaxCount(ObEncInt argCount)
		{
			if(m_deckSave == null)
				return;
			// Both observers are registered on every item, so each handler acts only for its own
			// deck type.
			if(m_deckSave.type != DECK_TYPE.HERO)
				return;

			bool bOldLocked = m_bLocked;
			// 잠금여부 설정
			UpdateLock(argCount);
			// 잠금이 풀린경우 연출
			if(bOldLocked && !m_bLocked)
			{
				EffectManager.AttachEffect("Ui_Unlock", transform, Vector3.zero, 3.0f);
			}
		}

		private void OnConquestCaptainMaxCount(ObEncInt argCount)
		{
			if(m_deckSave == null)
				return;
			if(m_deckSave.type != DECK_TYPE.CAPTAIN)
				return;

			bool bOldLocked = m_bLocked;
			// 잠금여부 설정
			UpdateLock(argCount);
			// 잠금이 풀린경우 연출
			if(bOldLocked && !m_bLocked)
			{
				EffectManager.AttachEffect("Ui_Unlock", transform, Vector3.zero, 3.0f);
			}
		}

		private void OnDestroy()
		{
			CameraInGame.onStartCameraMove.Delete(OnStartMoveCamera);
			CameraInGame.onFinishCameraMove.Delete(OnFinishMoveCamera);
			UserDeck.onChanged.Delete(OnDeckChanged);
			NConquestManager.GetConquestDeckMaxCount(DECK_TYPE.HERO).DelObserver(OnConquestHeroMaxCount);
			NConquestManager.GetConquestDeckMaxCount(DECK_TYPE.CAPTAIN).DelObserver(OnConquestCaptainMaxCount);
		}

		private void Start()
		{
			CameraInGame.onStartCameraMove.Add(OnStartMoveCamera);
			CameraInGame.onFinishCameraMove.Add(OnFinishMoveCamera);
			UserDeck.onChanged.Add(OnDeckChanged);
			NConquestManager.GetConquestDeckMaxCount(DECK_TYPE.HERO).AddObserver(OnConquestHeroMaxCount, false);
			NConquestManager.GetConquestDeckMaxCount(DECK_TYPE.CAPTAIN).AddObserver(OnConquestCaptainMaxCount, false);
			
			// If the camera is already moving, the marker stays hidden until the finish event
			// repositions it.
			if(CameraInGame.currentCamera.isMoving)
			{
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Passes through viewport coordinates: the world camera gives normalized x and y plus
		/// depth z, and the UI camera turns that point back into world space. A point at the world
		/// view's centre therefore lands at the UI camera's centre. If either camera is missing,
		/// the result is Vector3.zero.
		/// </summary>
		static public Vector3 WorldPosToUiPos(Camera uiCam, Camera worldCam, Vector3 gamePosition)
		{
			if(uiCam == null || worldCam == null)
				return Vector3.zero;

			// World의 경우 Y축은 높이, XZ가 평행평면상 좌표값이기 때문에
			// 2차원 좌표값으로 표현하기 위해서는 ViewPort를 활용해야함
			// 현재 위치의 스크린 좌표계를 계산
			Vector3 vptPosition = worldCam.WorldToViewportPoint(gamePosition);
			// 현재 스크린 좌표계 상의 3D 위치를 계산
			Vector3 screenPosition = uiCam.ViewportToWorldPoint(vptPosition);
			return screenPosition;
		}
	}
}
