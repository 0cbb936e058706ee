/*
 * Holds result codes and a short-backed PersistenceType; the DISABLECLOUDONCE symbol and the
 * warning 649 suppression apply only to this file.
 */
#define DISABLECLOUDONCE

using UnityEngine;

#pragma warning disable 649

namespace ObvaTro.CloudOnce {
	public enum PersistenceType : short
	{
		Latest,
		Highest,
		Lowest,
	}

	public enum RESULT_CODE
	{
		SUCCESS,
		ERROR_UNKNOWN,
		ERROR_NOT_SIGNED_IN,
		ERROR_NETWORK_FAILED,
		ERROR_DATA_NOT_LOADED,
	}
}
