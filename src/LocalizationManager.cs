using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts, styles and fonts of the current language. Loaded from
/// Resources/CoreManagers/LocalizationManager; reads Resources/&lt;localizationsPath&gt;/&lt;language&gt;/
/// &lt;asset type&gt;/localization (XML) for every asset type, after the shared folder that all languages
/// may refer to.
/// </summary>
public class LocalizationManager : MonoBehaviour, ICoreManager
{
	/// <summary>
	/// How a currency is written, keyed in CurrencyDataTable by its ISO code.
	/// </summary>
	[Serializable]
	public class CurrencyData
	{
		public string code = string.Empty;
		public string symbol = string.Empty;

		private static readonly CurrencyData empty = new CurrencyData();

		public CurrencyData()
		{
		}

		public CurrencyData(string code, string symbol)
		{
			this.code = code;
			this.symbol = symbol;
		}

		/// <summary>
		/// No currency: an empty code and symbol.
		/// </summary>
		public static CurrencyData Empty
		{
			get { return empty; }
		}
	}

	public string localizationsPath = "Localization";
	public string language = "English";
	public string sharedFolder = "Shared";
	public string defaultStyle = "Style_Default";
	public List<string> assetTypes = new List<string> { "Styles", "Texts" };

	protected static LocalizationManager current = null;
	protected static Dictionary<string, CurrencyData> currencyDataTable = null;

	protected Localization curLocalization = null;
	protected Localization sharedLocalization = null;

	public Localization CurLocalization
	{
		get { return curLocalization; }
	}

	public static Dictionary<string, CurrencyData> CurrencyDataTable
	{
		get
		{
			if (currencyDataTable == null)
			{
				currencyDataTable = CreateCurrencyTable();
			}
			return currencyDataTable;
		}
	}

	public bool Init()
	{
		current = this;
		var loaders = new List<ILocalizedAssetLoader>();
		for (int i = 0; i < assetTypes.Count; i++)
		{
			loaders.Add(new LocalizedXmlAssetLoader(assetTypes[i], defaultStyle));
		}
		sharedLocalization = new Localization(sharedFolder);
		sharedLocalization.Load(localizationsPath + "/" + sharedFolder, loaders, null);
		curLocalization = new Localization(language);
		curLocalization.Load(localizationsPath + "/" + language, loaders, sharedLocalization.Items);
		Debug.Log("Localization " + language + ": " + curLocalization.Count + " items");
		return curLocalization.Count > 0;
	}

	/// <summary>
	/// The text of the ID in the current language, or the ID itself when there is none. With trim
	/// set, the surrounding spaces of the text are removed (for labels that are not glued to
	/// numbers).
	/// </summary>
	public static string GetLocalizedString(string id, bool trim = false)
	{
		if (string.IsNullOrEmpty(id))
		{
			return string.Empty;
		}
		LocalizationManager manager = current != null ? current : InstancesManager.LocalizationManager;
		if (manager == null || manager.curLocalization == null)
		{
			return id;
		}
		LocalizedString item = manager.curLocalization.GetItem<LocalizedString>(id);
		if (item == null || item.text == null)
		{
			return id;
		}
		return trim ? item.text.Trim() : item.text;
	}

	/// <summary>
	/// Lets fonts and pictures that no object uses any more be released (runs when a level ends).
	/// </summary>
	public void CleanUp()
	{
		if (curLocalization != null)
		{
			curLocalization.CleanUp();
		}
		if (sharedLocalization != null)
		{
			sharedLocalization.CleanUp();
		}
	}

	private void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}

	protected static Dictionary<string, CurrencyData> CreateCurrencyTable()
	{
		var table = new Dictionary<string, CurrencyData>();
		string[,] currencies =
		{
			{ "USD", "$" }, { "EUR", "\u20AC" }, { "GBP", "\u00A3" }, { "JPY", "\u00A5" }, { "CNY", "\u00A5" },
			{ "RUB", "\u20BD" }, { "UAH", "\u20B4" }, { "INR", "\u20B9" }, { "KRW", "\u20A9" }, { "TRY", "\u20BA" },
			{ "BRL", "R$" }, { "CAD", "CA$" }, { "AUD", "A$" }, { "MXN", "MX$" }, { "PLN", "z\u0142" },
			{ "CHF", "CHF" }, { "SEK", "kr" }, { "NOK", "kr" }, { "DKK", "kr" }
		};
		for (int i = 0; i < currencies.GetLength(0); i++)
		{
			table.Add(currencies[i, 0], new CurrencyData(currencies[i, 0], currencies[i, 1]));
		}
		return table;
	}
}
