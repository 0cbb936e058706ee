using UnityEngine;

[System.Serializable]
public class JsonData
{
	public string orderId;
	public string packageName;
	public string productId;
	public long purchaseTime;
	public int purchaseState;
	public string purchaseToken;
}

[System.Serializable]
public class PayloadData
{
	public JsonData JsonData;

	// The Signature is not directly deserialized here because JsonUtility
	// only supports use of base64 strings, and we'd have to convert before
	// and after modifying the signature.
	public string signature;
	public string json;

	/// <summary>
	/// The outer fields are parsed first. Then the json field, which holds JSON as plain text, is
	/// parsed into JsonData.
	/// </summary>
	public static PayloadData FromJson(string json)
	{
		var payload = JsonUtility.FromJson<PayloadData>(json);
		payload.JsonData = JsonUtility.FromJson<JsonData>(payload.json);

		return payload;
	}
}

[System.Serializable]
public class GooglePurchase
{
	public PayloadData PayloadData;

	public string Store;

	public string TransactionID;
	public string Payload;

	/// <summary>
	/// Three levels: the receipt, then its Payload string, then that payload's json string.
	/// </summary>
	public static GooglePurchase FromJson(string json)
	{
		var purchaseInfo = JsonUtility.FromJson<GooglePurchase>(json);

		// The developer payload, however, is encoded as JSON and needs to be
		// deserialized into memory as its own object.
		purchaseInfo.PayloadData = PayloadData.FromJson(purchaseInfo.Payload);

		return purchaseInfo;
	}
}
