/// <summary>
/// Sends HTTP requests; asyncSend returns at once and the request's callback runs when the answer
/// has come, send blocks until then.
/// </summary>
public interface IAsyncHttpClient
{
	void asyncSend(AsyncHttpRequest request);
	void send(AsyncHttpRequest request);
}
