using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Cloud;
using IXBERO.Cloud.Boomlagoon.JSON;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using QUAMEZA.ExtensionMethods;
using UnityEngine;

/// <summary>
/// Other players' islands, for visiting them from the world map, and this install's islands for
/// others to visit. Once an own island has loaded, every island of this build is sent to the game
/// states server: an unlocked one with its tiles and bought land (its "Grid" and "Expansions"
/// records), a locked one empty. A visit downloads all islands of the other install; each unlocked
/// one is kept in the Game store under "Visiting&lt;Island&gt;Grid" and "...Expansions", where the
/// read-only prefab of that island reads it.
/// </summary>
public class CIGVisitingIslandsManager : SingletonMonobehaviour<CIGVisitingIslandsManager>
{
    private const string ServerUrl = "https://gamestates.gamestudio.example";
    private const string IslandsCall = "{0}/gamestates/{1}/islands";
    private const string SendIslandsCall = "{0}/gamestates/{1}/islands?access_token={2}";
    private const string ReadOnlyKeyPrefix = "Visiting";

    /// <summary>
    /// The records of an island that a visit shows, each stored under the island's name followed
    /// by the record's.
    /// </summary>
    private static readonly string[] IslandRecords = { "Grid", "Expansions" };

    /// <summary>
    /// One read-only island prefab per island (its grid is read-only); CityIsland.island says
    /// which.
    /// </summary>
    [SerializeField]
    private List<CityIsland> _readOnlyIslandPrefabs = new List<CityIsland>();

    /// <summary>
    /// The last island of each kind that arrived, of whichever player was visited last.
    /// </summary>
    private readonly Dictionary<Island, VisitingIsland> _visitingIslands = new Dictionary<Island, VisitingIsland>();
    private bool _visiting;
    private bool _sending;
    private bool _sent;

    public event Action StartVisitingIslandEvent;
    public event Action StopVisitingIslandEvent;

    /// <summary>
    /// (island, install id) once an island of another player has arrived.
    /// </summary>
    public event Action<Island, string> DataDownloadedEvent;

    private void Start()
    {
        CIGIslandsManager.Instance.IslandChangedEvent += OnIslandChanged;
    }

    protected override void OnDestroy()
    {
        if (CIGIslandsManager.IsAvailable)
        {
            CIGIslandsManager.Instance.IslandChangedEvent -= OnIslandChanged;
        }
        base.OnDestroy();
    }

    public GameObject GetReadOnlyIslandPrefabByName(Island island)
    {
        foreach (CityIsland prefab in _readOnlyIslandPrefabs)
        {
            if (prefab != null && prefab.island == island)
            {
                return prefab.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Asks for every island of the install; each one that arrives fires DataDownloadedEvent.
    /// </summary>
    public void DownloadAllIslandsData(string uuid)
    {
        CloudRequestRunner.StartCoroutine(DownloadRoutine(uuid));
    }

    /// <summary>
    /// Whether the island of that install has arrived and the player has unlocked it.
    /// </summary>
    public bool VisitingIslandDataAvaible(Island island, string uuid)
    {
        VisitingIsland visitingIsland;
        return _visitingIslands.TryGetValue(island, out visitingIsland) && visitingIsland.PlayerUuid == uuid && visitingIsland.UnLocked;
    }

    /// <summary>
    /// Whether this install's islands have been sent for others to visit in this session.
    /// </summary>
    public bool IslandIsSent()
    {
        return _sent;
    }

    /// <summary>
    /// A visit starts with the first island of another player and ends with the first own island,
    /// after which the own islands are sent again.
    /// </summary>
    private void OnIslandChanged(Island island, bool isVisiting)
    {
        if (!isVisiting && !_sending)
        {
            StartCoroutine(SendWhenRegisteredRoutine());
        }
        if (isVisiting == _visiting)
        {
            return;
        }
        _visiting = isVisiting;

        Action handler = isVisiting ? StartVisitingIslandEvent : StopVisitingIslandEvent;
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary>
    /// The install registers with the cloud at start; the islands go once it has (an install that
    /// does not register in this session sends nothing).
    /// </summary>
    private IEnumerator SendWhenRegisteredRoutine()
    {
        CIGQuanoTroServices services = CIGQuanoTroServices.InstanceIfAvailable;
        if (services == null)
        {
            yield break;
        }

        _sending = true;
        yield return new WaitUntil(services.IsRegisteredInstall);
        yield return CloudRequestRunner.StartCoroutine(SendRoutine(services));
        _sending = false;
    }

    /// <summary>
    /// Sends the own islands with an access token of this install.
    /// </summary>
    private IEnumerator SendRoutine(CIGQuanoTroServices services)
    {
        CloudRequest<IAccessToken, PlayernameErrors?> token = services.GetVisitingIslandsAccessToken();
        yield return token;
        if (token.Result == null)
        {
            Debug.Log(string.Format("The islands were not sent: no access token ({0}).", token.Error));
            yield break;
        }

        ApiRequest request = ApiRequest.Post(string.Format(SendIslandsCall, ServerUrl, services.GetInstallUuid(), token.Result.Token), OwnIslandsData());
        yield return request;
        if (request.Result != null)
        {
            _sent = true;
        }
        else
        {
            Debug.Log("The islands were not sent: " + request.Error.Error);
        }
    }

    /// <summary>
    /// Island name → its records, for each island of this build.
    /// </summary>
    private static Dictionary<string, object> OwnIslandsData()
    {
        CIGGameState gameState = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>();
        Dictionary<string, object> root = Storage.Get(StorageLifecycle.Game).Root;
        Dictionary<string, object> islands = new Dictionary<string, object>();
        foreach (Island island in Enum.GetValues(typeof(Island)))
        {
            if (!island.IsAvailable())
            {
                continue;
            }
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (gameState.IsIslandUnlocked(island))
            {
                foreach (string record in IslandRecords)
                {
                    object value;
                    data[record] = root.TryGetValue(island + record, out value) ? value : new Dictionary<string, object>();
                }
            }
            islands[island.ToString()] = data;
        }
        return islands;
    }

    private IEnumerator DownloadRoutine(string uuid)
    {
        ApiRequest request = ApiRequest.Get(string.Format(IslandsCall, ServerUrl, uuid));
        yield return request;
        if (this == null)
        {
            yield break;
        }
        if (request.Result == null || request.Result.Data.Obj == null)
        {
            Debug.LogWarning(string.Format("The islands of {0} could not be downloaded: {1}", uuid, request.Error != null ? request.Error.Error : request.Result.Data.ToString()));
            yield break;
        }

        foreach (KeyValuePair<string, JSONValue> entry in request.Result.Data.Obj)
        {
            Island island;
            if (!Enum.TryParse(entry.Key, out island) || !island.IsValid() || entry.Value.Obj == null)
            {
                continue;
            }
            VisitingIsland visitingIsland = new VisitingIsland(island, uuid, entry.Value.Obj);
            _visitingIslands[island] = visitingIsland;
            if (visitingIsland.UnLocked)
            {
                StoreRecords(visitingIsland);
            }
            if (DataDownloadedEvent != null)
            {
                DataDownloadedEvent(island, uuid);
            }
        }
    }

    /// <summary>
    /// Puts the island's records where its read-only prefab reads them; a record the island lacks
    /// is removed, so nothing of a player visited before shows.
    /// </summary>
    private static void StoreRecords(VisitingIsland visitingIsland)
    {
        Dictionary<string, object> root = Storage.Get(StorageLifecycle.Game).Root;
        foreach (string record in IslandRecords)
        {
            string key = ReadOnlyKeyPrefix + visitingIsland.Island + record;
            JSONValue value = visitingIsland.Data.GetValue(record);
            bool success = false;
            object decoded = value != null ? Json.Decode(value.ToString(), ref success) : null;
            if (decoded is Dictionary<string, object>)
            {
                root[key] = decoded;
            }
            else
            {
                root.Remove(key);
            }
        }
    }
}
