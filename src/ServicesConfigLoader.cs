/*
 * Fetches the services config with a GET request to the given URL and deserializes it into
 * ServicesConfig. The result is cached in a static field shared by every instance. After that
 * first success, getConfig answers immediately from the cache. A non-200 status or an empty body
 * is reported as null and not cached, so the next call tries the server again.
 */
using System;
using UnityEngine;

public class ServicesConfigLoader : IServicesConfigLoader
{
    private const string configFileName = "";
    private static ServicesConfig _config = null;

    private IAsyncHttpClient _httpClient;
    private IHomeThreadHelper _homeThreadHelper;
    private IPandaSerializationAggregator _serializer;
    private string _configUrl;
    private ILog _log;

    public ServicesConfigLoader(IAsyncHttpClient httpClient, string configUrl, IHomeThreadHelper homeThreadHelper, IPandaSerializationAggregator serializer, ILog log)
    {
        _httpClient = httpClient;
        _homeThreadHelper = homeThreadHelper;
        _serializer = serializer;
        _configUrl = configUrl;
        _log = log;
    }

    public void getConfig(Action<ServicesConfig> onConfigLoad)
    {
        if (_config != null) 
        {
            onConfigLoad(_config);
            return;
        }
        
        // Calls made before the first response arrives each send their own request.
        loadFromServer((string configRaw) => {
            if (string.IsNullOrEmpty(configRaw))
            {
                onConfigLoad(null);
                return;
            }

            ServicesConfig newconfig = jsonDeserialize(configRaw);
            _config = newconfig;
            onConfigLoad(newconfig);
        });
    }

    private void loadFromServer(Action<string> onLoadComplete)
    {
        AsyncHttpRequest request = new AsyncHttpRequest(AsyncHttpRequest.Method.GET, _configUrl);
        request.callback = (AsyncHttpRequest asyncRequest, int code, string body) => 
        {
            // The callback is passed through _homeThreadHelper.execute before onLoadComplete runs,
            // rather than being invoked directly from the HTTP callback.
            _homeThreadHelper.execute((object obj) => 
            {
                onLoadComplete(code == 200 ? body : null);
            });
        };

        _log.Log(string.Format("Loading config file: {0}", _configUrl));
        _httpClient.asyncSend(request);
    }

    private ServicesConfig jsonDeserialize(string configRaw)
    {
        return (ServicesConfig)_serializer.deserialize<ServicesConfig>(configRaw);
    }
}
