// Stand-in for the maker's licence web service, which can't be reached here: an HttpMessageHandler
// that answers every request with the service's refusal ("false"), and keeps what it was sent.
// Nothing in the app uses it; tests hand it to LicenseAPI through Globals.Client.
using System.Net;

namespace VideoJoiner.Stubs;

public class RefusingLicenseServer : HttpMessageHandler
{
    public List<(Uri Uri, string Form)> Requests { get; } = new List<(Uri Uri, string Form)>();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add((request.RequestUri, await request.Content.ReadAsStringAsync(cancellationToken)));
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("false") };
    }
}
