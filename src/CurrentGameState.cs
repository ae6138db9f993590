/*
 * Keeps game data in two DataNode trees: a static one read from a Resources text asset, and a
 * dynamic one that is saved and loaded as BSON. GetModel finds a path in the dynamic tree first
 * and then in the static tree, and hands out a cached clone with its dynamic attachment and
 * resolved model links. Save copies cached clones that differ from their source back into the
 * dynamic tree, and serialization runs Save first. Init must run before models are read; a full
 * Init also sets the shared instance and applies the audio settings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class CurrentGameState
{
	/// <summary>
	/// Pairs the node found in a tree with the clone handed to callers. Compare is false when there
	/// is no source, so Save writes back every entry added through AddModel.
	/// </summary>
	public class CacheItem
	{
		protected DataNode sourceNode;

		protected DataNode node;

		public DataNode Node => node;

		public CacheItem(DataNode src, DataNode clone)
		{
			sourceNode = src;
			node = clone;
		}

		public bool Compare()
		{
			if (sourceNode != null)
			{
				return sourceNode.Compare(node);
			}
			return false;
		}
	}

	/// <summary>
	/// Assigned only by a full Init. While it is null, the Instance getter asks InstancesManager to
	/// build the managers and can still return null.
	/// </summary>
	protected static CurrentGameState instance = null;

	protected DataNode staticDataRoot;

	[JsonProperty]
	protected DataNode dynamicDataRoot = new DataNode("DynamicRoot");

	protected DynamicAttachmentsStorageModel dynamicAttachmentsStorage;

	protected GenericDataStorageModel genericDataStorage;

	/// <summary>
	/// Keyed by dotted path, so repeated GetModel calls for a path return the same clone until the
	/// entry is removed or the cache is cleared.
	/// </summary>
	protected Dictionary<string, CacheItem> cache = new Dictionary<string, CacheItem>();

	public static CurrentGameState Instance
	{
		get
		{
			if (instance == null)
			{
				InstancesManager.CreateInstanceManager();
				if (instance == null)
				{
					Debug.LogWarning("CurrentGameState instance is null!");
				}
			}
			return instance;
		}
	}

	public DataNode StaticDataRoot => staticDataRoot;

	public DataNode DynamicDataRoot => dynamicDataRoot;

	public DynamicAttachmentsStorageModel DynamicAttachmentsStorage => dynamicAttachmentsStorage;

	public GenericDataStorageModel GenericDataStorage => genericDataStorage;

	public T GetModel<T>(string path) where T : DataNode
	{
		return GetModel(path) as T;
	}

	/// <summary>
	/// A path present in both trees yields a clone of the dynamic node. An unknown path, or a clone
	/// that is not a DataNode, returns null and is not cached.
	/// </summary>
	public DataNode GetModel(string path)
	{
		if (cache.ContainsKey(path))
		{
			return cache[path].Node;
		}
		DataNode dataNode = dynamicDataRoot.Find(path);
		if (dataNode == null && staticDataRoot != null)
		{
			dataNode = staticDataRoot.Find(path);
		}
		if (dataNode != null)
		{
			DataNode clone = dataNode.Clone() as DataNode;
			if (clone != null)
			{
				clone.DynamicAttachmentsStorage = DynamicAttachmentsStorage;
				clone.AttachedDynamicData = GetDynamicAttachment(clone);
				// The entry is cached before linking, so a link that leads back to this path finds
				// it in the cache instead of recursing without end.
				cache.Add(path, new CacheItem(dataNode, clone));
				PerformLateLinking(clone);
				if (clone.AttachedDynamicData != null)
				{
					foreach (object attachment in clone.AttachedDynamicData.Data.Values)
					{
						PerformLateLinking(attachment as IModelLinksProvider);
					}
				}
				// OnCloned runs only after the clone and its attachments have their links set.
				clone.OnCloned();
				return clone;
			}
		}
		return null;
	}

	protected GenericDataContainer<object> GetDynamicAttachment(DataNode sourceModel)
	{
		return DynamicAttachmentsStorage.GetAttachmentForModel(sourceModel);
	}

	/// <summary>
	/// Each link path is resolved through GetModel, so linked models are cached clones too. A path
	/// that matches nothing sets the link to null.
	/// </summary>
	protected void PerformLateLinking(IModelLinksProvider linksContainer)
	{
		if (linksContainer == null)
		{
			return;
		}
		List<IModelLink> links = linksContainer.GetLinks();
		if (links == null)
		{
			return;
		}
		for (int i = 0; i < links.Count; i++)
		{
			DataNode model = GetModel(links[i].GetLinkPath());
			links[i].SetLinkedModel(model);
		}
	}

	/// <summary>
	/// Does nothing if the path is already cached. If the dynamic tree already holds a node at the
	/// path, the given model is ignored and that existing node is cached as it is, without cloning.
	/// </summary>
	public void AddModel(string path, DataNode model)
	{
		if (!cache.ContainsKey(path))
		{
			DataNode dataNode = dynamicDataRoot.Find(path);
			if (dataNode == null)
			{
				dataNode = dynamicDataRoot.AddNode(path, model);
				dataNode.AttachedDynamicData = GetDynamicAttachment(dataNode);
				PerformLateLinking(dataNode);
			}
			cache.Add(path, new CacheItem(null, dataNode));
		}
	}

	public void RemoveModel(string path)
	{
		dynamicDataRoot.RemoveNode(path);
		if (cache.ContainsKey(path))
		{
			cache.Remove(path);
		}
	}

	/// <summary>
	/// Removes the node only from the dynamic tree; any cache entry for its path is kept.
	/// </summary>
	public void RemoveModel(DataNode model)
	{
		dynamicDataRoot.RemoveNode(model.GetFullPath(false));
	}

	public List<DataNode> GetAllModelsInGroup(string path)
	{
		return GetAllModelsInGroup<DataNode>(path);
	}

	/// <summary>
	/// Merges the static leaf paths with the dynamic ones that are not already listed, then loads
	/// each through GetModel. Results are therefore clones, with dynamic data preferred, and paths
	/// that fail to load are dropped.
	/// </summary>
	public List<T> GetAllModelsInGroup<T>(string path) where T : DataNode
	{
		List<string> staticPaths = new List<string>();
		List<string> dynamicPaths = new List<string>();
		DataNode staticGroup = staticDataRoot.Find(path);
		DataNode dynamicGroup = dynamicDataRoot.Find(path);
		GetAllModelsInGroup<T>(staticGroup, staticPaths);
		GetAllModelsInGroup<T>(dynamicGroup, dynamicPaths);
		List<string> paths = new List<string>(staticPaths);
		for (int i = 0; i < dynamicPaths.Count; i++)
		{
			if (!paths.Contains(dynamicPaths[i]))
			{
				paths.Add(dynamicPaths[i]);
			}
		}
		List<T> models = new List<T>();
		for (int j = 0; j < paths.Count; j++)
		{
			T model = GetModel<T>(paths[j]);
			if (model != null)
			{
				models.Add(model);
			}
		}
		return models;
	}

	public static void GetAllModelsInGroup(DataNode root, List<string> res, string replaceDelimeter = "")
	{
		GetAllModelsInGroup<DataNode>(root, res, replaceDelimeter);
	}

	/// <summary>
	/// Only leaves (nodes without nested data) are collected, so inner nodes of type T are skipped.
	/// For example, replaceDelimeter "/" turns "Items.Sword" into "Items/Sword".
	/// </summary>
	public static void GetAllModelsInGroup<T>(DataNode root, List<string> res, string replaceDelimeter = "") where T : DataNode
	{
		if (root == null)
		{
			return;
		}
		if (root.NestedData.Count == 0)
		{
			if (root is T)
			{
				string path = root.GetFullPath();
				if (string.IsNullOrEmpty(replaceDelimeter))
				{
					res.Add(path);
				}
				else
				{
					res.Add(path.Replace(".", replaceDelimeter));
				}
			}
			return;
		}
		foreach (KeyValuePair<string, DataNode> child in root.NestedData)
		{
			GetAllModelsInGroup<T>(child.Value, res, replaceDelimeter);
		}
	}

	/// <summary>
	/// Returns null when the path is not found, and an empty array when it is found but holds no
	/// leaf of type T.
	/// </summary>
	public static string[] GetAllModelsIDsInGroup<T>(DataNode root, string path, string replaceDelimeter = "") where T : DataNode
	{
		DataNode dataNode = root.Find(path);
		if (dataNode != null)
		{
			List<string> list = new List<string>();
			GetAllModelsIDsInGroupRec<T>(dataNode, list, replaceDelimeter);
			return list.ToArray();
		}
		return null;
	}

	protected static void GetAllModelsIDsInGroupRec<T>(DataNode root, List<string> res, string replaceDelimeter = "") where T : DataNode
	{
		if (root == null)
		{
			return;
		}
		if (root.NestedData.Count == 0)
		{
			if (root is T)
			{
				string path = root.GetFullPath();
				if (string.IsNullOrEmpty(replaceDelimeter))
				{
					res.Add(path);
				}
				else
				{
					res.Add(path.Replace(".", replaceDelimeter));
				}
			}
			return;
		}
		foreach (KeyValuePair<string, DataNode> child in root.NestedData)
		{
			GetAllModelsIDsInGroupRec<T>(child.Value, res, replaceDelimeter);
		}
	}

	/// <summary>
	/// Compares each cached clone with its source and writes changed clones into the dynamic tree
	/// at their path. The clones stay cached, so later edits are picked up on the next Save.
	/// </summary>
	public void Save()
	{
		Profiling profiling = new Profiling();
		foreach (KeyValuePair<string, CacheItem> item in cache)
		{
			if (!item.Value.Compare())
			{
				dynamicDataRoot.SetNode(item.Key, item.Value.Node);
			}
		}
		profiling.EndProfile("CGS Save");
	}

	/// <summary>
	/// Falls back to an empty static root when the asset is missing.
	/// </summary>
	protected virtual void LoadStaticData()
	{
		TextAsset textAsset = Resources.Load(CoreEngineLoadableResources.CGS_StaticData) as TextAsset;
		if (textAsset != null)
		{
			MemoryStream memoryStream = new MemoryStream(textAsset.bytes);
			staticDataRoot = Serialization.DeSerialize<DataNode>(memoryStream);
			memoryStream.Close();
		}
		else
		{
			staticDataRoot = new DataNode("StaticRoot");
		}
	}

	protected virtual void Init(CurrentGameState src, bool onlyDynamic)
	{
		// Only the dynamic tree is taken over from the loaded state; the static tree is reloaded
		// only when onlyDynamic is false.
		dynamicDataRoot = src.dynamicDataRoot;
		// Clones handed out before belong to the replaced data; the next Save must not write them back.
		cache.Clear();
		Init(onlyDynamic);
	}

	public virtual void Init(bool onlyDynamic)
	{
		Profiling profiling = null;
		if (!onlyDynamic)
		{
			Debug.Log("CGS Full Init");
			profiling = new Profiling();
			LoadStaticData();
			if (staticDataRoot != null)
			{
				staticDataRoot.Deserialized();
			}
		}
		// Both storage nodes are found or created in the dynamic tree here, before any GetModel
		// call, because GetModel reads attachments through dynamicAttachmentsStorage.
		dynamicDataRoot.Deserialized();
		dynamicAttachmentsStorage = dynamicDataRoot.GetNode(DynamicAttachmentsStorageModel.ModelName) as DynamicAttachmentsStorageModel;
		if (dynamicAttachmentsStorage == null)
		{
			dynamicAttachmentsStorage = (dynamicDataRoot.AddNode(new DynamicAttachmentsStorageModel()) as DynamicAttachmentsStorageModel);
		}
		dynamicAttachmentsStorage.Deserialized();
		genericDataStorage = (dynamicDataRoot.GetNode(GenericDataStorageModel.ModelName) as GenericDataStorageModel);
		if (genericDataStorage == null)
		{
			genericDataStorage = (dynamicDataRoot.AddNode(new GenericDataStorageModel()) as GenericDataStorageModel);
		}
		genericDataStorage.Deserialized();
		if (!onlyDynamic)
		{
			// The instance is assigned before the settings model is fetched, so code reached from
			// there through Instance sees this object.
			instance = this;
			BaseGameController gameController = BaseGameController.Instance;
			// If no audio settings model exists, a new one is added to the dynamic tree, so
			// ApplySettings always has a model.
			SettingsModel settingsModel = GetModel<SettingsModel>("Settings.AudioSettings");
			if (settingsModel == null)
			{
				settingsModel = new SettingsModel();
				AddModel("Settings.AudioSettings", settingsModel);
			}
			settingsModel.ApplySettings();
		}
		if (profiling != null)
		{
			profiling.EndProfile("CGS Full Init");
		}
	}

	protected virtual T DeserializeFromFile<T>(string path) where T : CurrentGameState
	{
		return Serialization.DeSerializeBSON<T>(path);
	}

	protected virtual T DeserializeFromData<T>(string data) where T : CurrentGameState
	{
		return Serialization.DeSerializeBSONFromData<T>(data);
	}

	protected virtual CurrentGameState DeserializeFromFile(string path)
	{
		return DeserializeFromFile<CurrentGameState>(path);
	}

	protected virtual CurrentGameState DeserializeFromData(string data)
	{
		return DeserializeFromData<CurrentGameState>(data);
	}

	/// <summary>
	/// liteInitialization is passed on as onlyDynamic, so a lite load skips reloading static data
	/// and leaves the shared instance unchanged. If deserialization returns null, this returns
	/// false and leaves the state untouched.
	/// </summary>
	public virtual bool LoadFromFile(string path, bool liteInitialization)
	{
		CurrentGameState currentGameState = DeserializeFromFile(path);
		if (currentGameState != null)
		{
			Init(currentGameState, liteInitialization);
			return true;
		}
		return false;
	}

	public virtual bool LoadFromData(string data, bool liteInitialization)
	{
		CurrentGameState currentGameState = DeserializeFromData(data);
		if (currentGameState != null)
		{
			Init(currentGameState, liteInitialization);
			return true;
		}
		return false;
	}

	public virtual void SaveToFile(string path)
	{
		Serialization.SerializeBSON(this, path);
	}

	public virtual string SaveToData()
	{
		return Serialization.SerializeBSONToString(this);
	}

	/// <summary>
	/// Runs Save before the dynamic tree is written, so the SaveToFile and SaveToData output
	/// includes changes made on cached clones.
	/// </summary>
	[OnSerializing]
	private void Serializing(StreamingContext context)
	{
		Save();
	}
}
