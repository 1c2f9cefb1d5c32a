/// <summary>
/// Field-only classes for a payment verification reply, its nested status and receipt, and an
/// Android purchase record. Number fields start at 0 and object references at null.
/// </summary>
public class PaymentVerificationResponse
{
    public int ok = 0;
    public string transaction;
    public int recoverable = 0;
    public string message;
    public string data;
    public string purchase;
    public PaymentVerificationData dataObject = null;
    public string sig;
}

public class PaymentVerificationData
{
    public int status = 0;
    public PandaService.Receipt receipt = null;
}

public class AndroidPurchaseData
{
    public int purchaseState = 0;
    public string orderId;
    public string packageName;
    public string purchaseToken;
    public long purchaseTime = 0;
    public string productId;
}
