/*
 * Collects analytics events in memory, fetches an event configuration for the space from the
 * services backend, and periodically posts batches of configured events as JSON. LogEvent builds
 * each event dictionary and files it into either the send queue (eventList) or a holding list,
 * depending on whether its type appears in the configured tags. InitializeDNA must run first: it
 * requests the configuration and binds eventList into the dataToSend envelope. A successful
 * configuration response moves matching held events into the queue, fixes their timestamps and
 * starts the send loop. After each post's response, the loop waits timeIntervalToSendEvent seconds
 * and sends again, putting failed batches back at the front of the queue.
 */
using PrivoTro.DragonFire;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace PrivoTro.DragonFire
{
  public class DNAManager : OnDemandSingletonMonoBehaviour<DNAManager>
  {
    /// <summary>
    /// Format of createdDate; GetEventWithTimeUpdatedToOnlineUTC parses with the same string to
    /// tell an already converted timestamp from a raw fixedTime one.
    /// </summary>
    const string UTCFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ";

    /// <summary>
    /// Serves two roles: the delay between configuration retries once the immediate ones are used
    /// up, and the fallback send period when the configuration lacks sendPeriodSeconds.
    /// </summary>
    const int TIME_TO_WAIT_BEFORE_RETRY_AFTER_EVENT_CONFIG_FAILED = 30;
    /// <summary>
    /// Failures 1 through 3 retry at once; the fourth and later each wait. The failure counter is
    /// never reset.
    /// </summary>
    const int INITIAL_EVENT_CONFIG_REQUEST_COUNT = 3;

    /// <summary>
    /// Envelope serialized for every post, with "info" and "events" keys; "events" holds the
    /// eventList object itself, so serialization sees the queue as it is at that moment.
    /// </summary>
    Dictionary<string, object> dataToSend;
    List<object> eventList;
    /// <summary>
    /// Snapshot of the batch in flight, cleared on success and put back at the front of eventList
    /// on error.
    /// </summary>
    List<object> eventsWaitingForResponse;

    /// <summary>
    /// seqId given to the next event; it starts at 0 and rises by one per LogEvent call, whichever
    /// list the event lands in.
    /// </summary>
    int sequenceId = 0;
    int eventConfigFailedCount = 0;

    /// <summary>
    /// Empty until a configuration response arrives, so every event logged before then goes to the
    /// holding list.
    /// </summary>
    List<string> eventsConfiguredOnUbiservices = new List<string>();
    /// <summary>
    /// Re-examined only when a configuration arrives; events whose type is absent from the tags
    /// stay here and are never posted.
    /// </summary>
    List<object> eventsNotConfiguredOnUbiservices = new List<object>();

    /// <summary>
    /// Seconds between sends, replaced by sendPeriodSeconds from the configuration.
    /// </summary>
    long timeIntervalToSendEvent = 30;

    protected override bool DestroyOnLoad { get { return false; } }

    /// <summary>
    /// Must run before InitializeDNA, because ConfigureEventContainer stores the eventList created
    /// here into dataToSend.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      dataToSend = new Dictionary<string, object>();
      eventList = new List<object>();
    }

    /// <summary>
    /// The configuration request is asynchronous, so the envelope is filled before its response
    /// arrives and triggers the first send.
    /// </summary>
    public void InitializeDNA()
    {
      GetEventConfigurationFromUbiservices();
      ConfigureEventContainer();
    }

    public void LogEvent(string eventType, Dictionary<string, object> standardParams = null, Dictionary<string, object> customParams = null)
    {

      // The event takes sequenceId before the increment below, so the first logged event has seqId
      // 0.
      Dictionary<string, object> eventElement = getConfiguredEvent(eventType, standardParams, customParams);

      if (eventsConfiguredOnUbiservices.Contains(eventType))
      {
        eventList.Add(eventElement);
      }
      else
      {
        eventsNotConfiguredOnUbiservices.Add(eventElement);
      }

      IncrementSequenceId();
    }

    /// <summary>
    /// contexts is always an empty list; typeData and obj keys appear only when the matching
    /// dictionary is non-null.
    /// </summary>
    Dictionary<string, object> getConfiguredEvent(string eventType, Dictionary<string, object> standardParams, Dictionary<string, object> customParams)
    {
      Dictionary<string, object> configuredEvent = new Dictionary<string, object>();
      configuredEvent.Add(EventConstants.SeqIdKey, sequenceId);//seqId
      configuredEvent.Add(EventConstants.CreatedDateKey, getUTCISO8601DateFormat());//dob
      configuredEvent.Add(EventConstants.EventTypeKey, eventType);//type
      List<int> contextList = new List<int>();
      configuredEvent.Add(EventConstants.ContextsKey, contextList);//contexts

      if (standardParams != null)
      {
        configuredEvent.Add(EventConstants.StandardParametersKey, getConfiguredEventParam(standardParams));
      }

      if (customParams != null)
      {
        configuredEvent.Add(EventConstants.CustomParametersKey, getConfiguredEventParam(customParams));
      }

      return configuredEvent;
    }

    /// <summary>
    /// Copies parameters recursively: primitives and null pass through, nested dictionaries and
    /// each element of a list of dictionaries are copied by the same rules.
    /// </summary>
    Dictionary<string, object> getConfiguredEventParam(Dictionary<string, object> eventParams)
    {
      Dictionary<string, object> configuredParams = new Dictionary<string, object>();

      foreach (KeyValuePair<string, object> eventParam in eventParams)
      {
        if (eventParam.Value is string || eventParam.Value is int || eventParam.Value is uint || eventParam.Value is float || eventParam.Value is double || eventParam.Value is bool || eventParam.Value == null)
        {
          configuredParams.Add(eventParam.Key, eventParam.Value);
        }
        else if (eventParam.Value is Dictionary<string, object>)
        {
          Dictionary<string, object> dictionaryValue = eventParam.Value as Dictionary<string, object>;
          configuredParams.Add(eventParam.Key, getConfiguredEventParam(dictionaryValue));
        }
        else if (eventParam.Value is List<Dictionary<string, object>>)
        {
          List<Dictionary<string, object>> listOfDictionaries = eventParam.Value as List<Dictionary<string, object>>;
          List<Dictionary<string, object>> configuredListOfDictionaries = new List<Dictionary<string, object>>();
          foreach (Dictionary<string, object> dict in listOfDictionaries)
          {
            configuredListOfDictionaries.Add(getConfiguredEventParam(dict));
          }
          configuredParams.Add(eventParam.Key, configuredListOfDictionaries);
        }
        else
        {
          // Any other type, such as a long or a List<string>, is logged and the key is kept with a
          // null value.
          Debug.LogError("Invalid Event Parameter : Value is of type : " + (eventParam.Value != null ? eventParam.Value.GetType().ToString() : "null") + " : Value should be of type : Primitive || Dictionary<string, object> || List<Dictionary<string, object>>");
          configuredParams.Add(eventParam.Key, null);
        }
      }

      return configuredParams;
    }

    void IncrementSequenceId()
    {
      sequenceId++;
    }

    /// <summary>
    /// Before the online session starts this returns Time.fixedTime as a plain number string (for
    /// example "12.5"), which UpdateEventList later converts.
    /// </summary>
    string getUTCISO8601DateFormat()
    {
      string timeString = Time.fixedTime.ToString();

      if (Online.Instance.onlineSession.HasStarted())
      {
        timeString = GetUTCDateTimeFromOnlineTime(Online.Instance.GetTime());
      }

      return timeString;
    }

    string GetUTCDateTimeFromOnlineTime(uint onlineTime)
    {
      // onlineTime is seconds; multiplying by the long TicksPerSecond happens in long arithmetic,
      // so 90 gives epochStart plus 90 seconds.
      System.DateTime dateTime = Epoch.Epoch.epochStart + new TimeSpan(onlineTime * TimeSpan.TicksPerSecond);
      return dateTime.ToString(UTCFormatString, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// If authentication has expired, nothing is sent and another full interval is waited.
    /// </summary>
    IEnumerator ScheduleEventsToSend()
    {
      yield return new WaitForSeconds(timeIntervalToSendEvent);

      if (Online.Instance.vallaraAuthentication.IsExpired())
      {
        StartCoroutine(ScheduleEventsToSend());
      }
      else
      {
        SendEventToTheDNAServer();
      }
    }

    void SendEventToTheDNAServer()
    {
      if (eventList.Count > 0)
      {
        // Order matters: snapshot the batch, serialize while dataToSend still references the full
        // list, then clear; clearing first would post an empty batch.
        eventsWaitingForResponse = new List<object>(eventList);
        string jsonString = JSONSerializer.Serialize(dataToSend);
        eventList.Clear();
        SendEventToTheDNAServer(jsonString);
      }
      else
      {
        // An empty queue posts nothing and just waits another interval.
        StartCoroutine(ScheduleEventsToSend());
      }
    }

    void SendEventToTheDNAServer(string jsonString)
    {
      Debug.Log("SendEventToTheDNAServer : jsonString.Length = " + jsonString.Length);

      string restApiUrl = GetRestAPIURLForEvents();
      UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(restApiUrl, true, jsonString);

      SetPostEventReqHeaders(request);

      Online.Instance.request.RunWebRequest(request, OnSentEventResponseReceived);
    }

    string GetRestAPIURLForEvents()
    {
      string urlString = OnlineConfiguration.vallaraServicesAddress + "/v2/profiles/" + OnlineConfiguration.vallaraProfileId + "/events";
      return urlString;
    }

    void SetPostEventReqHeaders(UnityWebRequest request)
    {
      request.SetRequestHeader("Vallara-SessionId", OnlineConfiguration.vallaraSessionId);
    }

    void OnSentEventResponseReceived(UnityWebRequest request, object requestData)
    {
      int eventStatus = (int)OnlineRequestManager.GetErrorFromResponse(request);

      if (eventStatus == (int)OnlineError.ErrorNone)
      {
        EventsReachedServerSuccessFully();
      }
      else
      {
        ErrorInEventsSentToServer(request);
      }

      // Rescheduling after either outcome keeps the loop alive, and each new send is scheduled
      // only after the previous response.
      StartCoroutine(ScheduleEventsToSend());
    }

    void EventsReachedServerSuccessFully()
    {
      eventsWaitingForResponse.Clear();
    }

    void ErrorInEventsSentToServer(UnityWebRequest request)
    {
      Debug.Log("Error Posting Event : req.url = " + request.url + " : req.downloadHandler.text = " + request.downloadHandler.text);

      // Inserting at the front keeps failed events ahead of those logged in the meantime: batch
      // [A,B] failing while C was queued gives [A,B,C].
      eventList.InsertRange(0, eventsWaitingForResponse);

      eventsWaitingForResponse.Clear();
    }

    /// <summary>
    /// Replaces existing keys, so calling again refreshes the ids; player and game session ids both
    /// take the same session id.
    /// </summary>
    void ConfigureEventContainer()
    {
      Dictionary<string, string> infoDictionary = new Dictionary<string, string>();
      infoDictionary.Add(EventConstants.SpaceIdKey, OnlineConfiguration.vallaraApplicationSpaceId);
      infoDictionary.Add(EventConstants.UserIdKey, OnlineConfiguration.vallaraUserId);
      infoDictionary.Add(EventConstants.PlayerSessionIdKey, OnlineConfiguration.vallaraSessionId);
      infoDictionary.Add(EventConstants.GameSessionIdKey, OnlineConfiguration.vallaraSessionId);

      if (dataToSend.ContainsKey(EventConstants.InfoKey))
      {
        dataToSend[EventConstants.InfoKey] = infoDictionary;
      }
      else
      {
        dataToSend.Add(EventConstants.InfoKey, infoDictionary);
      }

      if (dataToSend.ContainsKey(EventConstants.EventsKey))
      {
        dataToSend[EventConstants.EventsKey] = eventList;
      }
      else
      {
        dataToSend.Add(EventConstants.EventsKey, eventList);
      }
    }

    /// <summary>
    /// Sends the same session header as event posts.
    /// </summary>
    public void GetEventConfigurationFromUbiservices()
    {
      string url = OnlineConfiguration.vallaraServicesAddress + "/v2/spaces/" + OnlineConfiguration.vallaraApplicationSpaceId + "/configs/events";

      UnityWebRequest request = OnlineRequestManager.CreateVallaraGETRequest(url, true);
      request.SetRequestHeader("Vallara-SessionId", OnlineConfiguration.vallaraSessionId);
      Online.Instance.request.RunWebRequest(request, OnUbiservicesEventConfigurationResponse);
    }

    void OnUbiservicesEventConfigurationResponse(UnityWebRequest request, object requestData)
    {
      if ((int)OnlineRequestManager.GetErrorFromResponse(request) == (int)OnlineError.ErrorNone)
      {
        Debug.Log("request.downloadHandler.text = " + request.downloadHandler.text);
        FullSerializer.fsData responseData = FullSerializer.fsJsonParser.Parse(request.downloadHandler.text);
        Dictionary<string, FullSerializer.fsData> responseDataJson = responseData.AsDictionary;

        // Expects "config" and, below, "tags"; parse errors are not caught here.
        Dictionary<string, FullSerializer.fsData> configData = responseDataJson["config"].AsDictionary;

        timeIntervalToSendEvent = JSONUtils.ParseInt("sendPeriodSeconds", configData, TIME_TO_WAIT_BEFORE_RETRY_AFTER_EVENT_CONFIG_FAILED); 

        // Replaced wholesale, so each successful response replaces the whole set of configured
        // types.
        eventsConfiguredOnUbiservices = new List<string>();
        foreach (FullSerializer.fsData data in configData["tags"].AsList)
        {
          eventsConfiguredOnUbiservices.Add(data.AsString);
        }

        UpdateEventList();

        // Sends right away rather than waiting a first interval.
        SendEventToTheDNAServer();
      }
      else
      {
        OnGetEventConfigurationFailed();
      }
    }

    void OnGetEventConfigurationFailed()
    {
      eventConfigFailedCount++;

      Debug.Log("OnGetEventConfigurationFailed : eventConfigFailedCount = " + eventConfigFailedCount);

      // Counts 1, 2 and 3 retry immediately; count 4 onward waits 30 seconds each time.
      if (eventConfigFailedCount <= INITIAL_EVENT_CONFIG_REQUEST_COUNT)
      {
        GetEventConfigurationFromUbiservices();
      }
      else
      {
        StartCoroutine(GetEventConfigurationAfterWait());
      }
    }

    IEnumerator GetEventConfigurationAfterWait()
    {
      yield return new WaitForSeconds(TIME_TO_WAIT_BEFORE_RETRY_AFTER_EVENT_CONFIG_FAILED);
      GetEventConfigurationFromUbiservices();
    }

    void UpdateEventList()
    {
      // Removal is deferred because removing while iterating by index would skip elements.
      List<object> eventToRemove = new List<object>();

      for (int i = 0; i < eventsNotConfiguredOnUbiservices.Count; i++)
      {
        object eventElement = eventsNotConfiguredOnUbiservices[i];
        Dictionary<string, object> eventElementDict = eventElement as Dictionary<string, object>;
        // The literal "type" must match EventConstants.EventTypeKey.
        if (eventsConfiguredOnUbiservices.Contains(eventElementDict["type"].ToString()))
        {
          // Returns the same dictionary instance, so the reference-based Remove below finds it.
          eventElement = GetEventWithTimeUpdatedToOnlineUTC(eventElement as Dictionary<string, object>);
          eventList.Add(eventElement);
          eventToRemove.Add(eventElement);
        }
      }

      foreach (object eventElement in eventToRemove)
      {
        eventsNotConfiguredOnUbiservices.Remove(eventElement);
      }
    }


    /// <summary>
    /// Rewrites a raw fixedTime stamp as UTC by counting back from the current online time.
    /// </summary>
    object GetEventWithTimeUpdatedToOnlineUTC(Dictionary<string, object> eventElement)
    {
      if (eventElement.ContainsKey(EventConstants.CreatedDateKey))
      {
        try
        {
          System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-US");

          String dateString = eventElement[EventConstants.CreatedDateKey] as String;
          DateTime dt; 
          // Strings already in UTCFormatString parse and are left as they are.
          if (!DateTime.TryParseExact(dateString, UTCFormatString, provider, System.Globalization.DateTimeStyles.None, out dt))
          {
            // Without a started session the raw stamp stays unchanged.
            if (Online.Instance.onlineSession.HasStarted())
            {
              float timeString = float.Parse(dateString);
              // Example: online time 1000, fixedTime now 50.0 and stored "20" give 1000 - 30 =
              // 970.
              uint suspendedTime = Online.Instance.GetTime() - (uint)(Time.fixedTime - timeString);

              dateString = GetUTCDateTimeFromOnlineTime(suspendedTime);
              eventElement[EventConstants.CreatedDateKey] = dateString;
            }
          }
        }
        catch (Exception e)
        {
          // On a parse error the event is still returned and queued, with its original stamp.
          Debug.Log("Error in UpdateEventElementTimeToUTC e.Message = " + e.Message + " : e.StackTrace = " + e.StackTrace);
        }
      }

      return eventElement;
    }
  }
}
