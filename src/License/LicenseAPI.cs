/*
 * Calls a remote customer API through the shared Globals.Client to check and register licences,
 * and keeps a local three-line record that ties a licence to this machine. RegisterBonus posts
 * form data and, when the reply is true, calls CreateFile. CreateFile writes the network address,
 * sale code and product code to a .dat file under ApplicationData. IsHaveValidLicense later reads
 * that file and posts its lines back for checking. Each request method returns false unless the
 * status is 2xx and the body parses as true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace VideoJoiner.License;

public class LicenseAPI
{
    private const string BaseCustomerAPI = "https://customerapi.valtevia.com/api/";

    /// <summary>
    /// This is the shared client from Globals, so cookies set by one call are sent on later calls,
    /// and a 3xx reply counts as failure here.
    /// </summary>
    HttpClient _client = Classes.Globals.Client;

    // check for license validity
    public async Task<bool> IsHaveValidLicense()
    {
        // Must match the path CreateFile writes. If no file is there, the method returns false
        // without any network call.
        string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Classes.Globals.COMPANY_NAME, Classes.Globals.APP_NAME, $"{Classes.Globals.APP_NAME}.dat");

        // Read the file
        if (!File.Exists(file))
        {
            return false;
        }

        var content = File.ReadAllText(file);
        // Expects at least three lines, in the order CreateFile writes them; fewer lines make the
        // indexing below throw. Splitting on '\n' alone keeps any '\r' at the end of a line.
        var arr = content.Split('\n');
        string macAddress = arr[0];
        string saleCode = arr[1];
        string prodCode = arr[2];


        var data = new[]
        {
            new KeyValuePair<string,string>("macaddr", macAddress),
            new KeyValuePair<string,string>("salecode", saleCode),
            new KeyValuePair<string, string>("prodcode", prodCode)
        };

        var requestData = new FormUrlEncodedContent(data);

        var request = new HttpRequestMessage(HttpMethod.Post, BaseCustomerAPI + "islicensevalid") { Content = requestData };

        var response = await _client.SendAsync(request);

        if (response.IsSuccessStatusCode)
        {
            // Convert.ToBoolean accepts only "True" or "False", ignoring case and surrounding
            // whitespace. Any other body throws FormatException rather than returning false.
            if(Convert.ToBoolean(await response.Content.ReadAsStringAsync()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    public async Task<bool> CreateBonusCode(string custname, string custemail)
    {
        var data = new[]
        {
            new KeyValuePair<string,string>("custname", custname),
            new KeyValuePair<string,string>("custemail", custemail),
            new KeyValuePair<string,string>("prodcode", "videojoiner")
        };

        var requestData = new FormUrlEncodedContent(data);

        var request = new HttpRequestMessage(HttpMethod.Post, BaseCustomerAPI + "createbonuscode") { Content = requestData };

        var response = await _client.SendAsync(request);

        if (response.IsSuccessStatusCode)
        {
            if (Convert.ToBoolean(await response.Content.ReadAsStringAsync()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    // check if salecode is valid and open for registration
    public async Task<bool> IsSaleOpen(string salecode)
    {
        var data = new[]
        {
            new KeyValuePair<string,string>("salecode", salecode)
        };

        var requestData = new FormUrlEncodedContent(data);

        var request = new HttpRequestMessage(HttpMethod.Post, BaseCustomerAPI + "issaleopen") { Content = requestData };

        var response = await _client.SendAsync(request);

        if (response.IsSuccessStatusCode)
        {
            if (Convert.ToBoolean(await response.Content.ReadAsStringAsync()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    // Register bonus for defined plan
    public async Task<bool> RegisterBonus(string custname, string custemail, string salecode)
    {
        NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
        // Takes the first interface in the order the OS lists them. PhysicalAddress.ToString gives
        // hex digits without separators, e.g. 001A2B3C4D5E, and this exact string is stored and
        // later sent back.
        var macAddress = Convert.ToString(interfaces[0].GetPhysicalAddress());

        var data = new[]
        {
            new KeyValuePair<string,string>("macAddr", macAddress),
            new KeyValuePair<string,string>("salecode", salecode),
            new KeyValuePair<string, string>("prodcode", "listjanitorfree"),
            new KeyValuePair<string, string>("custname", custname),
            new KeyValuePair<string, string>("custemail", custemail)
        };

        var requestData = new FormUrlEncodedContent(data);

        var request = new HttpRequestMessage(HttpMethod.Post, BaseCustomerAPI + "registerbonus") { Content = requestData };

        var response = await _client.SendAsync(request);

        if (response.IsSuccessStatusCode)
        {
            if (Convert.ToBoolean(await response.Content.ReadAsStringAsync()))
            {
                // The file is written only after the server accepts, so a refused registration
                // leaves any earlier file untouched. The product code stored is the one posted
                // above.
                CreateFile(macAddress, salecode, "listjanitorfree");
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    // Create the file
    public bool CreateFile(string macAddr, string saleCode, string prodCode)
    {
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Classes.Globals.COMPANY_NAME, Classes.Globals.APP_NAME, $"{Classes.Globals.APP_NAME}.dat");
        // Lines are joined with '\n' and have no trailing newline, so Split('\n') in
        // IsHaveValidLicense yields exactly three parts unless a value itself contains '\n'.
        string file = macAddr + "\n" + saleCode + "\n" + prodCode;


        string dirPath = Path.GetDirectoryName(path);

        // Create the directory if it does not exist
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }

        // Replaces any earlier record. The method returns true whenever no exception is thrown.
        File.WriteAllText(path, file);

        return true;
    }
}
