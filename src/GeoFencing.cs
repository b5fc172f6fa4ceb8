/*
 * Resolves the player's country for a geofence check, first with a web geolocation lookup and then
 * with the device GPS through NativeTools. FetchCountryName needs network reachability before it
 * starts. It downloads a JSON reply, reads country_name and stores it in the static CountryName.
 * If the lookup throws or returns nothing, it falls back to GPS, and the caller's callbacks report
 * the country, missing GPS permission or no connection. All state is static and shared by every
 * caller, and the two public flags are read and set by callers.
 */
using System.Net.Sockets;
using System;
using System.Net;
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
public class GeoFencing
{
    public delegate void OnCountryReceived(string country);
    public delegate void OnNoGPSPermission();
    public delegate void OnNoInternetConnection();

    public static bool IsEnabled = false;
    public static bool IsUserCountryAuthenticated = false;

    private static string _responseString;
    public static string CountryName = "";
    public static string CountryCode = "";

    /// <summary>
    /// Returns the first IPv4 entry of the host's resolved addresses in list order, or an empty
    /// string when there are only IPv6 addresses or none at all.
    /// </summary>
    public static string GetLocalIpAddress()
    {
        var host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (var ip in host.AddressList)
        {
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                return ip.ToString();
            }
        }
        return string.Empty;
    }

    public static void FetchCountryName(OnCountryReceived onCountryReceived, OnNoGPSPermission onNoGPSPermission, OnNoInternetConnection onNoInternetConnection)
    {
        if (IsInternetConnected())
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // The lookup uses the address the request arrives from.
                    _responseString = client.DownloadString("http://freegeoip.net/json/");
                }
                // The value's text form can carry surrounding quotation marks, which Trim strips,
                // so only the bare country name is stored.
                CountryName = GetFieldFromJsonString(_responseString, "country_name").Trim(new char[] { '"' });
            }

            catch (System.Exception exc)
            {
                UnityEngine.Debug.LogError("GeoFencing: Coutry coulldnt be fecthed from url Falling back to GPS " + exc);
                // Any failure here, whether a download error or a missing field, clears
                // CountryName so the check below takes the GPS path.
                CountryName = string.Empty;
            }

            if(string.IsNullOrEmpty(CountryName))
            {
                // The GPS result goes straight to the caller's onCountryReceived and bypasses
                // CountryName here. The permission and no-internet callbacks are optional because
                // they are null-checked.
                if (NativeTools.Instance.IsGPSEnabled())
                    NativeTools.Instance.GetGeoLocation(onCountryReceived);
                else if (onNoGPSPermission != null)
                    onNoGPSPermission();
            }
            else
            {
                onCountryReceived(CountryName);
            }
        } else if(onNoInternetConnection != null)
        {
            onNoInternetConnection();
        }

    }

    public static bool IsInternetConnected()
    {
        // Counts carrier data and local network as connected, and every other reachability value,
        // such as NotReachable, as offline.
        if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork || UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork )
        {
            return true;
        }
        return false;
    }


    private static string GetFieldFromJsonString(string jsonstring, string field)
    {
        fsData jsonData = fsJsonParser.Parse(jsonstring);
        Dictionary<string, fsData> jsonObject = jsonData.AsDictionary;
        // A field missing from the object makes the dictionary indexer throw KeyNotFoundException,
        // which FetchCountryName catches.
        return jsonObject[field].ToString();
    }

    public static bool IsCoutryAllowed(string country)
    {
        return true;
    }
}
}
