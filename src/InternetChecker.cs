/*
 * Tests connectivity with an async GET to a fixed URL. The caller's onAnswer gets true only for
 * status 200; any other code, or 0 when nothing answered, reports false.
 */
using System;

public class InternetChecker
{
    private const string urlForCheckConnection = "http://www.google.com";
    private const int successStatusCode = 200;
    
    private IAsyncHttpClient httpClient;
    /// <summary>
    /// One request object is reused by every check; only its callback is replaced each time.
    /// </summary>
    private AsyncHttpRequest httpRequest = new AsyncHttpRequest(AsyncHttpRequest.Method.GET, urlForCheckConnection);
    
    public InternetChecker(IAsyncHttpClient httpClient_)
    {
        httpClient = httpClient_;
    }
    
    public void CheckConnection(System.Action<bool> onAnswer)
    {
        httpRequest.callback = (request, statusCode, body) =>
        {
            onAnswer(statusCode == successStatusCode);
        };
        httpClient.asyncSend(httpRequest);  
    }
}
