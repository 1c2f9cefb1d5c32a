/*
 * Sends HTTP requests built from an AsyncHttpRequest, either inline or on a thread-pool worker,
 * and always ends by handing the status code and body to the request's callback. Only POST
 * requests with a non-empty body upload anything; that body is sent as UTF-8 form data.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;

public class AsyncHttpClient : IAsyncHttpClient
{
    public void asyncSend(AsyncHttpRequest request)
    {
        // The callback is then invoked on the pool thread, not the caller's thread.
        ThreadPool.QueueUserWorkItem(new WaitCallback(httpRequest), request);
    }

    public void send(AsyncHttpRequest request)
    {
        httpRequest(request);
    }

    private void httpRequest(object parameters)
    {
        var request = parameters as AsyncHttpRequest;

        // These defaults reach the callback whenever no response arrives: status 0 and an empty
        // body.
        int statusCode = 0;
        string responseBody = string.Empty;

        var webRequest = WebRequest.Create(request.url);
        webRequest.Method = request.method.ToString();
        try
        {
            // GET requests, and POSTs with a null or empty body, skip the upload and go straight
            // to reading the response.
            if(request.method == AsyncHttpRequest.Method.POST && !String.IsNullOrEmpty(request.body))
            {
                var encoding = new System.Text.UTF8Encoding();
                var i = encoding.GetBytes(request.body);
                
                // ContentLength must be set before GetRequestStream is opened.
                webRequest.ContentLength = i.Length;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                using (var inputStream = webRequest.GetRequestStream())
                {
                    inputStream.Write(i, 0, i.Length);
                }
            }
            HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
            statusCode = (int)response.StatusCode;
            using(Stream stream = response.GetResponseStream())
            {
                using(StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                {
                    responseBody = reader.ReadToEnd();
                }
            }
        }
        catch(WebException ex)
        {
            // Only WebException is caught. For error statuses such as 404 the code is kept, but
            // the body stays empty because the error response stream is not read.
            HttpWebResponse response = (HttpWebResponse)ex.Response;
            if(response != null)
            {
                statusCode = (int)response.StatusCode;
                response.Close();
            }
        }
        
        // A request without a callback is still sent; its result is just dropped.
        if(request.callback != null)
        {
            request.callback(request, statusCode, responseBody);
        }
    }
}
