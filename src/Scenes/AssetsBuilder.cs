/*
 * Builds the Game scene's asset collections under an "Assets" object in context.Managers. Each
 * collection type gets a key list and a function that makes a placeholder asset for a key. The
 * keys come from an enum, the goal tree XML, the available cultures or the store product file.
 * Fill pairs keys with assets and writes the list into the component's _assets field. Sprites and
 * materials come from SceneBuilder by name, while plings, tile icons and particles are small
 * prefabs built through EngineLoop.BuildPrefab.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CIG;
using CIG.Translation;
using LanvoRix;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The Game scene's asset collections, one placeholder asset for every key the game asks for:
    /// the enum keys, the quest sprites the goal tree names, the languages' flags and the shop's
    /// pack pictures ("gold1", "cash1", "cranes1" ...).
    /// </summary>
    public static class AssetsBuilder
    {
        private const string StoreProductsFileName = "store_products.txt";

        public static void Build(GameSceneContext context)
        {
            GameObject assets = SceneBuilder.Child(context.Managers, "Assets");

            // The key's own name becomes the sprite name here; the other sprite collections below
            // put Surface, SurfaceGray, IslandIcon, Quest_ or Flag_ in front of the key.
            Fill<UISpriteAssetCollection, UISpriteAssetCollection.UISprite, CIGEnums.UISpriteType, Sprite>(assets, EnumValues<CIGEnums.UISpriteType>(), key => SceneBuilder.Sprite(key.ToString()));
            Fill<SurfaceSpriteAssetCollection, SurfaceSpriteAssetCollection.SurfaceSprite, CIGEnums.SurfaceType, Sprite>(assets, EnumValues<CIGEnums.SurfaceType>(), key => SceneBuilder.Sprite("Surface" + key));
            Fill<SurfaceSpriteGrayAssetCollection, SurfaceSpriteGrayAssetCollection.SurfaceSpriteGray, CIGEnums.SurfaceType, Sprite>(assets, EnumValues<CIGEnums.SurfaceType>(), key => SceneBuilder.Sprite("SurfaceGray" + key));
            // Island.None gets no icon.
            Fill<IslandIconAssetCollection, IslandIconAssetCollection.IslandIcon, Island, Sprite>(assets, EnumValues<Island>().FindAll(island => island != Island.None), key => SceneBuilder.Sprite("IslandIcon" + key));
            Fill<MaterialAssetCollection, MaterialAssetCollection.Materials, CIGEnums.MaterialType, Material>(assets, EnumValues<CIGEnums.MaterialType>(), key => SceneBuilder.Material(key.ToString()));
            Fill<QuestSpriteAssetCollection, QuestSpriteAssetCollection.QuestSprite, string, Sprite>(assets, QuestSpriteNames(), key => SceneBuilder.Sprite("Quest_" + key));
            Fill<FlagSpriteAssetCollection, FlagSpriteAssetCollection.FlagSprite, string, Sprite>(assets, CultureIdentifiers(), key => SceneBuilder.Sprite("Flag_" + key));
            // Pack names such as gold1 are already full sprite names, so no prefix is added.
            Fill<CurrencyPackSpriteAssetCollection, CurrencyPackSpriteAssetCollection.CurrencyPackSprite, string, Sprite>(assets, CurrencyPackNames(), key => SceneBuilder.Sprite(key));
            Fill<PlingAssetCollection, PlingAssetCollection.Plings, CIGEnums.PlingType, Pling>(assets, EnumValues<CIGEnums.PlingType>(), PlingPrefab);
            Fill<GridTileIconAssetCollection, GridTileIconAssetCollection.GridTileIcons, CIGEnums.GridTileIconType, GridTileIcon>(assets, EnumValues<CIGEnums.GridTileIconType>(), GridTileIconPrefab);
            Fill<ParticlesAssetCollection, ParticlesAssetCollection.Particles, CIGEnums.ParticleType, SpawnedParticles>(assets, EnumValues<CIGEnums.ParticleType>(), ParticlesPrefab);
        }

        /// <summary>
        /// Adds the collection to the object, with one entry (key, asset of the key) per key.
        /// </summary>
        private static void Fill<TCollection, TEntry, TKey, TValue>(GameObject holder, List<TKey> keys, Func<TKey, TValue> asset)
            where TCollection : DictionaryAssetCollection<TEntry, TKey, TValue, TCollection>
            where TEntry : DictionaryAssetCollection<TEntry, TKey, TValue, TCollection>.SerializableDictionary, new()
        {
            // Entries follow the order of keys; Fill itself neither skips nor merges keys.
            List<TEntry> entries = new List<TEntry>();
            foreach (TKey key in keys)
            {
                TEntry entry = new TEntry();
                entry.Key = key;
                entry.Value = asset(key);
                entries.Add(entry);
            }
            // Each call adds a new component of type TCollection to holder.
            TCollection collection = holder.AddComponent<TCollection>();
            SceneBuilder.SetField(collection, "_assets", entries);
        }

        private static List<T> EnumValues<T>() where T : struct
        {
            return new List<T>((T[])Enum.GetValues(typeof(T)));
        }

        /// <summary>
        /// Every "sprite" and "achieved-sprite" the goal tree names.
        /// </summary>
        private static List<string> QuestSpriteNames()
        {
            List<string> names = new List<string>();
            TextAsset treeXml = Resources.Load<TextAsset>(ManagersBuilder.DependencyTreePath);
            // Without the tree resource, no quest sprites are listed and the quest collection is
            // built empty.
            if (treeXml == null)
            {
                return names;
            }
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching any external DTD or entity the text
            // refers to.
            doc.XmlResolver = null;
            doc.LoadXml(treeXml.text);
            // Matches property elements at any depth whose name attribute is sprite or
            // achieved-sprite; the element's text is the sprite name.
            foreach (XmlNode property in doc.SelectNodes("//property[@name='sprite' or @name='achieved-sprite']"))
            {
                string name = property.InnerText;
                // Empty names are skipped and repeats are kept once, in order of first appearance,
                // so each quest sprite key appears once.
                if (name.Length > 0 && !names.Contains(name))
                {
                    names.Add(name);
                }
            }
            return names;
        }

        private static List<string> CultureIdentifiers()
        {
            List<string> identifiers = new List<string>();
            foreach (Localization.Culture culture in Localization.AvailableCultures)
            {
                // One flag key per available culture, in Localization's order.
                identifiers.Add(culture.Identifier);
            }
            return identifiers;
        }

        /// <summary>
        /// "gold1".."goldN" and "cash1".."cashN" for the shop's packs of each currency (normal and
        /// sale lists alike), "cranes1".."cranesN" for its crane packs, as store_products.txt lists
        /// them.
        /// </summary>
        private static List<string> CurrencyPackNames()
        {
            Dictionary<string, int> counts = new Dictionary<string, int>();
            string path = Path.Combine(AppContext.BaseDirectory, "Data", StoreProductsFileName);
            // A missing file means no pack names and an empty pack collection.
            if (File.Exists(path))
            {
                foreach (string rawLine in File.ReadAllLines(path))
                {
                    // Fields are tab-separated: field 0 is the category and field 2 the currencies
                    // text. Lines with fewer than three fields, or whose first field starts with
                    // #, are skipped.
                    string[] fields = rawLine.Trim().Split('\t');
                    if (fields.Length < 3 || fields[0].StartsWith("#"))
                    {
                        continue;
                    }
                    // Counts products per category and picture; e.g. a line in category A with
                    // Cash:100,Gold:5 in field 2 counts toward the key A/cash.
                    string list = fields[0].Trim() + "/" + PackPicture(fields[0].Trim(), fields[2].Trim());
                    int count;
                    counts.TryGetValue(list, out count);
                    counts[list] = count + 1;
                }
            }

            Dictionary<string, int> packs = new Dictionary<string, int>();
            foreach (KeyValuePair<string, int> pair in counts)
            {
                // Takes the picture from after the first "/". A picture listed in several
                // categories keeps its largest count, so normal and sale lists share one set of
                // names.
                string picture = pair.Key.Substring(pair.Key.IndexOf('/') + 1);
                int count;
                packs.TryGetValue(picture, out count);
                packs[picture] = Math.Max(count, pair.Value);
            }

            List<string> names = new List<string>();
            foreach (KeyValuePair<string, int> pair in packs)
            {
                // Numbering starts at 1. Example: gold packs counted 3 in one category and 2 in
                // another, plus 4 cash packs, give gold1 to gold3 and cash1 to cash4.
                for (int i = 1; i <= pair.Value; i++)
                {
                    names.Add(pair.Key + i);
                }
            }
            return names;
        }

        private static string PackPicture(string category, string currencies)
        {
            // Crane packs are named by their category, whatever their currencies field holds.
            if (category == "Cranes")
            {
                return "cranes";
            }
            // Otherwise the first currency's name, lowercased: Gold:100 gives gold, and a text
            // without ":" is used whole.
            return currencies.Split(':')[0].Trim().ToLowerInvariant();
        }

        /// <summary>
        /// The pling rising over a building or balloon: a label for the amount.
        /// </summary>
        private static Pling PlingPrefab(CIGEnums.PlingType type)
        {
            // Builds one prefab per pling type and returns the Pling component of the built
            // prefab; the label object goes into the Pling's _label field.
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject("Pling" + type, typeof(RectTransform));
                Pling pling = go.AddComponent<Pling>();
                SceneBuilder.SetField(pling, "_label", SceneBuilder.Label(go, "Label"));
                return go;
            });
            return prefab.GetComponent<Pling>();
        }

        /// <summary>
        /// The icon over a tile: a sprite, and for the level icon the level's label.
        /// </summary>
        private static GridTileIcon GridTileIconPrefab(CIGEnums.GridTileIconType type)
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject(type + "Icon");
                // The sprite name is the type's name followed by Icon, at 32 by 32.
                go.AddComponent<SpriteRenderer>().sprite = SceneBuilder.Sprite(type + "Icon", 32, 32);
                // Only the Level icon gets LevelGridTileIcon, with its label stored in
                // _levelLabel; the other types get a plain GridTileIcon.
                if (type == CIGEnums.GridTileIconType.Level)
                {
                    LevelGridTileIcon icon = go.AddComponent<LevelGridTileIcon>();
                    SceneBuilder.SetField(icon, "_levelLabel", SceneBuilder.Label(go, "Level"));
                }
                else
                {
                    go.AddComponent<GridTileIcon>();
                }
                return go;
            });
            return prefab.GetComponent<GridTileIcon>();
        }

        private static SpawnedParticles ParticlesPrefab(CIGEnums.ParticleType type)
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject(type.ToString());
                SpawnedParticles particles = go.AddComponent<SpawnedParticles>();
                GameObject system = new GameObject("Particles");
                // The particle system sits on a child object; SetParent with false keeps the
                // child's local transform as created, so it sits at the parent's origin.
                system.transform.SetParent(go.transform, false);
                // The single ParticleSystem is the only entry of the array written to
                // _particleSystems.
                SceneBuilder.SetField(particles, "_particleSystems", new ParticleSystem[] { system.AddComponent<ParticleSystem>() });
                return go;
            });
            return prefab.GetComponent<SpawnedParticles>();
        }
    }
}
