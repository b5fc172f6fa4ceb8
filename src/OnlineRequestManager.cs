/*
 * Starts web requests as coroutines on the Online singleton and keeps a resend queue for service
 * requests that could not reach the server. A request sent with retry is wrapped in a
 * RequestObject and routed through OnWebRequestResponse. That handler passes the response to the
 * caller unless it maps to ErrorNoConnection, in which case the request is copied and queued.
 * Update resends the head of the queue once the session is no longer waiting for a server
 * connection. Static helpers build requests with the service headers and map HTTP status codes to
 * OnlineError values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
  public class OnlineRequestManager
  {
    /// <summary>
    /// Holds a retried request: the caller's callback and data are kept here, while the request
    /// itself runs with this object as its data.
    /// </summary>
    class RequestObject
    {
      public UnityWebRequest request;
      public Online.OnWebRequestResponse callback;
      public object data;
      /// <summary>
      /// StateQueue marks an entry waiting for a resend, and StateRequesting marks one in flight,
      /// which keeps Update from sending it a second time.
      /// </summary>
      public RequstState state = RequstState.StateQueue;

      public enum RequstState
      {
        StateQueue,
        StateRequesting
      }
    }

    List<RequestObject> resendQueue = new List<RequestObject>();

    public OnlineRequestManager()
    {

    }

    public void Reset()
    {
      resendQueue.Clear();
    }

    /// <summary>
    /// This path has no connection checks and no retry; the coroutine starts at once.
    /// </summary>
    public void RunWebRequest(UnityWebRequest request, Online.OnWebRequestResponse callback, object data = null)
    {
      OnDemandSingletonMonoBehaviour<Online>.Instance.StartCoroutine(OnDemandSingletonMonoBehaviour<Online>.Instance.RunWebRequestInternal(request, callback, data));
    }

    public OnlineError RunWebRequestRDV(UnityWebRequest request, Online.OnWebRequestResponse callback, object data = null, bool retry = false)
    {
      // With retry the result is always ErrorNone, because a failed send is queued rather than
      // reported.
      if (retry)
      {
        RequestObject entry = new RequestObject();
        entry.request = request;
        entry.callback = callback;
        entry.data = data;

        ResendObject(entry);
        return OnlineError.ErrorNone;
      }

      return RunWebRequestRDVInternal(request, callback, data);
    }

    public void RunServiceRequestRDV(UnityWebRequest request, Online.OnWebRequestResponse callback, object data = null, bool retry = false)
    {

      // On failure the caller still gets its callback, with an X-Error request header set so that
      // GetErrorFromResponse reports ErrorNoConnection.
      if ((RunWebRequestRDV(request, callback, data, retry)) != OnlineError.ErrorNone)
      {
        request.SetRequestHeader("X-Error", string.Empty + OnlineConstants.HTTPStatus.Unavailable);
        callback(request, data);
      }
    }

      OnlineError RunWebRequestRDVInternal(UnityWebRequest request, Online.OnWebRequestResponse callback, object data)
    {
      // A request is started only if the service connection check passes and the session is not
      // waiting for a server connection. Otherwise nothing is sent and the error is returned.
      OnlineError error = Ubiservices.CheckUbiservicesConnection(true);
      if (error == OnlineError.ErrorNone)
      {
        if (OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.IsWaitingForServerConnection())
        {
          error = OnlineError.ErrorNoConnection;
        }
        else
        {
          OnDemandSingletonMonoBehaviour<Online>.Instance.StartCoroutine(OnDemandSingletonMonoBehaviour<Online>.Instance.RunWebRequestInternalRDV(request, callback, data));
        }
      }

      return error;
    }

    public void Update()
    {
      // Only the head of the queue is checked, and only while it is in StateQueue. Entries behind
      // it wait until it leaves the queue, so resends go one at a time in queue order.
      if (resendQueue.Count > 0 && OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.IsWaitingForServerConnection() == false)
      {
        RequestObject entry = resendQueue[0];

        if (entry.state == RequestObject.RequstState.StateQueue)
        {
          ResendObject(resendQueue[0]);
        }
      }
    }



    void OnWebRequestResponse(UnityWebRequest webrequest, object requestData)
    {
      RequestObject entry = (RequestObject)requestData;

      // An X-Error header or a connection status code gives ErrorNoConnection. Every other
      // outcome, other failures included, goes to the caller.
      OnlineError error = GetErrorFromResponse(entry.request);

      if (error != OnlineError.ErrorNoConnection)
      {
        entry.callback(entry.request, entry.data);
        if (resendQueue.Contains(entry))
          resendQueue.Remove(entry);
      }
      else
      {
        // The request is copied because a UnityWebRequest cannot be sent twice. The copy is then
        // queued, or left in place if the entry is already queued, and Update picks it up.
        AddToResendQueue(entry, true);
      }
    }
    void ResendObject(RequestObject entry)
    {
      entry.state = RequestObject.RequstState.StateRequesting;
      // After a failed start the entry is queued without a copy, since its request was never sent.
      if (RunWebRequestRDVInternal(entry.request, OnWebRequestResponse, entry) != OnlineError.ErrorNone)
      {
        AddToResendQueue(entry,false);
      }
    }

    bool AddToResendQueue(RequestObject entry, bool copyRequest)
    {
      entry.state = RequestObject.RequstState.StateQueue;

      // Adding the same entry twice does not queue it again; its state goes back to StateQueue
      // and its request is still copied when asked.
      if (copyRequest) entry.request = CopyVallaraRequest(entry.request);
      if (!resendQueue.Contains(entry))
      {
        resendQueue.Add(entry);
        Debug.Log("there are " + resendQueue.Count + " entries in queue");
        return true;
      }

      return false;
    }

    public static OnlineError GetErrorFromResponse(UnityWebRequest request)
    {
      // This reads a request header, not a response header. RunServiceRequestRDV sets it locally
      // to mark a request that was never sent.
      string xErrorHeader = request.GetRequestHeader("X-Error");

      if (!string.IsNullOrEmpty(xErrorHeader))
      {
        return OnlineError.ErrorNoConnection;
      }
      else
      {
        // The named statuses are checked first. Any other code below 100 or above 400 gives
        // ErrorServerError, and the rest, such as 200, give ErrorNone.
        OnlineConstants.HTTPStatus responseCode = (OnlineConstants.HTTPStatus)request.responseCode;

        if (responseCode == OnlineConstants.HTTPStatus.Unauthorized)
        {
          return OnlineError.ErrorNoAuthentication;
        }
        else if (responseCode == OnlineConstants.HTTPStatus.InternalError)
        {
          return OnlineError.ErrorServerError;
        }
        else if (responseCode == OnlineConstants.HTTPStatus.BadRequest)
        {
          return OnlineError.ErrorInvalidOperation;
        }
        else if (responseCode == OnlineConstants.HTTPStatus.NotFound)
        {
          return OnlineError.ErrorNotFound;
        }
        else if (responseCode == OnlineConstants.HTTPStatus.IllegalOperation)
        {
          return OnlineError.ErrorIllegalOperation;
        }
        else if (IsServerConnectionError(responseCode))
        {
          return OnlineError.ErrorNoConnection;
        }
        else if ((int)responseCode < 100 || (int)responseCode > 400)
        {
          return OnlineError.ErrorServerError;
        }

        return OnlineError.ErrorNone;
      }
    }

    /// <summary>
    /// Groups the failures the server reports for a request, as distinct from connection and
    /// authentication errors.
    /// </summary>
    public static bool IsServerError(OnlineError error)
    {
      return error == OnlineError.ErrorIllegalOperation || error == OnlineError.ErrorInvalidOperation || error == OnlineError.ErrorServerError;
    }

    public static bool IsServerConnectionError(OnlineConstants.HTTPStatus status)
    {
      return status == OnlineConstants.HTTPStatus.Unavailable || status == OnlineConstants.HTTPStatus.BadGateway || 
        status == OnlineConstants.HTTPStatus.NoResponse || status == OnlineConstants.HTTPStatus.Timeout || 
        status == OnlineConstants.HTTPStatus.GatewayTimeout;
    }

    /// <summary>
    /// With authentication, the current ticket is read when the request is built, so a copy made by
    /// CopyVallaraRequest carries the ticket current at copy time. The X-Device header is skipped
    /// while rdvDeviceID is 0.
    /// </summary>
    private static void SetVallaRaHeaders(UnityWebRequest req, bool authentication)
    {
      req.SetRequestHeader("Vallara-AppId", "YOUR_APP_ID");
      if (authentication)
      {
        req.SetRequestHeader("Authorization", "Vallara_v1 t=" + OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraAuthentication.GetAuthenticationTicket());
        if (OnlineConfiguration.rdvDeviceID != 0)
        {
          req.SetRequestHeader("X-Device", string.Empty + OnlineConfiguration.rdvDeviceID);
        }
      }
    }
    public static UnityWebRequest CreateVallaraPUTRequest(string url, bool authentication, string json)
    {
      // The "{}" body is replaced at once by the upload handler below; the json is encoded as
      // UTF-8.
      UnityWebRequest request = UnityWebRequest.Put(url, "{}");
      SetVallaRaHeaders(request, authentication);
      request.SetRequestHeader("Content-Type", "application/json");

      byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
      UploadHandlerRaw uh = new UploadHandlerRaw(bodyRaw);
      uh.contentType = "application/json";
      request.uploadHandler = uh;

      return request;
    }

    public static UnityWebRequest CreateVallaraDELETERequest(string url, bool authentication)
    {
      UnityWebRequest request = UnityWebRequest.Delete(url);
      SetVallaRaHeaders(request, authentication);
      return request;
    }

    public static UnityWebRequest CreateVallaraPOSTRequest(string url, bool authentication, string json)
    {
      UnityWebRequest request = UnityWebRequest.Post(url, "{}");
      request.SetRequestHeader("Content-Type", "application/json");
      SetVallaRaHeaders(request, authentication);

      byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
      UploadHandlerRaw uh = new UploadHandlerRaw(bodyRaw);
      uh.contentType = "application/json";
      request.uploadHandler = uh;

      return request;
    }

    /// <summary>
    /// This builder adds no service headers, and the body is encoded as ASCII, so characters
    /// outside ASCII become '?'.
    /// </summary>
    public static UnityWebRequest CreatePOSTRequest(string url, string json)
    {
      UnityWebRequest request = UnityWebRequest.Post(url, "{}");
      request.SetRequestHeader("Content-Type", "application/json");

      byte[] bodyRaw = System.Text.Encoding.ASCII.GetBytes(json);
      UploadHandlerRaw uh = new UploadHandlerRaw(bodyRaw);
      uh.contentType = "application/json";
      request.uploadHandler = uh;

      return request;
    }

    public static UnityWebRequest CreateVallaraGETRequest(string url, bool authentication)
    {
      UnityWebRequest request = UnityWebRequest.Get(url);
      SetVallaRaHeaders(request, authentication);
      return request;
    }

    /// <summary>
    /// Overload that sends a plain GET without any service headers.
    /// </summary>
    public static UnityWebRequest CreateVallaraGETRequest(string url)
    {
      UnityWebRequest request = UnityWebRequest.Get(url);
      return request;
    }

    /// <summary>
    /// Rebuilds POST and GET requests with the same URL, body and authenticated service headers.
    /// Any other method, such as PUT or DELETE, returns the same object unchanged.
    /// </summary>
    UnityWebRequest CopyVallaraRequest(UnityWebRequest request)
    {
      if (request.method == "POST")
      {
        UnityWebRequest newRequest = UnityWebRequest.Post(request.url, "{}");
        newRequest.SetRequestHeader("Content-Type", "application/json");
        SetVallaRaHeaders(newRequest, true);

        UploadHandlerRaw old = (UploadHandlerRaw)request.uploadHandler;
        // The old upload handler must be an UploadHandlerRaw, because the cast above throws for
        // any other type.
        UploadHandlerRaw uh = new UploadHandlerRaw(old.data);
        newRequest.uploadHandler = uh;

        return newRequest;
      }
      else if (request.method == "GET")
      {
        UnityWebRequest newRequest = UnityWebRequest.Get(request.url);
        SetVallaRaHeaders(newRequest, true);
        return newRequest;
      }

      return request;
    }
  }

}
