/*
 * Gates the splash screen on the player's country through GeoFencing, and shows a prompt panel
 * (GO) whenever it cannot go on. Awake starts the lookup only when geofencing is enabled, and
 * loads the selected language first so the prompt texts can be localized. Each callback given to
 * FetchCountryName reconfigures the same title, button text and button action. The possible
 * prompts are: wait for connectivity, open GPS settings, retry after an empty result, or quit for
 * a refused country. An allowed, non-empty country marks the user authenticated and hides the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
public class LocationManager : MonoBehaviour  {

    public DragonFireText Title;
    public DragonFireText ActionButtonText;
    public GameObject GO;
    public Button ActionButton;
    private void Awake()
    {
        if (GeoFencing.IsEnabled)
        {
            if (!LocalizationManager.Instance.IsLanguageLoaded)
            {
                LocalizationManager.Instance.LoadLanguage(LocalizationManager.Instance.SelectedLanaguage);
            }

            GeoFencing.FetchCountryName(onCountryReceived, onNoGPSPermission, onNoInternetConnection);
        }

    }

    private void onNoInternetConnection()
    {
        // The panel is not shown here. The coroutine silently waits and then repeats the whole
        // fetch.
        StartCoroutine(Co_WaitForinternet());
    }

    private System.Collections.IEnumerator Co_WaitForinternet()
    {
        // Polls once per frame until reachability reports carrier data or local network.
        while (!GeoFencing.IsInternetConnected())
        {
            yield return null;
        }
        GeoFencing.FetchCountryName(onCountryReceived, onNoGPSPermission, onNoInternetConnection);


    }

    private void onNoGPSPermission()
    {
        Title.Text = LocalizationManager.Instance.GetText("DF_SPLASH_GEOFENCING_ENABLE_LOCATION");

        ActionButtonText.Text = LocalizationManager.Instance.GetText("DF_SPLASH_GEOFENCING_OPEN_SETTINGS");
        // Clearing first keeps earlier prompts' actions from also firing on the next press.
        ActionButton.onClick.RemoveAllListeners();
        ActionButton.onClick.AddListener(delegate
        {
            // Passing onCountryReceived means the GPS result comes back through the same handler
            // as a web lookup.
            NativeTools.Instance.AskForGPS(onCountryReceived);
        });

        GO.SetActive(true);
    }

    private System.Collections.IEnumerator Co_WaitForGPSAccess()
    {
        if (!NativeTools.Instance.IsGPSEnabled())
        {
            yield return null;
        }
            
        NativeTools.Instance.GetGeoLocation(onCountryReceived);
       
    }

    private void onCountryReceived(string country)
    {
        // An empty result from either the web or the GPS path lands here. Retry restarts from the
        // web lookup, not from GPS.
        if (string.IsNullOrEmpty(country))
        {
            Title.Text = LocalizationManager.Instance.GetText("DF_SPLASH_GEOFENCING_COUNTRY_ERROR");

            ActionButtonText.Text = LocalizationManager.Instance.GetText("DF_SPLASH_GEOFENCING_RETRY");
            ActionButton.onClick.RemoveAllListeners();
            ActionButton.onClick.AddListener(delegate
            {
                GeoFencing.FetchCountryName(onCountryReceived, onNoGPSPermission, onNoInternetConnection);
            });

            GO.SetActive(true);
            return;
        }
        Debug.Log("AssetListner::OnCountryNameReceived country name is " + country);
        // Storing the country here also records GPS results, which FetchCountryName leaves out of
        // CountryName.
        GeoFencing.CountryName = country;
        if (GeoFencing.IsCoutryAllowed(country))
        {
            GeoFencing.IsUserCountryAuthenticated = true;
            GO.SetActive(false);
        }
        else
        {
            Title.Text = LocalizationManager.Instance.GetText("DF_SPLASH_GEOFENCING_RESTRICTED_COUNTRY");

            ActionButtonText.Text = LocalizationManager.Instance.GetText("DF_SPLASH_GEOFENCING_QUIT");
            ActionButton.onClick.RemoveAllListeners();
            ActionButton.onClick.AddListener(delegate
            {
                Application.Quit();
            });

            GO.SetActive(true);
        }

    }
}
}
