using Microsoft.AspNet.SignalR.Client.Http;
using Microsoft.AspNet.SignalR.Client;

namespace CyveLia.Service
{
// https://stackoverflow.com/questions/9665461/xamarin-localhost-certificate-on-android-emulator/70175281#70175281
//https://stackoverflow.com/questions/61596460/httpclient-on-net-6-0-android-fails-to-connect

// You can use custom http client to connect with specific clients.
internal class CustomHttpClient : IHttpClient
{
private readonly DefaultHttpClient m_httpClient = new DefaultHttpClient();

public void Initialize(IConnection connection)
{
m_httpClient.Initialize(connection);
}

public System.Threading.Tasks.Task<IResponse> Get(string url, Action<IRequest> prepareRequest , bool isLongRunning)
{
var uri = new Uri(url);
#if DEBUG && ANDROID
                var builder = new UriBuilder(uri);

                if (AppHelper.IsAndroidEmulator)
                    builder.Host = "10.0.2.2";

                url = builder.ToString();
#elif DEBUG && IOS
                var builder = new UriBuilder(uri);

                if (AppHelper.IsiOsSimulator)
                    builder.Host = "localhost";

                url = builder.ToString();
#endif
return m_httpClient.Get(url, prepareRequest, isLongRunning);
}

public System.Threading.Tasks.Task<IResponse> Post(string url, Action<IRequest> prepareRequest, IDictionary<string,string> postData, bool isLongRunning)
{
return m_httpClient.Post(url, prepareRequest, postData, isLongRunning);
}
}
}
