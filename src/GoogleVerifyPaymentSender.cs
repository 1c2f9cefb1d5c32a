using System;

/// <summary>
/// Checks a Google Play purchase with the game server (PandaService.AndroidPaymentVerifyPath). The
/// purchase data (the transaction id here) and its signature (the receipt) are posted as
/// "purchase" and "purchase_sig" with the AUTH token; the server answers a
/// PaymentVerificationResponse. ok = 1 means verified, and the product id is read from the purchase
/// data. A network error is retried like the PandaService requests; when the retries run out, or the
/// server does not answer 200 with a readable response, the failure is recoverable, otherwise the
/// response's recoverable flag decides.
/// </summary>
public class GoogleVerifyPaymentSender : IVerifyPaymentSender
{
	private class VerifyContext
	{
		public string transactionId;
		public object userData;
	}

	private ILog log_;
	private PandaService pandaService_;
	private IAsyncHttpClient httpClient_;
	private IScheduler scheduler_;
	private IPandaSerializationAggregator serializer_;

	public Action<string, string, object> onPaymentVerificationDone { get; set; }
	public Action<string, bool, object> onPaymentVerificationFailed { get; set; }

	public GoogleVerifyPaymentSender(ILog log, PandaService pandaService, IAsyncHttpClient httpClient, IScheduler scheduler, IPandaSerializationAggregator serializer)
	{
		log_ = log;
		pandaService_ = pandaService;
		httpClient_ = httpClient;
		scheduler_ = scheduler;
		serializer_ = serializer;
	}

	public void verifyPayment(string base64Receipt, string transactionId, object userData)
	{
		Fields fields = new Fields();
		fields.Add(Fields.FieldsType.Purchase, transactionId);
		fields.Add(Fields.FieldsType.AndroidSignature, base64Receipt);
		fields.Add(Fields.FieldsType.Auth, pandaService_.authToken);

		AsyncHttpRequest request = pandaService_.makeRequest(PandaService.AndroidPaymentVerifyPath, fields, false);
		request.callback = onVerifyResponse;
		request.extra = new RequestExtra { retries = PandaService.RetriesCount, userData = new VerifyContext { transactionId = transactionId, userData = userData } };
		httpClient_.asyncSend(request);
	}

	private void onVerifyResponse(AsyncHttpRequest sourceRequest, int statusCode, string body)
	{
		log_.Log(String.Format("Payment verification response ({0}): {1}", statusCode, body));

		RequestExtra extra = sourceRequest.extra as RequestExtra;
		VerifyContext context = extra.userData as VerifyContext;
		extra.retries--;

		if (statusCode == 0 && extra.retries > 0) // Network error
		{
			log_.Log(String.Format("Payment verification failed! Attempts left: {0}", extra.retries));
			scheduler_.schedule(PandaService.RetryTimeoutMs, (_) =>
			{
				httpClient_.asyncSend(sourceRequest);
			}, null);
			return;
		}

		PaymentVerificationResponse response = null;
		if (statusCode == 200)
		{
			try
			{
				response = serializer_.deserialize<PaymentVerificationResponse>(body);
			}
			catch (Exception)
			{
			}
		}

		if (response == null)
		{
			log_.LogError("Payment verification: no valid server response");
			failed(context, true);
			return;
		}

		if (response.ok != 1)
		{
			log_.Log("Payment verification: purchase rejected: " + response.message);
			failed(context, response.recoverable != 0);
			return;
		}

		string productId = null;
		try
		{
			AndroidPurchaseData purchase = serializer_.deserialize<AndroidPurchaseData>(context.transactionId);
			if (purchase != null)
				productId = purchase.productId;
		}
		catch (Exception)
		{
		}

		if (onPaymentVerificationDone != null)
			onPaymentVerificationDone(productId ?? string.Empty, context.transactionId, context.userData);
	}

	private void failed(VerifyContext context, bool recoverable)
	{
		if (onPaymentVerificationFailed != null)
			onPaymentVerificationFailed(context.transactionId, recoverable, context.userData);
	}
}
