using System;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

using UnityEngine;

using IXBERO.Core;
using IXBERO.Core.Utilities;
using IXBERO.Storage;

namespace Engine.DependencyTree {
	public sealed class DependencyTree : SingletonMonobehaviour<DependencyTree> {
		public const string RootIdentifier = "root";

		public StorageLifecycle storageLifecycle = StorageLifecycle.Game;
		public string storageKey = "DependencyTree";
		public event Dependency.AchievedChangedEventHandler DependencyAchievedChangedEvent;
		public event Dependency.ActiveChangedEventHandler DependencyActiveChangedEvent;
		public event Dependency.RewardClaimedEventHandler DependencyRewardClaimedEvent;

		/// <summary>
		/// Optional XML <see cref="TextAsset"/> to parse the tree structure from. Set from the Inspector.
		/// </summary>
		public TextAsset treeXML;

		int _mutating;

		Dictionary<string, System.Reflection.ConstructorInfo> _dependencyTypeCache;
		Dictionary<string, object> _persistentState;

		DependencyState _treeState;
		Communicator _communicator;

		Dependency _root;
		Dictionary<string, Dependency> _cache;
		Dictionary<string, DependencyTemplate> _templates;

		protected override void Awake() {
			base.Awake();

			_mutating = 0;
			_persistentState = Storage.Get(storageLifecycle).GetDictionary(storageKey);
			_communicator = new CommunicatorInstance(this);

			_cache = new Dictionary<string, Dependency>();
			_templates = new Dictionary<string, DependencyTemplate>();

			_treeState = DependencyState.Created;

			// _root is still null at this point, so this traversal reaches no nodes. The root is
			// created afterwards and is still covered by the matching EndMutating.
			BeginMutating();

			try {
				_root = CreateDependency(RootIdentifier, null);
				// The root is added to the cache by hand because it has no parent AddChild call to
				// trigger OnSubTreeAttached.
				_cache[_root.Identifier] = _root;

				if(treeXML != null) {
					ParseTreeXML(treeXML.text);
				}
			} finally {
				EndMutating();
			}
		}

		/// <summary>
		/// Unity runs Start after every Awake, so the whole parsed tree exists by now. Only nodes
		/// still in the Created state are started, which skips any that were started earlier.
		/// </summary>
		void Start() {
			_treeState = DependencyState.Started;
			Traverse((dependency) => {
				if(dependency.State == DependencyState.Created) {
					dependency.OnStart();
				}
			});
		}

		protected override void OnDestroy() {
			base.OnDestroy();

			_treeState = DependencyState.Destroyed;
			Traverse((dependency) => {
				if(dependency.State != DependencyState.Destroyed) {
					dependency.OnDestroy();
				}
			});
		}

		public Dependency Root {
			get {
				return _root;
			}
		}

		/// <summary>
		/// Accesses a <see cref="Dependency"/> with an identifier, if it exists.
		/// </summary>
		/// <param name="identifier">The identifier on the dependency.</param>
		/// <exception name="KeyNotFoundException">If no dependency with identifier exists.</exception>
		/// <exception name="ArgumentNullException">If identifier is null.</exception>
		public Dependency this[string identifier] {
			// Lookup covers only identified nodes that are attached to the tree, plus the root.
			get {
				if(identifier == null) throw new ArgumentNullException("identifier");

				Dependency dependency;
				if(_cache.TryGetValue(identifier, out dependency)) return dependency;

				throw new KeyNotFoundException("No dependency with identifier " + identifier + " exists.");
			}
		}

		public bool IsMutating {
			get {
				return _mutating > 0;
			}
		}

		/// <summary>
		/// Checks if a <see cref="Dependency"/> with an identifier exists.
		/// </summary>
		/// <param name="identifier">The identifier on the dependency to find.</param>
		/// <exception name="ArgumentNullException">If identifier is null.</exception>
		public bool ContainsDependency(string identifier) {
			if(identifier == null) throw new ArgumentNullException("identifier");
			return _cache.ContainsKey(identifier);
		}

		/// <summary>
		/// Retrieves a <see cref="Dependency"/> with an identifier, if it exists.
		/// </summary>
		/// <param name="identifier">The identifier on the dependency.</param>
		/// <param name="dependency">Output dependency if one with the identifier exists, or null otherwise.</param>
		/// <exception name="ArgumentNullException">If identifier is null.</exception>
		public bool TryGetDependency(string identifier, out Dependency dependency) {
			if(identifier == null) throw new ArgumentNullException("identifier");
			return _cache.TryGetValue(identifier, out dependency);
		}

		/// <summary>
		/// Checks if a <see cref="DependencyTemplate"/> with an identifier exists.
		/// </summary>
		/// <param name="identifier">The identifier on the dependency template.</param>
		/// <exception name="ArgumentNullException">If identifier is null.</exception>
		public bool ContainsTemplate(string identifier) {
			if(identifier == null) throw new ArgumentNullException("identifier");
			return _templates.ContainsKey(identifier);
		}

		/// <summary>
		/// Accesses a <see cref="DependencyTemplate"/> with an identifier, if it exists.
		/// </summary>
		/// <param name="identifier">The identifier on the dependency template.</param>
		/// <exception name="KeyNotFoundException">If no template with identifier exists.</exception>
		/// <exception name="ArgumentNullException">If identifier is null.</exception>
		public DependencyTemplate GetTemplate(string identifier) {
			if(identifier == null) throw new ArgumentNullException("identifier");
			return _templates[identifier];
		}

		/// <summary>
		/// Retrieves a <see cref="DependencyTemplate"/> with an identifier, if it exists.
		/// </summary>
		/// <param name="identifier">The identifier on the template.</param>
		/// <param name="template">Output template if one with the identifier exists, or null otherwise.</param>
		/// <exception name="ArgumentNullException">If identifier is null.</exception>
		public bool TryGetTemplate(string identifier, out DependencyTemplate template) {
			if(identifier == null) throw new ArgumentNullException("identifier");
			return _templates.TryGetValue(identifier, out template);
		}

		/// <summary>
		/// Begins mutating the tree structure or properties. Mutation should NEVER occur outside calls to BeginMutate() and EndMutate()!
		/// </summary>
		public void BeginMutating() {
			_mutating++;

			// Only the outermost call sets up the type cache and notifies nodes. Nested Begin/End
			// pairs just adjust the counter, so nodes see exactly one OnBeginMutating and one
			// OnEndMutating per outermost pair.
			if(_mutating == 1) {
				_dependencyTypeCache = new Dictionary<string, System.Reflection.ConstructorInfo>();

				Traverse((dependency) => {
					dependency.OnBeginMutating();
				});
			}
		}

		/// <summary>
		/// Ends mutating the tree structure or properties. This will notify dependencies, finalize state updates, and emit events.
		/// </summary>
		public void EndMutating() {
			// The check comes before the decrement, so nodes get OnEndMutating while IsMutating is
			// still true and may still mutate. Calling EndMutating without a matching Begin drives
			// the counter negative, and later mutation then throws.
			if(_mutating == 1) {
				Traverse((dependency) => {
					dependency.OnEndMutating();
				});

				_dependencyTypeCache = null;
			}

			_mutating--;
		}

		/// <summary>
		/// Creates a new <see cref="Dependency"/>. Note that it just is allocated and does not get added to the tree. Use <see cref="Engine.DependencyTree.Dependency.AddChild(Dependency)"/> to do that.
		/// </summary>
		/// <param name="identifier">Optional identifier to uniquely identify the dependency by or null.</param>
		/// <param name="properties">Optional dictionary defining various configurable properties or null.</param>
		/// <returns>Allocated dependency.</returns>
		public Dependency CreateDependency(string identifier, Dictionary<string, string> properties) {
			return CreateDependency(identifier, properties, null);
		}

		/// <summary>
		/// Creates a new <see cref="Dependency"/>. Note that it just is allocated and does not get added to the tree. Use <see cref="Engine.DependencyTree.Dependency.AddChild(Dependency)"/> to do that.
		/// </summary>
		/// <param name="identifier">Optional identifier to uniquely identify the dependency by or null.</param>
		/// <param name="properties">Optional dictionary defining various configurable properties or null.</param>
		/// <param name="className">Optional full name of the class that deriving from Dependency, or null to use the base Dependency class.</param>
		/// <returns>Allocated dependency.</returns>
		public Dependency CreateDependency(string identifier, Dictionary<string, string> properties, string className) {
			EnsureMutating();

			if(className == null) className = typeof(Dependency).FullName;

			System.Reflection.ConstructorInfo constructor;
			// _dependencyTypeCache only exists between the outermost BeginMutating and
			// EndMutating. EnsureMutating above guarantees it is not null here.
			if(!_dependencyTypeCache.TryGetValue(className, out constructor)) {
				Type type = null;
				try {
					type = Type.GetType(className);
				} catch(System.Exception e) {
					UnityEngine.Debug.LogError("Exception while trying to resolve type from string '" + className + "': " + e.ToString());
				}
				
				if(type == null) {
					UnityEngine.Debug.LogError("Could not resolve type from string '" + className + "'. This is probably a big error.");
					// A null return means the node is skipped. ParseDependencyXmlNode then drops
					// its whole subtree, including nested children and templates.
					return null;
				}

				if(!typeof(Dependency).GetCompatibleTypeInfo().IsAssignableFrom(type.GetCompatibleTypeInfo())) {
					UnityEngine.Debug.LogError("Type '" + className + "' is not a subclass of Dependency. This is probably a big error.");
					return null;
				}

				Type[] ctorType = new Type[] { typeof(string), typeof(Dictionary<string, object>), typeof(Dictionary<string, string>), typeof(Communicator) };
				constructor = type.GetConstructor(ctorType);

				if(constructor == null) {
					// The fallback is also cached, so later requests for this className get a
					// plain Dependency and log nothing more.
					UnityEngine.Debug.LogError("Dependency type '" + className + "' does not have a constructor in the form (string, Dictionary<string, object>, Dictionary<string, string>, DependencyTree.Communicator). Defaulting to type Dependency, but this is probably a big error.");
					constructor = typeof(Dependency).GetConstructor(ctorType);
				}

				_dependencyTypeCache[className] = constructor;
			}

			// A null identifier gets null state. Any other identifier gets a state dictionary that
			// is stored in the tree's persistent storage, so a new node reuses whatever was saved
			// under its identifier.
			object[] parameters = new object[] { identifier, GetDependencyPersistentState(identifier), properties, _communicator };
			return (Dependency) constructor.Invoke(parameters);
		}

		/// <summary>
		/// Traverses the depedency tree, starting from the root dependency, using a traverser to call on every node.
		/// </summary>
		/// <param name="traverser">Method to call on each element of the tree.</param>
		public void Traverse(Dependency.Traverser traverser) {
			if(_root != null) {
				_root.Traverse(traverser);
			}
		}

		void OnSubTreeAttached(Dependency parent, Dependency child) {
			EnsureMutating();

			// This throws on a duplicate identifier anywhere in the subtree. Identifiers cached
			// before the duplicate stay in the cache.
			AddToCache(child);

			// A subtree attached after the tree has started or been destroyed is brought to the
			// tree's lifecycle state immediately. Before Start it stays Created, and Start will
			// reach it later.
			if(_treeState == DependencyState.Destroyed) {
				child.Traverse((c) => {
					if(c.State != DependencyState.Destroyed) c.OnDestroy();
				});
			} else if(_treeState == DependencyState.Started) {
				child.Traverse((c) => {
					if(c.State == DependencyState.Created) c.OnStart();
				});
			}
		}
		/// <summary>
		/// The detached subtree is removed from lookup only. Its nodes are not destroyed and keep
		/// their lifecycle state.
		/// </summary>
		void OnSubTreeDetached(Dependency parent, Dependency child) {
			EnsureMutating();
			RemoveFromCache(child);
		}
		void OnSubTreeAchievedChanged(Dependency subTree, bool achieved) {
			FireDependencyAchievedChangedEvent(subTree, achieved);
		}
		void OnDependencyActiveChanged(Dependency dependency, bool active) {
			FireDependencyActiveChangedEvent(dependency, active);
		}
		void OnDependencyRewardClaimed(Dependency dependency, bool claimed) {
			FireDependencyRewardClaimedEvent(dependency, claimed);
		}

		void FireDependencyAchievedChangedEvent(Dependency dependency, bool achieved) {
			// Handlers are called synchronously inside the notifying node's call, often during
			// mutation.
			if(DependencyAchievedChangedEvent != null) DependencyAchievedChangedEvent(dependency, achieved);
		}
		void FireDependencyActiveChangedEvent(Dependency dependency, bool active) {
			if(DependencyActiveChangedEvent != null) DependencyActiveChangedEvent(dependency, active);
		}
		void FireDependencyRewardClaimedEvent(Dependency dependency, bool claimed) {
			if(DependencyRewardClaimedEvent != null) DependencyRewardClaimedEvent(dependency, claimed);
		}

		Dictionary<string, object> GetDependencyPersistentState(string identifier) {
			if(identifier == null) return null;

			object value;
			if(_persistentState.TryGetValue(identifier, out value) && value is Dictionary<string, object>) {
				return (Dictionary<string, object>) value;
			}

			Dictionary<string, object> dependencyState = new Dictionary<string, object>();
			_persistentState[identifier] = dependencyState;

			return dependencyState;
		}

		void EnsureMutating() {
			if(_mutating <= 0) {
				throw new InvalidOperationException("Can't mutate DependencyTree outside of calls to BeginMutate() and EndMutate().");
			}
		}

		void ParseTreeXML(string xml) {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			// XmlResolver is null so LoadXml never fetches external DTDs or entities that the
			// asset refers to.
			XmlNode rootNode = doc.LastChild;

			if(rootNode.Name != "dependency-tree") {
				throw new FormatException("Missing root <dependency-tree> node.");
			}

			BeginMutating();

			try {
				Dictionary<string, string> classShortcuts = new Dictionary<string, string>();

				// Nodes are handled in document order, so a class-shortcut only applies to
				// dependency and template nodes that come after it. Unknown node names are
				// ignored.
				foreach(XmlNode node in rootNode) {
					if(node.Name == "class-shortcut") {
						string name = null;
						XmlAttribute nameAttr = node.Attributes["name"];
						if(nameAttr != null) {
							name = nameAttr.Value;
							if(name.Length == 0) name = null;
						}
						if(name == null) throw new FormatException("Class-shortcut node is missing a 'name' attribute.");

						string className = node.InnerText;
						if(string.IsNullOrEmpty(className)) throw new FormatException("Class-shortcut node is missing a class name as its InnerText.");

						// A later shortcut with the same name overrides the earlier one.
						classShortcuts[name] = className;
					} else if(node.Name == "dependency") {
						ParseDependencyXmlNode(_root, node, classShortcuts);
					} else if(node.Name == "template") {
						ParseTemplateXmlNode(_root, node, classShortcuts);
					}
				}
			} finally {
				EndMutating();
			}
		}

		void ParseDependencyXmlNode(Dependency parent, XmlNode node, Dictionary<string, string> classShortcuts) {
			string id = null;
			XmlAttribute idAttr = node.Attributes["id"];
			if(idAttr != null) {
				id = idAttr.Value;
				if(id.Length == 0) id = null;
			}

			string className = null;
			XmlAttribute clsAttr = node.Attributes["class"];
			if(clsAttr != null) {
				className = clsAttr.Value;
				if(className.Length == 0) className = null;
			}
			// A class name that is not a shortcut is passed on as a full type name for
			// Type.GetType. No class at all means base Dependency.
			if(className != null && classShortcuts.ContainsKey(className)) className = classShortcuts[className];

			Dictionary<string, string> properties = null;
			List<XmlNode> childDependencies = null;
			List<XmlNode> childTemplates = null;

			// Children are gathered first because CreateDependency needs all properties up front.
			// Child nodes are built only after this node is attached, so each child's parent is
			// already in the tree.
			foreach(XmlNode child in node) {
				if(child.Name == "property") {
					if(properties == null) properties = new Dictionary<string, string>();

					KeyValuePair<string, string> property = ParsePropertyXmlNode(child);
					// Duplicate properties throw here, while the identifier may be null in the
					// message.
					if(properties.ContainsKey(property.Key)) throw new FormatException("Dependency '" + id + "' contains a duplicate property '" + property.Key + "'.");
					properties[property.Key] = property.Value;
				} else if(child.Name == "dependency") {
					if(childDependencies == null) childDependencies = new List<XmlNode>();
					childDependencies.Add(child);
				} else if(child.Name == "template") {
					if(childTemplates == null) childTemplates = new List<XmlNode>();
					childTemplates.Add(child);
				}
			}

			Dependency dependency = CreateDependency(id, properties, className);
			if(dependency != null) {
				// AddChild is expected to report to the tree through the communicator, which adds
				// the identifier to the cache. Nested children are then attached to a parent that
				// is already cached.
				parent.AddChild(dependency);

				if(childDependencies != null) {
					foreach(XmlNode child in childDependencies) ParseDependencyXmlNode(dependency, child, classShortcuts);
				}
				if(childTemplates != null) {
					foreach(XmlNode child in childTemplates) ParseTemplateXmlNode(dependency, child, classShortcuts);
				}
			}
		}

		/// <summary>
		/// Templates are stored globally by identifier. The parent argument is not used, so a
		/// template nested in a dependency is still visible everywhere. Duplicate template
		/// identifiers throw even across different parents.
		/// </summary>
		void ParseTemplateXmlNode(Dependency parent, XmlNode node, Dictionary<string, string> classShortcuts) {
			string id = null;
			XmlAttribute idAttr = node.Attributes["id"];
			if(idAttr != null) {
				id = idAttr.Value;
				if(id.Length == 0) id = null;
			}
			if(id == null) throw new FormatException("Template node is missing an 'id' attribute.");
			if(_templates.ContainsKey(id)) throw new FormatException("A template with identifier '" + id + "' already exists.");

			string className = null;
			XmlAttribute clsAttr = node.Attributes["class"];
			if(clsAttr != null) {
				className = clsAttr.Value;
				if(className.Length == 0) className = null;
			}
			if(className != null && classShortcuts.ContainsKey(className)) className = classShortcuts[className];

			// Unlike the dependency path, properties are never null here, even when the template
			// has no properties.
			Dictionary<string, string> properties = new Dictionary<string, string>();

			foreach(XmlNode child in node) {
				if(child.Name == "property") {
					KeyValuePair<string, string> property = ParsePropertyXmlNode(child);
					if(properties.ContainsKey(property.Key)) throw new FormatException("Template '" + id + "' contains a duplicate property '" + property.Key + "'.");
					properties[property.Key] = property.Value;
				} else if(child.Name == "dependency" || child.Name == "template") {
					// Templates are flat, and any nested dependency or template is rejected.
					throw new FormatException("Dependencies and templates cannot be nested within a template.");
				}
			}

			DependencyTemplate template = new DependencyTemplate(id, className, properties);
			_templates[template.Identifier] = template;
		}

		KeyValuePair<string, string> ParsePropertyXmlNode(XmlNode node) {
			string key = null;
			XmlAttribute keyAttr = node.Attributes["name"];
			if(keyAttr != null) {
				key = keyAttr.Value;
				if(key.Length == 0) key = null;
			}
			if(key == null) throw new FormatException("Property node is missing a 'name' attribute.");

			// An empty or missing body gives an empty string value, not an error.
			string value = node.InnerText;

			return new KeyValuePair<string, string>(key, value);
		}

		void AddToCache(Dependency dep) {
			if(dep.Identifier != null) {
				if(_cache.ContainsKey(dep.Identifier)) throw new ArgumentException("A dependency with identifier '" + dep.Identifier + "' already exists.", "dep");
				_cache[dep.Identifier] = dep;
			}

			foreach(Dependency child in dep.Children) {
				AddToCache(child);
			}
		}

		/// <summary>
		/// A missing identifier is ignored by Remove, so removing a subtree that was never cached
		/// does nothing.
		/// </summary>
		void RemoveFromCache(Dependency dep) {
			if(dep.Identifier != null) {
				_cache.Remove(dep.Identifier);
			}

			foreach(Dependency child in dep.Children) {
				RemoveFromCache(child);
			}
		}

		public interface Communicator {
			DependencyTree Tree { get; }

			void NotifySubTreeAttached(Dependency parent, Dependency child);
			void NotifySubTreeDetached(Dependency parent, Dependency child);

			void NotifySubTreeAchievedChanged(Dependency subTree, bool achieved);
			void NotifyActiveChanged(Dependency dependency, bool active);
			void NotifyRewardClaimed(Dependency dependency, bool claimed);
		}
		/// <summary>
		/// The communicator is the only way for nodes to reach the tree's private hooks. The
		/// constructor allows one per tree, and Awake creates it before any node.
		/// </summary>
		class CommunicatorInstance : Communicator {
			DependencyTree _tree;
			public CommunicatorInstance(DependencyTree tree) {
				// _communicator is still null while Awake runs this constructor, because the
				// assignment happens after construction.
				if(tree._communicator != null) throw new InvalidOperationException("The specified tree already has a communicator.");
				this._tree = tree;
			}
			public DependencyTree Tree {
				get {
					return _tree;
				}
			}

			public void NotifySubTreeAttached(Dependency parent, Dependency child) {
				_tree.OnSubTreeAttached(parent, child);
			}
			public void NotifySubTreeDetached(Dependency parent, Dependency child) {
				_tree.OnSubTreeDetached(parent, child);
			}

			public void NotifySubTreeAchievedChanged(Dependency subTree, bool achieved) {
				_tree.OnSubTreeAchievedChanged(subTree, achieved);
			}
			public void NotifyActiveChanged(Dependency dependency, bool active) {
				_tree.OnDependencyActiveChanged(dependency, active);
			}
			public void NotifyRewardClaimed(Dependency dependency, bool claimed) {
				_tree.OnDependencyRewardClaimed(dependency, claimed);
			}
		}
	}
}
