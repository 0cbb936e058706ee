/*
 * Static helpers that drive cloud backup, restore and sign-in through popups. AskSaveCloud and
 * AskLoadCloud open a yes/no popup whose yes action is SaveCloudOnce or LoadCloudOnce. Each of
 * those first runs CheckSignedIn with notice. A signed-out user gets a sign-in prompt instead, and
 * the request ends there, so it must be made again after signing in. Each outcome is shown through
 * UIPopupOk by a matching result handler, and a successful restore ends in QuitApplication.
 */
namespace ObvaTro.CloudOnce {
  using UnityEngine;
	using UnityEngine.SceneManagement;

  using Syleto.Obnenor;

	public class CloudManager : MonoBehaviour {

		/// <summary>
		/// Static readonly initializers run in textual order, so CLOUD_NAME must stay above the
		/// messages that interpolate it. If it came later, it would still be null there, and null
		/// interpolates as an empty string.
		/// </summary>
		public static readonly string CLOUD_NAME = "'Google Play Game Service'";

		public static readonly string APP_QUIT_TITLE = "Quit";

		public static readonly string APP_QUIT_MESSAGE = "Are you really want to quit?";

		public static readonly string CLIENT_UPDATE_NEEDED_TITLE = "Update";

		public static readonly string CLIENT_UPDATE_NEEDED_MESSAGE  = "Go to update";

		public static readonly string CLOUD_SIGNED_IN_RESULT_TITLE = CLOUD_NAME;

		public static readonly string CLOUD_NOT_SIGNED_IN_TITLE = $"You need to sign-in to the {CLOUD_NAME}";

		public static readonly string CLOUD_NOT_SIGNED_IN_MESSAGE = $"Would you like to sign in to the {CLOUD_NAME}?";

		public static readonly string CLOUD_SUCCESS_SIGNED_IN_MESSAGE = $"Sign-in succeeded";

		public static readonly string CLOUD_FAILED_SIGNED_IN_MESSAGE = $"Sign-in failed with {CLOUD_NAME}";

		public static readonly string CLOUD_BACKUP_SUCCESS_TITLE = $"Backup";

		public static readonly string CLOUD_BACKUP_SUCCESS_MESSAGE = $"Your data has been backed up to the {CLOUD_NAME}";

		public static readonly string CLOUD_LOAD_SUCCESS_TITLE = $"Restore";

		public static readonly string CLOUD_LOAD_SUCCESS_MESSAGE = $"Restored with data from the {CLOUD_NAME}";

		public static readonly string CLOUD_BACKUP_TITLE = $"Backup";

		public static readonly string CLOUD_BACKUP_MESSAGE = $"Are you sure you want to back up your data to the cloud?";

		public static readonly string CLOUD_LOAD_TITLE = $"Restore";

		public static readonly string CLOUD_LOAD_MESSAGE = $"Do you want to recover data from the cloud?";

		public static readonly string CLOUD_BACKUP_FAILED_TITLE = $"Backup failed";

		public static readonly string CLOUD_LOAD_FAILED_TITLE = $"Restore failed";
		public static readonly string RESTART_GAME_TITLE = $"Exit the game";

		public static readonly string RESTART_GAME_MESSAGE = $"Relaunch the app.";

		public static readonly string CHECK_NETWORK_CONNECTION_MESSAGE = $"Please check your internet connection.";

		public static EventEx.Type onLoadComplete;

		/// <summary>
		/// Only this class can change it; ReloadScene clears it.
		/// </summary>
		public static bool isDataLoaded { get; private set; }

		public static void SignInCloud(EventEx.On<RESULT_CODE> callback) {
		}

		/// <summary>
		/// Reports SUCCESS to the callback synchronously, before returning; a null callback is
		/// skipped.
		/// </summary>
		public static void SaveCloud(EventEx.On<RESULT_CODE> callback) {
			if (callback != null)
			callback(RESULT_CODE.SUCCESS);
		  return;
		}

		/// <summary>
		/// Like SaveCloud, it reports SUCCESS synchronously and tolerates a null callback.
		/// </summary>
		public static void LoadCloud(EventEx.On<RESULT_CODE> callback) {
			if (callback != null)
				callback(RESULT_CODE.SUCCESS);
		}

		public static RESULT_CODE SaveLocal() {
			return RESULT_CODE.SUCCESS;
		}

		public static void LoadLocal() {
		}

		/// <summary>
		/// Clears isDataLoaded first, then loads build index 0 in Single mode, which replaces every
		/// loaded scene.
		/// </summary>
		private static void ReloadScene() {
			isDataLoaded = false;
			SceneManager.LoadScene(0, LoadSceneMode.Single);
		}

		/// <summary>
		/// Used as the yes action of the sign-in prompt in CheckSignedIn, so the sign-in result
		/// reaches OnCloudOnceSignedInResult.
		/// </summary>
		private static void SignedInCloudOnce() {
			SignInCloud(OnCloudOnceSignedInResult);
		}

		/// <summary>
		/// Every outcome uses the cloud name as the title. SUCCESS gets the success text,
		/// ERROR_NETWORK_FAILED gets the connection hint, and any other code gets the generic
		/// failure text.
		/// </summary>
		private static void OnCloudOnceSignedInResult(RESULT_CODE eResult) {
			switch (eResult) {
				case RESULT_CODE.SUCCESS:
					UIPopupOk.RequestOpen(CLOUD_SIGNED_IN_RESULT_TITLE, CLOUD_SUCCESS_SIGNED_IN_MESSAGE, null);
					break;
				case RESULT_CODE.ERROR_NETWORK_FAILED:
					UIPopupOk.RequestOpen(CLOUD_SIGNED_IN_RESULT_TITLE, CHECK_NETWORK_CONNECTION_MESSAGE, null);
					break;
				default:
					UIPopupOk.RequestOpen(CLOUD_SIGNED_IN_RESULT_TITLE, CLOUD_FAILED_SIGNED_IN_MESSAGE, null);
					break;
			}
		}

		/// <summary>
		/// Any result other than SUCCESS shows the connection hint, whatever the actual code.
		/// </summary>
		private static void OnCloudOnceSaveComplete(RESULT_CODE eResult) {
			switch (eResult) {
				case RESULT_CODE.SUCCESS:
					UIPopupOk.RequestOpen(CLOUD_BACKUP_SUCCESS_TITLE, CLOUD_BACKUP_SUCCESS_MESSAGE, null);
					break;
				default:
					UIPopupOk.RequestOpen(CLOUD_BACKUP_FAILED_TITLE, CHECK_NETWORK_CONNECTION_MESSAGE, null);
					break;
			}
		}

		private static void OnCloudOnceLoadComplete(RESULT_CODE eResult) {
			switch (eResult) {
				case RESULT_CODE.SUCCESS:
					// The restore popup's OK action opens a second popup, whose OK action quits.
					UIPopupOk.RequestOpen(CLOUD_LOAD_SUCCESS_TITLE, CLOUD_LOAD_SUCCESS_MESSAGE, () => {
						UIPopupOk.RequestOpen(RESTART_GAME_TITLE, RESTART_GAME_MESSAGE, QuitApplication);
					});
					break;
				default:
					UIPopupOk.RequestOpen(CLOUD_LOAD_FAILED_TITLE, CHECK_NETWORK_CONNECTION_MESSAGE, null);
					break;
			}
		}

		public static void AskSaveCloud() {
			// Declining passes null, so nothing happens and no save is attempted.
			UIPopupYesNo.RequestOpen(CLOUD_BACKUP_TITLE, CLOUD_BACKUP_MESSAGE, SaveCloudOnce, null);
		}

		public static void AskLoadCloud() {
			UIPopupYesNo.RequestOpen(CLOUD_LOAD_TITLE, CLOUD_LOAD_MESSAGE, LoadCloudOnce, null);
		}

		public static void SaveCloudOnce() {
			if (CheckSignedIn(true) == false) {
				return;
			}

			SaveCloud(OnCloudOnceSaveComplete);
		}

		public static void LoadCloudOnce() {
			if (CheckSignedIn(true) == false) {
				return;
			}

			LoadCloud(OnCloudOnceLoadComplete);
		}

		/// <summary>
		/// Returns the sign-in state. With argNotice true, a signed-out user is also offered
		/// sign-in. The return is still false in that case, so callers stop at once.
		/// </summary>
		public static bool CheckSignedIn(bool argNotice = false) {
			if (Cloud.IsSignedIn == false) {
				if (argNotice == true) {
					UIPopupYesNo.RequestOpen(CLOUD_NOT_SIGNED_IN_TITLE, CLOUD_NOT_SIGNED_IN_MESSAGE, SignedInCloudOnce, null);
				}

				return false;
			}

			return true;
		}

		/// <summary>
		/// ObnenorSDKManager.Exit is tried first; Application.Quit runs only when it returns false.
		/// </summary>
		public static void QuitApplication() {
			if(ObnenorSDKManager.Exit() == false)
      			Application.Quit();
		}
	}

}
