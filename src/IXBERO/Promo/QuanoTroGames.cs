using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Cloud;
using IXBERO.Cloud.Boomlagoon.JSON;
using UnityEngine;

namespace IXBERO.Promo
{
    /// <summary>
    /// The list of the studio's other games, fetched from the promo server for this game's
    /// application id. Promo items are handed out in turn, skipping games already installed.
    /// </summary>
    public class QuanoTroGames : MonoBehaviour
    {
        private const string ServerUrl = "https://promo.example";
        private const string GamesCall = "{0}/promo/{1}";

        private string _applicationId;
        private Action<string, string, string> _openInStore;
        private Func<string, bool> _isInstalled;
        private List<QuanoTroGame> _games;
        private bool _loading;
        private int _nextPromo;
        private readonly List<Action<QuanoTroGame>> _waitingForPromo = new List<Action<QuanoTroGame>>();

        /// <summary>
        /// Sets the game whose promos are wanted and the native calls that open a store page and
        /// tell whether a game is installed, and starts fetching the list.
        /// </summary>
        public void Initialise(string applicationId, Action<string, string, string> openInStore, Func<string, bool> isInstalled)
        {
            _applicationId = applicationId;
            _openInStore = openInStore;
            _isInstalled = isInstalled;
            _games = null;
            LoadGames();
        }

        /// <summary>
        /// Calls back with the next game to promote once the list is in; not at all when every
        /// game is installed or there are none.
        /// </summary>
        public void GetPromoItem(Action<QuanoTroGame> onLoaded)
        {
            if (_games == null)
            {
                _waitingForPromo.Add(onLoaded);
                LoadGames();
                return;
            }

            QuanoTroGame game = NextPromo();
            if (game != null)
            {
                onLoaded(game);
            }
        }

        private QuanoTroGame NextPromo()
        {
            for (int i = 0; i < _games.Count; i++)
            {
                QuanoTroGame game = _games[(_nextPromo + i) % _games.Count];
                if (!game.IsInstalled)
                {
                    _nextPromo = (_nextPromo + i + 1) % _games.Count;
                    return game;
                }
            }
            return null;
        }

        private void LoadGames()
        {
            if (_loading || string.IsNullOrEmpty(_applicationId))
            {
                return;
            }
            _loading = true;
            // Run on the cloud runner, since the popup holding this component may be inactive.
            CloudRequestRunner.StartCoroutine(CoLoadGames());
        }

        private IEnumerator CoLoadGames()
        {
            var request = ApiRequest.Get(string.Format(GamesCall, ServerUrl, Uri.EscapeDataString(_applicationId)));
            yield return request;
            _loading = false;

            if (request.Result == null)
            {
                Debug.LogWarning("QuanoTroGames: the promo list could not be fetched: " + request.Error.Error);
                yield break;
            }
            JSONValue data = request.Result.Data;
            JSONValue list = data.Type == JSONValueType.Object ? data.Obj.GetValue("games") : null;
            if (list == null || list.Type != JSONValueType.Array)
            {
                Debug.LogError("QuanoTroGames: the promo list is not {\"games\": [...]}: " + data);
                yield break;
            }

            var games = new List<QuanoTroGame>();
            foreach (JSONValue item in list.Array)
            {
                if (item.Type != JSONValueType.Object)
                {
                    continue;
                }
                string appId = JSONParse.StringField(item.Obj, "appId", string.Empty);
                // Promote the other games only, never this one.
                if (appId.Length == 0 || appId == _applicationId)
                {
                    continue;
                }
                var icon = new Texture2D(1, 1);
                icon.name = JSONParse.StringField(item.Obj, "icon", appId);
                games.Add(new QuanoTroGame(appId, JSONParse.StringField(item.Obj, "name", appId), JSONParse.StringField(item.Obj, "appUrl", string.Empty), icon, _applicationId, _openInStore, _isInstalled));
            }
            _games = games;

            var waiting = new List<Action<QuanoTroGame>>(_waitingForPromo);
            _waitingForPromo.Clear();
            foreach (Action<QuanoTroGame> onLoaded in waiting)
            {
                GetPromoItem(onLoaded);
            }
        }
    }
}
