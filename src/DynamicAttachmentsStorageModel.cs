using System.Collections.Generic;
using Newtonsoft.Json;

// Класс для хранения динамических данных, которые не привязанные жестко к моделям
[JsonObject(MemberSerialization.OptIn)]
public class GenericDataContainer<T>
{
	#region Fields
	// Хранилище данных, к каждой модели может быть добавлено множество модулей данных, под определенным названием.
	[JsonProperty]
	protected Dictionary<string, T> data = new Dictionary<string, T>();
	#endregion

	#region Constructors
	public GenericDataContainer()
	{
	}
	#endregion

	#region Properties
	public Dictionary<string, T> Data
	{
		get
		{
			return data;
		}
	}
	#endregion

	#region public Methods

	public bool ContainsDataType(string typeName)
	{
		return data.ContainsKey(typeName);
	}
	#endregion

	/// <summary>
	/// The setter adds or overwrites, unlike Data.Add, which throws on an existing key.
	/// </summary>
	public T this[string key]
	{
		get
		{
			return data[key];
		}
		set
		{
			if (data.ContainsKey(key))
			{
				data[key] = value;
			}
			else
			{
				data.Add(key, value);
			}
		}
	}
}



// Модель-хранилище динамических данных всех моделей. Данные каждой модели хранятся под ее полным путем.
public class DynamicAttachmentsStorageModel : DataNode
{
	public static string ModelName = "DynamicAttachmentsStorage";

	#region Fields
	// Храниилище динамических данных. Каждая модель будет содержать  в этом хранилище только свои собственные динамические данные
	[JsonProperty]
	private GenericDataContainer<GenericDataContainer<object>> dynamicAttachments = new GenericDataContainer<GenericDataContainer<object>>();
	#endregion

	#region Constructors
	public DynamicAttachmentsStorageModel() : base(ModelName)
	{
	}
	#endregion

	#region Properties
	protected GenericDataContainer<GenericDataContainer<object>> DynamicAttachments
	{
		get
		{
			return dynamicAttachments;
		}
	}
	#endregion

	#region Public Methods
	public GenericDataContainer<object> GetAttachmentForModel(DataNode model)
	{
		var fullPath = model.GetFullPath();
		if (dynamicAttachments.ContainsDataType(fullPath))
		{
			return dynamicAttachments[fullPath];
		}

		return null;
	}

	// Аттачит динамические данные к модели
	public GenericDataContainer<object> AddAttachmentToModel(DataNode model)
	{
		var fullPath = model.GetFullPath();
		var exAttachment = GetAttachmentForModel(model);
		if (exAttachment == null)
		{
			// The container is created once per path and then shared by every caller for that
			// path.
			dynamicAttachments.Data.Add(fullPath, new GenericDataContainer<object>());
			exAttachment = dynamicAttachments[fullPath];
		}

		return exAttachment;
	}

	// Определения для этой модели
	public override object Clone()
	{
		return this;
	}

	/// <summary>
	/// Never equal to anything, including itself.
	/// </summary>
	public override bool Compare(DataNode obj)
	{
		return false;
	}
	#endregion
}
