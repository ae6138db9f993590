using System;
using System.Collections.Generic;
using Newtonsoft.Json;

// Модель, которая может содержать все типы данных
public class GenericDataStorageModel : DataNode
{
	public static string ModelName = "GenericDataStorage";

	#region Fields
	// Хранилище данных, к каждой модели может быть добавлено множество модулей данных, под определенным названием.
	[JsonProperty]
	protected GenericDataContainer<object> storage = new GenericDataContainer<object>();
	#endregion

	#region Constructors
	public GenericDataStorageModel() : base(ModelName)
	{
	}
	#endregion

	#region Properties

	public GenericDataContainer<object> Storage
	{
		get
		{
			return storage;
		}
	}

	#endregion

	#region Add\Get\Delete methods
	// Добавление данных типов
	public void AddData(string typeName, object data)
	{
		// The first value under a key is kept; use the indexer to overwrite.
		if (!storage.ContainsDataType(typeName))
		{
			storage.Data.Add(typeName, data);
 		}
	}

	// Безопасное получение типизированных данных, при их отсутствии они создаются аллокатором
	public T GetSafeData<T>(string typeName, Func<object> allocator) where T : class
	{
		// If a value of another type is stored, the allocator result is not added and null is
		// returned.
		if (GetData<T>(typeName) == null && allocator != null)
		{
			AddData(typeName, allocator());
		}

		return GetData<T>(typeName);
	}

	// Безопасное получение нетипизированных данных
	public object GetSafeData(string typeName, Func<object> allocator)
	{
		return GetSafeData<object>(typeName, allocator);
	}

	// Получение типизированных данных
	public T GetData<T>(string typeName) where T : class
	{
		if (storage.ContainsDataType(typeName))
		{
			return storage[typeName] as T;
		}

		return null;
	}

	// Удаляет любые данные любого типа из хранилища
	public void RemoveData(string typeName)
	{
		storage.Data.Remove(typeName);
	}

	// Получение нетипизированных данных
	public object GetData(string typeName)
	{
		return GetData<object>(typeName);
	}

	// Индексаторы хранилища простые лукапы в хранилища
	public object this[string key]
	{
		get
		{
			return GetData(key);
		}
		set
		{
			storage[key] = value;
		}
	}
	#endregion

	#region Methods

	// Определения для этой модели
	public override object Clone()
	{
		return this;
	}

	public override bool Compare(DataNode obj)
	{
		return false;
	}
	#endregion
}
