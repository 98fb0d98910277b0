/*
 * Tracks the active store sale and tells listeners when it changes. Awake restores the last
 * webservice sale from game storage if it has not yet expired. Each completed CIGWebService pull
 * replaces it and saves it back. Update drops the sale once its expiration passes. Every change
 * goes through OnSaleChanged, which passes the old and new Sale to SaleChanged subscribers. The
 * nested Sale class turns comma-separated type strings into fixed cash, gold, expansions and item
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;

public sealed class CIGSaleManager : SingletonMonobehaviour<CIGSaleManager>
{
    /// <summary>
    /// Keys in the persisted "SaleManager" dictionary: the expiration is stored as UTC ticks (a
    /// long) and the type as the pulled sale value, still unsplit.
    /// </summary>
    private const string WebserviceSaleExpirationKey = "WebserviceSaleExpiration";
    private const string WebserviceSaletypeKey = "WebserviceSaletype";

    public delegate void SaleChangedHandler(Sale oldSale, Sale newSale);

    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public event SaleChangedHandler SaleChanged;

    /// <summary>
    /// Dictionary from game-lifecycle storage; what PullRequestCompleted writes here is what Awake
    /// reads back on the next launch.
    /// </summary>
    private Dictionary<string, System.Object> state;
    private Sale webserviceSale;
    private Sale currentSale;

    protected override void Awake()
    {
        base.Awake();

        this.state = Storage.Get(StorageLifecycle.Game).GetDictionary("SaleManager");

        System.Object expirationObj;
        System.Object typeObj;
        // A sale is restored only when the stored ticks are still in the future and a type is
        // present; an expired or partial record gives an empty sale that expires at
        // DateTime.MaxValue.
        if (
            this.state.TryGetValue(WebserviceSaleExpirationKey, out expirationObj)
            && (long)expirationObj > DateTime.UtcNow.Ticks
            && this.state.TryGetValue(WebserviceSaletypeKey, out typeObj)
        )
        {
            // We can restore a valid sale object
            this.webserviceSale = new Sale(new DateTime((long)expirationObj, DateTimeKind.Utc), (string)typeObj);
        }
        else
        {
            // We cannot
            this.webserviceSale = new Sale();
        }

        // Both fields start as the same object, and Update and PullRequestCompleted only ever set
        // currentSale from webserviceSale.
        this.currentSale = this.webserviceSale;
    }

    private void Start()
    {
        // Each completed webservice pull goes to PullRequestCompleted, which replaces the sale.
        SingletonMonobehaviour<CIGWebService>.Instance.PullRequestCompleted += this.PullRequestCompleted;
    }

    public Sale CurrentSale
    {
        get
        {
            return this.currentSale;
        }
    }

    private void Update()
    {
        var now = DateTime.UtcNow;
        // Checked every frame. For example, a sale expiring at tick T is replaced by an empty sale
        // on the first frame where now >= T, and SaleChanged fires once. Later frames compare
        // against MaxValue and do nothing.
        if (now.Ticks >= this.currentSale.Expiration.Ticks)
        {
            // Webservice sale has expired, remove it
            if (now.Ticks >= this.webserviceSale.Expiration.Ticks)
            {
                this.webserviceSale = new Sale();
            }

            var oldSale = this.currentSale;
            this.currentSale = this.webserviceSale;
            this.OnSaleChanged(oldSale, this.currentSale);
        }
    }

    private void PullRequestCompleted()
    {
        var webservice = SingletonMonobehaviour<CIGWebService>.Instance;
        var webserviceCurrentSale = webservice.Sale;
        var webserviceCurrentSaleExpiry = webservice.SaleExpiry;

        // The values are saved before the Sale is built, so they survive a restart; the comma
        // splitting is left to the Sale constructor, both here and in Awake.
        this.state[WebserviceSaletypeKey] = webserviceCurrentSale;
        this.state[WebserviceSaleExpirationKey] = webserviceCurrentSaleExpiry.Ticks;

        this.webserviceSale = new Sale(webserviceCurrentSaleExpiry, webserviceCurrentSale);

        // SaleChanged fires on every pull, even when the pulled sale equals the previous one,
        // because no comparison is made.
        var oldSale = this.currentSale;
        this.currentSale = this.webserviceSale;
        this.OnSaleChanged(oldSale, this.currentSale);
    }

    private void OnSaleChanged(Sale oldSale, Sale newSale)
    {
        // With no subscribers the event is null, and invoking it would throw.
        if (this.SaleChanged != null)
        {
            this.SaleChanged.Invoke(oldSale, newSale);
        }
    }

    /// <summary>
    /// Parsed set of sale types plus an expiration; the flags are computed once in the constructor
    /// and no member changes them afterwards.
    /// </summary>
    public class Sale
    {
        public const string CashSaleType = "cash";
        public const string GoldSaleType = "gold";
        public const string ExpansionsSaleType = "expansions";
        public const string ItemSalePrefix = "unit.";

        private string[] saleTypes;
        private DateTime expiration;

        private bool cash;
        private bool gold;
        private bool expansions;
        private bool items;

        /// <summary>
        /// Both shorter overloads expire at DateTime.MaxValue, which Update treats as never
        /// expiring.
        /// </summary>
        public Sale() : this(DateTime.MaxValue, new string[0])
        {
        }

        public Sale(params string[] saleTypes) : this(DateTime.MaxValue, saleTypes)
        {
        }

        public Sale(DateTime expiration, params string[] saleTypes)
        {
            this.expiration = expiration;

            // If null or zero length, set as empty array
            if (saleTypes == null || saleTypes.Length == 0)
            {
                this.saleTypes = new string[0];
            }
            else
            {
                // Comma-separated list (coming from the webservice) is split
                var result = new List<string>();
                // Example: {"cash,unit.farm", null} becomes ["cash", "unit.farm"]. Null entries
                // are skipped. Pieces are not trimmed, and "cash," adds an empty piece.
                foreach (var type in saleTypes)
                {
                    if (type != null)
                    {
                        result.AddRange(type.Split(new[] { ',' }));
                    }
                }

                this.saleTypes = result.ToArray();
            }

            // Initialize properties to false
            this.cash = false;
            this.gold = false;
            this.expansions = false;
            this.items = false;

            // Matching is exact and case-sensitive, so " gold" or "Gold" sets no flag;
            // unrecognised types stay in saleTypes and still appear in ToString.
            foreach (var type in this.saleTypes)
            {
                if (type.Equals(CashSaleType))
                {
                    this.cash = true;
                }
                else if (type.Equals(GoldSaleType))
                {
                    this.gold = true;
                }
                else if (type.Equals(ExpansionsSaleType))
                {
                    this.expansions = true;
                }
                else if (type.StartsWith(ItemSalePrefix))
                {
                    this.items = true;
                }
            }
        }

        public DateTime Expiration
        {
            get
            {
                return this.expiration;
            }
        }

        public bool Cash
        {
            get
            {
                return this.cash;
            }
        }

        public bool Gold
        {
            get
            {
                return this.gold;
            }
        }

        public bool Expansions
        {
            get
            {
                return this.expansions;
            }
        }

        public bool Items
        {
            get
            {
                return this.items;
            }
        }

        public bool HasSale
        {
            get
            {
                // Items is not part of this check, so a sale made only of "unit." types reports
                // false.
                return this.Cash || this.Gold || this.Expansions;
            }
        }

        public override string ToString()
        {
            var typesStr = string.Empty;
            foreach (var type in this.saleTypes)
            {
                if (typesStr.Length > 0)
                {
                    typesStr += ",";
                }

                typesStr += type;
            }

            // A past expiration gives a negative span; MaxValue prints "never" and no types print
            // "empty".
            return string.Format(
                "[Sale: {0} (Expires in: {1})]",
                typesStr.Length != 0 ? typesStr : "empty",
                this.expiration != DateTime.MaxValue ? TimeSpan.FromSeconds(this.expiration.Subtract(DateTime.UtcNow).TotalSeconds).ToString() : "never"
            );
        }
    }
}
