using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using IXBERO.Cloud;
using IXBERO.Cloud.Boomlagoon.JSON;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The game's web service account and server settings. A pull request, at start and then every
/// few minutes (or at once through ForcePullRequest), sends the stored user id and key (the
/// server gives a new account when there are none) and gets back the account, the server
/// properties, the price multipliers and the current sale. The user id and key are kept in
/// Player storage under "userId" and "userKey".
/// </summary>
[IXBERO.Core.PersistentManager]
public sealed class CIGWebService : SingletonMonobehaviour<CIGWebService>, IWebService
{
    private const string ServerUrl = "https://webservice.example";
    private const string PullCall = "{0}/webservice/pull";
    private const string UserIdKey = "userId";
    private const string UserKeyKey = "userKey";

    [SerializeField]
    private float _pullIntervalSeconds = 300f;

    private bool _pulling;
    private Dictionary<string, string> _properties = new Dictionary<string, string>();
    private WebServiceMultipliers _multipliers = new WebServiceMultipliers();
    private string _sale = string.Empty;
    private DateTime _saleExpiry = DateTime.MaxValue;

    /// <summary>
    /// Raised after every successful pull request.
    /// </summary>
    public event Action PullRequestCompleted;

    /// <summary>
    /// -1 until the server has given an account.
    /// </summary>
    public long UserId
    {
        get
        {
            object value;
            return PlayerRoot.TryGetValue(UserIdKey, out value) && value is long ? (long)value : -1L;
        }
    }

    /// <summary>
    /// The friend code; empty until the server has given an account.
    /// </summary>
    public string UserKey
    {
        get
        {
            object value;
            return PlayerRoot.TryGetValue(UserKeyKey, out value) && value is string ? (string)value : string.Empty;
        }
    }

    public Dictionary<string, string> Properties
    {
        get { return _properties; }
    }

    public WebServiceMultipliers Multipliers
    {
        get { return _multipliers; }
    }

    /// <summary>
    /// The kinds on sale, comma-separated ("cash,gold,expansions,unit.*"); empty for none.
    /// </summary>
    public string Sale
    {
        get { return _sale; }
    }

    /// <summary>
    /// When the sale ends (UTC).
    /// </summary>
    public DateTime SaleExpiry
    {
        get { return _saleExpiry; }
    }

    private static Dictionary<string, object> PlayerRoot
    {
        get { return Storage.Get(StorageLifecycle.Player).Root; }
    }

    private void Start()
    {
        ServiceLocator.RegistorServiceObject<IWebService>(this);
        StartCoroutine(PullLoop());
    }

    public void ForcePullRequest()
    {
        if (!_pulling)
        {
            CloudRequestRunner.StartCoroutine(Pull());
        }
    }

    private IEnumerator PullLoop()
    {
        while (true)
        {
            if (!_pulling)
            {
                yield return Pull();
            }
            yield return new WaitForSecondsRealtime(_pullIntervalSeconds);
        }
    }

    private IEnumerator Pull()
    {
        _pulling = true;
        var account = new Dictionary<string, object>
        {
            { UserIdKey, UserId },
            { UserKeyKey, UserKey }
        };
        var request = ApiRequest.Post(string.Format(PullCall, ServerUrl), account);
        yield return request;
        _pulling = false;

        if (request.Result == null)
        {
            Debug.LogWarning("CIGWebService: pull request failed: " + request.Error.Error);
            yield break;
        }
        JSONValue data = request.Result.Data;
        if (data.Type != JSONValueType.Object)
        {
            Debug.LogError("CIGWebService: pull request answered " + data.Type + " instead of an object.");
            yield break;
        }

        Read(data.Obj);
        HandEventTokensOn();
        if (PullRequestCompleted != null)
        {
            PullRequestCompleted();
        }
    }

    private void Read(JSONObject answer)
    {
        JSONValue userId = answer.GetValue(UserIdKey);
        string userKey = JSONParse.StringField(answer, UserKeyKey, string.Empty);
        if (userId != null && userId.Type == JSONValueType.Number && userKey.Length > 0)
        {
            PlayerRoot[UserIdKey] = (long)userId.Number;
            PlayerRoot[UserKeyKey] = userKey;
        }

        var properties = new Dictionary<string, string>();
        JSONValue propertiesValue = answer.GetValue("properties");
        if (propertiesValue != null && propertiesValue.Type == JSONValueType.Object)
        {
            foreach (KeyValuePair<string, JSONValue> pair in propertiesValue.Obj)
            {
                properties[pair.Key] = pair.Value.Type == JSONValueType.String ? pair.Value.Str : pair.Value.ToString();
            }
        }
        _properties = properties;

        JSONValue multipliers = answer.GetValue("multipliers");
        if (multipliers != null && multipliers.Type == JSONValueType.Object)
        {
            _multipliers = new WebServiceMultipliers(
                Factor(multipliers.Obj, "communityBuildingCostCashMultiplier"),
                Factor(multipliers.Obj, "communityBuildingCostGoldMultiplier"));
        }
        else
        {
            _multipliers = new WebServiceMultipliers();
        }

        // A sale is {"types": "cash,gold", "expiresAt": "<ISO 8601 UTC>"}; null or absent when
        // there is none.
        _sale = string.Empty;
        _saleExpiry = DateTime.MaxValue;
        JSONValue sale = answer.GetValue("sale");
        DateTime expiry;
        if (sale != null && sale.Type == JSONValueType.Object
            && DateTime.TryParse(JSONParse.StringField(sale.Obj, "expiresAt", string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out expiry))
        {
            _sale = JSONParse.StringField(sale.Obj, "types", string.Empty);
            _saleExpiry = expiry;
        }
    }

    /// <summary>
    /// The attribution tokens among the properties go to EdwinServerEventHandler.
    /// </summary>
    private void HandEventTokensOn()
    {
        string tokens;
        if (_properties.TryGetValue("adjust_tokens", out tokens))
        {
            string registeredToken;
            _properties.TryGetValue("adjust_registered_token", out registeredToken);
            EdwinServerEventHandler.HandleAdjust(tokens, registeredToken);
        }
        if (_properties.TryGetValue("adwords_tokens", out tokens))
        {
            EdwinServerEventHandler.HandleAdwords(tokens);
        }
    }

    private static decimal Factor(JSONObject multipliers, string key)
    {
        JSONValue value = multipliers.GetValue(key);
        return value != null && value.Type == JSONValueType.Number ? (decimal)value.Number : 1m;
    }
}
