/*
 * Base class for the per-service clients. It builds each service's endpoint URL from the
 * configured server address, turns a finished UnityWebRequest into an Error code, and parses JSON
 * bodies with FullSerializer. Subclasses send a request elsewhere, and their response handler
 * calls GetServiceErrorFromResponse or one of the ParseResponse overloads. The body is parsed and
 * handed to a parser delegate only when the result is NoError. For the connection, internal-server
 * and decoded-code cases, a message is also recorded through OnlineErrorMessage before the code is
 * returned.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine.Networking;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class RDVService
    {
        public delegate void JsonDictionaryDelegate(Dictionary<string, fsData> dict);

        public delegate void JsonDictionaryDelegateWithData(Dictionary<string, fsData> dict, object data);

        /// <summary>
        /// Codes are grouped in numeric ranges. A member without a value takes the previous value
        /// plus one, so SessionLinkProfileFail is 201, StorePurchaseExpired 801,
        /// StoreIAPReceiptInvalid 802 and BattleValidationFail 1301. ParseServiceError casts server
        /// numbers straight into this enum.
        /// </summary>
        public enum Error
        {
            NoConnection = -1, //means either wifi/cellular not connected or cannot connect to server
            NoError = 0,
            Unknown = 1,
            NotEnoughCurrency = 2,
            FeatureNotAvailable = 3,
            AntiCheating = 4,
            IllegalOperation = 5,
            DeviceMismatch = 6,
            InvalidData = 7,
            NotFound = 8,
            Cancelled = 9,
            ServerError = 10,
            Authentication = 11,

            SessionGeoBlocked = 200,
            SessionLinkProfileFail,

            StorePurchseInvalid = 800,
            StorePurchaseExpired,
            StoreIAPReceiptInvalid,
            StoreValidationTimeOut = 810,

            BattlePrequisitionFail = 1300,
            BattleValidationFail,
        }

        public delegate void CallBackDelegate(Error error);

        public delegate void CallBackDelegate<T>(Error error, T param);

        /// <summary>
        /// RDVSession passes Reset when it reloads inventory from a session start.
        /// </summary>
        public enum DataParseMode
        {
            Reset, OverWrite, Append
        }

        /// <summary>
        /// Path segment that GetServiceURL appends to the server address. It stays null when the
        /// parameterless constructor is used.
        /// </summary>
        private string serviceName;

        protected RDVService()
        {
        }

        protected RDVService(string serviceName)
        {
            this.serviceName = serviceName;
        }

        /// <summary>
        /// Example: with serviceName "session" the result is the server address plus "/session", or
        /// "/session/v1" when the active sandbox uses a direct address. Callers then append their
        /// own endpoint, such as "/start".
        /// </summary>
        protected string GetServiceURL()
        {
            string s = OnlineConfiguration.rdvServerAddress + "/" + serviceName;
            if (Ubiservices.GetActiveSandboxConfiguration().directAddress)
            {
                s += "/v1";
            }
            return s;
        }

        /// <summary>
        /// Classifies the response first and parses the body only on NoError, so json is null for
        /// every failed request. requestData is not read here.
        /// </summary>
        protected Error ParseResponse(UnityWebRequest request, object requestData, out fsData json)
        {
            Error error = GetServiceErrorFromResponse(request);
            json = null;
            if (error == Error.NoError)
            {
                json = fsJsonParser.Parse(request.downloadHandler.text);
            }

            return error;
        }

        /// <summary>
        /// Runs the parser only for a successful response whose body is a JSON object, then reports
        /// to the optional callback. Because the parser runs first, the callback sees state that is
        /// already updated. A successful response with a non-object body still reports NoError,
        /// without any parsing.
        /// </summary>
        protected Error ParseResponse(UnityWebRequest request, object requestData, JsonDictionaryDelegate parserDelegate, CallBackDelegate callback = null)
        {
            fsData json;
            Error error = ParseResponse(request, requestData, out json);
            if ((error == Error.NoError) && (json != null) && (json.IsDictionary))
            {
                parserDelegate.Invoke(json.AsDictionary);
            }

            if (callback != null)
            {
                callback(error);
            }

            return error;
        }

        /// <summary>
        /// Same flow as the callback overload, but requestData is forwarded to the parser and the
        /// result is reported only through the return value.
        /// </summary>
        protected Error ParseResponseWithData(UnityWebRequest request, object requestData, JsonDictionaryDelegateWithData parserDelegate)
        {
            fsData json;
            Error error = ParseResponse(request, requestData, out json);
            if ((error == Error.NoError) && (json != null) && (json.IsDictionary))
            {
                parserDelegate(json.AsDictionary, requestData);
            }

            return error;
        }

        /// <summary>
        /// For requests whose body is not needed. callbackDelegate must be a CallBackDelegate or
        /// null, because it is cast without a type check.
        /// </summary>
        protected void DefaultResponseHandler(UnityWebRequest request, object callbackDelegate)
        {
            Error error = GetServiceErrorFromResponse(request);

            if (callbackDelegate != null)
            {
                ((CallBackDelegate)callbackDelegate)(error);
            }
        }

        /// <summary>
        /// Returns null for null or empty text and for JSON that is not an object. ParseAsList
        /// below does the same for arrays.
        /// </summary>
        protected Dictionary<string, fsData> ParseAsDictionary(string data)
        {
            if ((data != null) && (data.Length > 0))
            {
                fsData json = fsJsonParser.Parse(data);
                if ((json != null) && (json.IsDictionary))
                {
                    return json.AsDictionary;
                }
            }
            return null;
        }
        protected List<fsData> ParseAsList(string data)
        {
            if ((data != null) && (data.Length > 0))
            {
                fsData json = fsJsonParser.Parse(data);
                if ((json != null) && (json.IsList))
                {
                    return json.AsList;
                }
            }
            return null;
        }

        /// <summary>
        /// Three outcomes from the transport-level code. No error maps to NoError, and a non-server
        /// error maps to NoConnection. A server error is either the internal-server case
        /// (ServerError) or is decoded from the body by ParseServiceError.
        /// </summary>
        public static Error GetServiceErrorFromResponse(UnityWebRequest request)
        {
            var errorCode = OnlineRequestManager.GetErrorFromResponse(request);
            if (errorCode != OnlineError.ErrorNone)
            {
                if (OnlineRequestManager.IsServerError(errorCode))
                {
                    if (errorCode == OnlineError.ErrorServerError)
                    {
                        OnlineErrorMessage.SetLastErrorMessage(Error.ServerError, "Internal server error");
                        return Error.ServerError;
                    }
                    else
                    {
                        return ParseServiceError(request);
                    }
                }
                else
                {
                    OnlineErrorMessage.SetLastErrorMessage(Error.NoConnection, "Connection error");
                    return Error.NoConnection;
                }
            }
            else
            {
                return Error.NoError;
            }
        }

        /// <summary>
        /// Reads a numeric "error" field and keeps its low 16 bits; for example 0x10320 becomes
        /// 0x0320 = 800, which is StorePurchseInvalid. The "message" field is stored alongside. The
        /// cast does not check membership, so numbers outside the enum come back as plain values.
        /// Any other outcome returns Unknown: a -1 reading (the text form is logged), a body
        /// without "error", an empty body, or an exception. Only the exception path records an
        /// InvalidData message.
        /// </summary>
        public static Error ParseServiceError(UnityWebRequest webrequest)
        {
            if (!string.IsNullOrEmpty(webrequest.downloadHandler.text))
            {
                try
                {
                    fsData json = fsJsonParser.Parse(webrequest.downloadHandler.text);
                    if ((json != null) && json.IsDictionary && json.AsDictionary.ContainsKey("error"))
                    {
                        var log = JSONUtils.ParseInt("error", json.AsDictionary, -1);
                        if (log != -1)
                        {
                            var error = log & 0xFFFF;
                            OnlineErrorMessage.SetLastErrorMessage((Error)error, JSONUtils.ParseString("message", json.AsDictionary, string.Empty));
                            return (Error)error;
                        }
                        else
                        {
                            Debug.LogError("error as string: " + JSONUtils.ParseString("error", json.AsDictionary, string.Empty));
                        }
                    }
                }
                catch (Exception)
                {
                    Debug.LogError("couldnt parse server data " + webrequest.downloadHandler.text);
                    OnlineErrorMessage.SetLastErrorMessage(RDVService.Error.InvalidData, webrequest.downloadHandler.text);
                }
            }
            return Error.Unknown;
        }

        /// <summary>
        /// Builds a one-pair JSON object by concatenation. For example, ("id","abc") gives
        /// {"id":"abc"}, and the int overload with ("n", 5) gives {"n":5}. Key and value are
        /// inserted as given.
        /// </summary>
        protected string JSONKeyValue(string key, string value)
        {
            return "{\"" + key + "\":\"" + value + "\"}";
        }

        protected string JSONKeyValue(string key, int value)
        {
            return "{\"" + key + "\":" + value + "}";
        }
    }
}
