using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

// Класс реализующий логику модели. Узел модели. Может содержать другие модели, которые являются его дочерними узлами.
// Класс можно клонировать и сравнивать.
[JsonObject(MemberSerialization.OptIn)]
public class DataNode : EditableNode, ICloneable, IModelLinksProvider
{
	// Название модели 
	[JsonProperty]
	protected string name = string.Empty; 

	// Родительский объект в иерархии моделей
	protected DataNode parent = null;

	// Дочерние узлы, которые определяют тип и данные конкретной модели
	[JsonProperty]
	protected Dictionary<string, DataNode> nestedData = new Dictionary<string, DataNode>();

	// Хранилище динамических данных. Все динамические данные добавленные к моделям работающим с этим хранилищам будут храниться через него. Все данные хранятся в одном месте и может корректно сериализоваться.
	protected DynamicAttachmentsStorageModel dynamicAttachmentsStorage = null;

	// Уникальные для этой модели динамические данные
	protected GenericDataContainer<object> attachedDynamicData = null;

	#region Properties
	// Название модели 
	public virtual string Name
	{
		get
		{
			return name;
		}
		set
		{
			if(name != value)
			{
				name = value;
			}
		}
	}

	// Родительский объект в иерархии моделей
	public DataNode Parent
	{
		get
		{
			return parent;
		}
	}

	// Дочерние узлы, которые определяют тип и данные конкретной модели
	public Dictionary<string, DataNode> NestedData
	{
		get
		{
			return nestedData;
		}
	}

	// Хранилище динамических данных. Все динамические данные добавленные к моделям работающим с этим хранилищам будут храниться через него. Все данные хранятся в одном месте и может корректно сериализоваться.
	public DynamicAttachmentsStorageModel DynamicAttachmentsStorage
	{
		set
		{
			dynamicAttachmentsStorage = value;
		}
	}

	// Уникальные для этой модели динамические данные
	public GenericDataContainer<object> AttachedDynamicData
	{
		get
		{
			return attachedDynamicData;
		}
		set
		{
			attachedDynamicData = value;
		}
	}
	#endregion

	#region Constructors
	// Пустой конструктор
	public DataNode()
	{
	}

	// Конструктор с именем
	public DataNode(string nodeName)
	{
		name = nodeName;
	} 
	#endregion

	#region Compare
	// Метод сравнения идентичности моделей. По сути часть наследников переопределяет только его. Можно переопределить также сравнение по превышению чего либо, но будте осторожны с ним, 
	// этого метод может вызываться внутри методов других классов, например асбстрактный словарь может в логике своей упорядочивать моделей на основе своих ключей. Так что это не только сравнение.
	public virtual bool Compare(DataNode obj)
	{
		if(obj == null)
			return false;

		return Name == obj.Name;
	}
	#endregion

	#region Clone
	// Метод, с помощью которого инициализируется клон, сюда записывается базовая логика любого клона. Здесь инициализируется имя и родитель. 
	protected virtual object InitClone(object clone)
	{
		var node = clone as DataNode;
		if (node != null)
		{
			node.name = name;
			node.parent = parent;
		}

		return clone;
	}

	// Метод клонирует модель с определенным именем и при необходимости корректно инициализируется.
	virtual public object Clone(string newName)
	{
		var dataNode = Clone() as DataNode;
		dataNode.name = newName;
		return dataNode;
	}

	// Метод клонирует модель и при необходимости корректно инициализируется.
	virtual public object Clone()
	{
		return null;
	}

	// Метод, который следует переопределять если, есть необходимость в инициализации чего либо при клонировании. Например, присвоить значения полям, которые не можно передать напрямую в метод Clone
	virtual public void OnCloned()
	{
	}
	#endregion

	#region Sync
	// Интересные методы, которые можно доработать. Идея их в том, чтобы можно было напрямую использовать синхронизированное имя вместо лишнего полного имени в модели
	public void Sync(bool deepSync)
	{
		var notSyncronizedNodes = new List<string>();

		// Keys whose stored name no longer matches the node's Name are collected first, because
		// re-keying the dictionary while enumerating it would throw.
		foreach (var nestedNode in NestedData)
		{
			if (nestedNode.Key != nestedNode.Value.Name)
			{
				notSyncronizedNodes.Add(nestedNode.Key);
			}
		}

		for (var i = 0; i < notSyncronizedNodes.Count; i++)
		{
			var nestedNode = NestedData[notSyncronizedNodes[i]];
			NestedData.Remove(notSyncronizedNodes[i]);
			// Add throws if another child already uses the new name, so two children renamed to
			// the same name cannot both be synced.
			NestedData.Add(nestedNode.Name, nestedNode);
		}

		if (deepSync)
		{
			foreach (var nestedNode in NestedData)
			{
				nestedNode.Value.Sync(deepSync);
			}
		}
	}
	#endregion Sync

	#region  Search operations
	// Можно вытаскивать модели по полной пути внутрии модели
	public T Find<T>(string path) where T : DataNode
	{
		return Find(path) as T;
	}

	// Непосредственный алгоритм поиска моделей по пути
	public DataNode Find(string path)
	{
		// Split never returns an empty array, so the Length check always passes; an empty path
		// yields one empty segment and normally finds nothing.
		var ids = path.Split(new char[] { '.' });
		if (ids.Length > 0)
		{
			var node = this;
			for (var i = 0; i < ids.Length; i++)
			{
				// Each dotted segment must match a child key exactly; for "A.B", this.A.B is
				// returned, or null at the first missing segment.
				if (node.NestedData.ContainsKey(ids[i]))
				{
					node = node.NestedData[ids[i]];
				}
				else
				{
					return null;
				}
			}

			return node;
		}

		return null;
	}

	// С помощью этого метода можно вытянуть полный путь до модели
	public string GetFullPath()
	{
		return GetFullPath(false);
	}

	// Предыдущий метод может вытаскивать путь с корневыми моделями, а данный метод может вытаскивать путь до модели без рута, полезный метод, если надо нескорее имении полное имя без новой модели, к которой добавляется(обычно настроек)
	public string GetFullPath(bool includeRoot)
	{
		// Built from the root down, so a node B under A under root R gives "R.A.B" with the root
		// included.
		var path = this.name;
		var curNode = parent;

		while (curNode != null)
		{
			path = curNode.Name + "." + path;
			curNode = curNode.parent;
		}

		// Drops everything up to the first dot: "R.A.B" becomes "A.B". A node with no parent has
		// no dot, IndexOf is -1 and the bare name is returned.
		if (!includeRoot)
			return path.Substring(path.IndexOf(".") + 1);
		else
			return path;
	}

	// Вытащить корневой узел
	public DataNode GetRoot()
	{
		// A node without a parent returns null rather than itself, so callers must check for null.
		if (parent == null)
			return null;

		var root = parent;
		while (root.parent != null)
		{
			root = root.parent;
		}

		return root;
	}

	// Вытащить родительскую модуль нужного иерархического уровня по текущему родителю
	public DataNode GetParent(int stage)
	{
		// Stage counts leading path segments including the root. For "R.A.B", stage 2 means
		// "R.A"; the lookup starts from the root, so the root segment is left out of the path
		// searched ("A"), and a stage of one or less gives the root itself.
		var path = this.GetFullPath(true);

		string[] pathPieces = path.Split('.');

		string parentPath = string.Empty;
		for (int i = 1; i < stage; i++)
		{
			if (i < pathPieces.Length)
				parentPath += pathPieces[i] + ".";
		}

		if (parentPath.Length > 0 && parentPath.EndsWith("."))
		{
			parentPath = parentPath.Remove(parentPath.Length-1);
		}

		var root = GetRoot() ?? this;
		return parentPath.Length > 0 ? root.Find(parentPath) : root;
	}
	#endregion

	#region Insert operations
	// Добавление вложенной модели. Сначала моделей происходит поиск модели, так как таковой моделей быть не должно, в одном узле не может быть одинаковых данных.
	public DataNode AddNode(string path, DataNode node)
	{
		// If a node with this name already sits at the path, that existing node is returned and
		// the passed node is not inserted.
		var curNode = Find(path + "." + node.Name);

		if (curNode != null)
		{
			return curNode;
		}

		var ids = path.Split(new char[] { '.' });
		curNode = this;

		// Missing intermediate segments are created as plain DataNode containers so the chain to
		// the target exists.
		for (int i = 0; i < ids.Length; i++)
		{
			if (curNode.NestedData.ContainsKey(ids[i]))
			{
				curNode = curNode.GetNode(ids[i]);
			}
			else
			{
				curNode = curNode.AddNode(new DataNode(ids[i]));
			}
		}

		curNode = curNode.AddNode(node);

		return curNode;
	}

	// Добавление модели
	public DataNode AddNode(DataNode node)
	{
		if (!NestedData.ContainsKey(node.Name))
		{
			// The parent is set only when the insert succeeds; on a name clash null is returned
			// and the node keeps its old parent.
			node.parent = this;
			NestedData.Add(node.Name, node);

			return node;
		}

		return null;
	}

	// Получение вложенной модели по имени
	public DataNode GetNode(string nodeName)
	{
		if (NestedData.ContainsKey(nodeName))
		{
			return NestedData[nodeName];
		}
		else
		{
			return null;
		}
	}
	#endregion

	#region Remove operations
	// Удаление данных по пути
	public void RemoveNode(string path)
	{
		var node = Find(path);
		if (node != null)
		{
			// Find never returns this node itself, so any node it returns has a parent here.
			node.Parent.RemoveNode(node);
		}
	}

	// Удаление вложенной модели
	public void RemoveNode(DataNode node)
	{
		// Removal is by name, so whichever child holds that name is detached, even if it is a
		// different object than the one passed.
		if (NestedData.ContainsKey(node.Name))
		{
			NestedData[node.Name].parent = null;
			NestedData.Remove(node.Name);
		}
	}
	#endregion

	#region Update operations
	// Установка данных по пути и если ее не существует, то создать иерархическую цепочку до нужной модели для ее последующей установки
	public DataNode SetNode(string path, DataNode node)
	{
		var ids = path.Split(new char[] { '.' });
		var curNode = Find(path);

		// When the target is missing and the path has a parent part, the node is added under that
		// parent part, which is created if absent.
		if (curNode == null && ids.Length > 1)
		{
			string parentPath = string.Empty;

			for (int i = 0; i < ids.Length - 1; i++)
			{
				parentPath += ids[i] + ".";
			}

			return AddNode(parentPath.Substring(0, parentPath.Length - 1), node);
		}

		curNode = this;

		// Walks only the parent segments; the node's own Name, not the last path segment, decides
		// which key is replaced.
		for (int i = 0; i < ids.Length-1; i++)
		{
			curNode = curNode.GetNode(ids[i]);
		}

		return curNode.SetNode(node);
	}

	// Установка данных
	public DataNode SetNode(DataNode node)
	{
		if (NestedData.ContainsKey(node.Name))
		{
			// Replacing keeps the dictionary slot; the old node leaves this parent and the new one
			// takes it.
			NestedData[node.Name].parent = null;
			node.parent = this;
			NestedData[node.Name] = node;
		}
		else
		{
			AddNode(node);
		}

		return node;
	}
	#endregion

	#region Links
	// Метод может переопределяться, он может с его помощью становиться поставщиком логических связей, которые необходимо будет коррекнто перепривязывать после сериализации, так как ссылками можно злоупотреблять, но
	// когда необходимо сравнить объекты или является работать с таимерами, конечно лучше иметь зашитый в ссылку объект.
	public virtual List<IModelLink> GetLinks()
	{
		return null;
	}
	#endregion

	#region Dynamic attachments
	// Аттач динамической модели, может программно прикрепляться любые данные с определенным кодовым именем, по-сути можно использовать словарь, но этот метод гарантирует, что динамические данные
	// будут сохранены в существующей иерархии.
	public void AddDynamicModel(string dataTypeName, object data)
	{
		// Without a storage assigned, attachments are silently dropped, so the storage must be set
		// before any attach.
		if (dynamicAttachmentsStorage == null)
		{
			return;
		}

		// Если у этого узла еще нет контейнера для динамических данных, то его требуется создать
		if (AttachedDynamicData == null)
		{
			// The container is kept in the shared storage under this node's full path, so it is
			// serialized together with all other attachments.
			AttachedDynamicData = dynamicAttachmentsStorage.AddAttachmentToModel(this);
		}

		// Если у узла еще нет таких данных, то добавить их ему
		if (!AttachedDynamicData.Data.ContainsKey(dataTypeName))
		{
			AttachedDynamicData.Data.Add(dataTypeName, data);
		}
	}

	// Безопасное получение данных, в случае, если их нету, то они создаются с помощью аллокатора и в случае невалидации возвращения данных пересоздаются эти данные и повторить действия
	public T GetSafeDynamicModelData<T>(string dataTypeName, Func<T> allocator) where T : class
	{
		// Allocates only when nothing of type T is stored. If the stored value is of another type,
		// it is removed and the method recurses once to allocate anew; when nothing was stored
		// before (no storage, or an allocator giving null or a wrong type) null is returned.
		var storedBefore = AttachedDynamicData != null && AttachedDynamicData.ContainsDataType(dataTypeName);
		if (GetDynamicModelData<T>(dataTypeName) == null && allocator != null)
		{
			AddDynamicModel(dataTypeName, allocator());
		}

		var result = GetDynamicModelData<T>(dataTypeName);

		if (result == null)
		{
			RemoveDynamicModelData(dataTypeName);
			return storedBefore ? GetSafeDynamicModelData(dataTypeName, allocator) : null;
		}

		return result;
	}

	// Эти данные можно получить по нужному имени
	public T GetDynamicModelData<T>(string dataTypeName) where T : class
	{
		if (AttachedDynamicData == null)
			return null;

		if (AttachedDynamicData.ContainsDataType(dataTypeName))
		{
			return AttachedDynamicData[dataTypeName] as T;
		}

		return null;
	}

	// Их можно удалить
	public void RemoveDynamicModelData(string dataTypeName)
	{
		if (AttachedDynamicData == null)
			return;

		if (AttachedDynamicData.ContainsDataType(dataTypeName))
		{
			AttachedDynamicData.Data.Remove(dataTypeName);
		}
	}
	#endregion

	// Восстановление ссылок на родителя у вложенных моделей после десериализации
	public virtual void Deserialized()
	{
		// Parent links are not serialized, so they are restored top-down after loading; this must
		// run before path-based calls such as GetFullPath.
		foreach (var model in NestedData)
		{
			model.Value.parent = this;
			model.Value.Deserialized();
		}
	}

	// Метод, который вытаскивает линковой таймер. Его стоит использовать только в узлах связанных с таймерами. 
	public virtual Timer GetLinkedTimer(string timerName)
	{
		if (AttachedDynamicData == null)
		{
			return null;
		}

		// Timer links are stored under DataTypeName followed by the timer name, e.g. "TimerLink"
		// plus "Boss" gives "TimerLinkBoss".
		if (AttachedDynamicData.Data.ContainsKey(TimerLinkData.DataTypeName + timerName))
		{
			var link = AttachedDynamicData.Data[TimerLinkData.DataTypeName + timerName] as TimerLinkData;
			var timer = BaseGameController.Instance.GetTimer(link.TimerName);

			if (timer != null)
				return timer;

			// Данные о таймере совпали, а сам таймер испортился
			AttachedDynamicData.Data.Remove(TimerLinkData.DataTypeName + timerName);
		}

		return null;
	}

	// И когда можно означить определенный таймер как абонента
	public virtual void AddLinkedTimer(TimerLinkData tld)
	{
		if (tld == null)
			return;

		// Skips adding when a live timer is already linked under this name, keeping one link per
		// timer name.
		var exTimer = GetLinkedTimer(tld.TimerName);
		if (exTimer != null)
			return;

		AddDynamicModel(TimerLinkData.DataTypeName + tld.TimerName, tld);
	}

	public static string GetDataNodeNameFromPath(string path)
	{
		// Returns the last dotted segment, or the whole string when there is no dot.
		return path.Substring(path.LastIndexOf(".") + 1);
	}

	public virtual string GetDefaultLocalizationID()
	{
		return GetFullPath().TryGetLocalizationIDForText();
	}
}
