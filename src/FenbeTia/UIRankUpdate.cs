/*
 * A global popup that runs on each wave message from the network, showing the nickname and two
 * rank rows, overall and season, then opening and starting auto-close. The stage at user
 * initialization is recorded, and a message whose wave equals it is ignored. Each row shows the
 * rank and a wave figure. It shows the places gained only when the rank improved on the stored
 * previous rank.
 */
using UnityEngine;
using ObvaTro;
using UnityEngine.UI;
using ObvaTro.EncryptType;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;
using System;
using WebSocketSharp;

namespace FenbeTia {
	public class UIRankUpdate : UIPopupGlobal<UIRankUpdate> {

		[SerializeField]
		private Text m_txtNickname;
		[SerializeField]
		private UITextResize m_txtRank;
		[SerializeField]
		private UITextResize m_txtRankDiff;
		[SerializeField]
		private GameObject m_objRankDiff;
		[SerializeField]
		private UITextResize m_txtWave;
		[SerializeField]
		private UITextResize m_txtSeasonRank;
		[SerializeField]
		private GameObject m_objSeasonRankDiff;
		[SerializeField]
		private UITextResize m_txtSeasonRankDiff;
		[SerializeField]
		private UITextResize m_txtSeasonWave;

		int m_iStartWave;	// 게임 시작시 웨이브

		private void OnWave(RecvWave argRecvWave) {
			if (argRecvWave == null) { return; }
			// 처음 보낸 시그널에 대해서는 동작 안함
			if (argRecvWave.userWave == m_iStartWave) { return; }

			if (m_txtNickname != null) {
				m_txtNickname.text = NetworkManager.userNickname;
			}
			SetRankInfo(m_txtRank, m_txtRankDiff, m_txtWave, m_objRankDiff, argRecvWave.userRank, NetworkManager.userRank.PreValue, argRecvWave.userWave);
			// The season row's wave column shows userSeasonWaveDiff rather than an absolute wave.
			SetRankInfo(m_txtSeasonRank, m_txtSeasonRankDiff, m_txtSeasonWave, m_objSeasonRankDiff, argRecvWave.userSeasonRank, NetworkManager.userSeasonRank.PreValue, argRecvWave.userSeasonWaveDiff);
			Open();
			StartAutoClose();
		}

		private void SetRankInfo(UITextResize argTextRank, UITextResize argTextRankDiff, UITextResize argTextWave, GameObject argObjDiff, int argRank, int argPreRank, int argWave) {
			if (argTextRank != null) {
				argTextRank.SetText(argRank.ToString());
			}
			string rankDiff = String.Empty;
			// Example: previous 12 and new 9 show "3". A previous rank of 0, or a drop from 12 to
			// 15, leaves the string empty and hides the diff object.
			if (argPreRank > 0 && argPreRank > argRank) {
				rankDiff = (argPreRank - argRank).ToString();
			}
			argObjDiff.SafeSetActive(!string.IsNullOrEmpty(rankDiff));
			if (argTextRankDiff != null) {
				argTextRankDiff.SetText(rankDiff);
			}
			if (argTextWave != null) {
				argTextWave.SetText(argWave.ToString());
			}
		}

		void OnUserInitialize(bool bSuccess) {
			if (bSuccess) {
				m_iStartWave = NUserManager.currentStage;
			}
		}
		protected override void OnDestroy() {
			base.OnDestroy();
			NetworkManager.onWave.Delete(OnWave);
		}
		void Start() {
			NUserManager.isInitialized.AddObserver(OnUserInitialize);
			NetworkManager.onWave.Add(OnWave);
			// The popup begins closed and appears only when the first qualifying wave message
			// arrives.
			CloseSilently();
		}
	}
}
