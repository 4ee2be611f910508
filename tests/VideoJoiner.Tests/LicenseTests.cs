/*
 * Checks LicenseAPI against a stub HTTP handler installed as the shared Globals.Client, which
 * records each request's URI and form body so tests can assert which endpoint was called and with
 * what fields. Each test gets a fresh handler and API from the constructor. Dispose deletes the
 * licence file so a file written by one test cannot make the next test's first check reach the
 * server.
 */
using VideoJoiner.Classes;
using VideoJoiner.License;
using VideoJoiner.Stubs;

namespace VideoJoiner.Tests;

public class LicenseTests : IDisposable
{
    private readonly RefusingLicenseServer _server = new RefusingLicenseServer();
    private readonly string _licenceFile;
    private readonly LicenseAPI _api;

    public LicenseTests()
    {
        // TestMedia moves the app data folder to a temp folder.
        _licenceFile = Path.Combine(TestMedia.Folder, "config", "Valtevia", "VideoJoiner_2", "VideoJoiner_2.dat");
        // Globals.Client is static, so each constructor replaces it for every test that follows.
        Globals.Client = new HttpClient(_server);
        _api = new LicenseAPI();
    }

    public void Dispose() => File.Delete(_licenceFile);

    [Fact]
    public async Task StoredLicenceIsCheckedWithTheServiceAndRefused()
    {
        Assert.False(await _api.IsHaveValidLicense());
        // With no stored licence the check gives false without any request to the service.
        Assert.Empty(_server.Requests);

        _api.CreateFile("00:11:22:33:44:55", "SALE1", "videojoiner");
        Assert.False(await _api.IsHaveValidLicense());

        var (uri, form) = Assert.Single(_server.Requests);
        Assert.Equal("https://customerapi.valtevia.com/api/islicensevalid", uri.AbsoluteUri);
        // The MAC address colons arrive form-encoded as %3A.
        Assert.Equal("macaddr=00%3A11%3A22%3A33%3A44%3A55&salecode=SALE1&prodcode=videojoiner", form);
    }

    [Fact]
    public async Task RefusedRegistrationStoresNoLicence()
    {
        Assert.False(await _api.RegisterBonus("Ann", "ann@example.com", "SALE1"));

        Assert.EndsWith("/registerbonus", Assert.Single(_server.Requests).Uri.AbsoluteUri);
        Assert.False(File.Exists(_licenceFile));
    }

    [Fact]
    public async Task RefusedSaleAndBonusCodeQueriesGiveFalse()
    {
        Assert.False(await _api.IsSaleOpen("SALE1"));
        Assert.False(await _api.CreateBonusCode("Ann", "ann@example.com"));

        Assert.Equal(new[] { "issaleopen", "createbonuscode" }, _server.Requests.Select(request => request.Uri.Segments.Last()));
    }
}
