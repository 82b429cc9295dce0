using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// Fetches text over HTTP for coroutines: GetJsonParams ends once onLoaded has the text (null when
/// the request fails), so requests yielded one after another finish in order.
/// </summary>
public class WebRequestService : SceneSingletonMonoBehaviour<WebRequestService>
{
    static readonly HttpClient client = new HttpClient();

    public IEnumerator GetJsonParams(string url, Action<string> onLoaded)
    {
        Task<string> request = client.GetStringAsync(url);
        while (!request.IsCompleted)
        {
            yield return null;
        }
        onLoaded(request.Status == TaskStatus.RanToCompletion ? request.Result : null);
    }
}
