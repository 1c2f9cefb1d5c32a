using System;

/// <summary>
/// Checks a purchase receipt. Done gets (product id, transaction id, user data), failed gets
/// (transaction id, recoverable, user data); user data is what verifyPayment was given.
/// </summary>
public interface IVerifyPaymentSender
{
	Action<string, string, object> onPaymentVerificationDone {get; set;}
	Action<string, bool, object> onPaymentVerificationFailed {get; set;}

	void verifyPayment(string base64Receipt, string transactionId, object userData);
}
