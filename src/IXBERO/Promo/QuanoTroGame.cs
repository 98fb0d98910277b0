/*
 * Describes another game to offer: its id, name, store link and icon, plus two callbacks given by
 * whoever creates it. IsInstalled and OpenInAppStore only forward to those callbacks with AppId;
 * the store callback also gets AppUrl and the referrer. When a callback is null they report false
 * or do nothing.
 */
using System;
using UnityEngine;

namespace IXBERO.Promo
{
    /// <summary>
    /// One of the studio's other games, as offered in the promo popup and the more-games list.
    /// </summary>
    public class QuanoTroGame
    {
        private readonly Action<string, string, string> _openInStore;
        private readonly Func<string, bool> _isInstalled;
        /// <summary>
        /// Never exposed; it is passed only to the store callback as its third argument.
        /// </summary>
        private readonly string _referrer;

        public QuanoTroGame(string appId, string name, string appUrl, Texture appIcon, string referrer, Action<string, string, string> openInStore, Func<string, bool> isInstalled)
        {
            AppId = appId;
            Name = name;
            AppUrl = appUrl;
            AppIcon = appIcon;
            _referrer = referrer;
            _openInStore = openInStore;
            _isInstalled = isInstalled;
        }

        /// <summary>
        /// The game's package name.
        /// </summary>
        public string AppId { get; private set; }
        public string Name { get; private set; }
        public string AppUrl { get; private set; }
        public Texture AppIcon { get; private set; }

        public bool IsInstalled
        {
            get { return _isInstalled != null && _isInstalled(AppId); }
        }

        public void OpenInAppStore()
        {
            if (_openInStore != null)
            {
                _openInStore(AppId, AppUrl, _referrer);
            }
        }
    }
}
