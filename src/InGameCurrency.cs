/*
 * Holds an integer amount that Json.NET serializes through the opted-in field, raises
 * OnCurrencyChanged on real changes, and compares and clones by amount alone.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class InGameCurrency : ICloneable {
    public InGameCurrency() { }
    public InGameCurrency(int currencyAmount) {
        // Writes the field directly, so construction never raises OnCurrencyChanged.
        currency = currencyAmount;
    }

    public event Action OnCurrencyChanged;

    public int Currency {
        get {
            return currency;
        }
        set {
            // Setting 5 over 5 stays silent; only differing values notify.
            if (currency != value) {
                currency = value;
                if (OnCurrencyChanged != null) {
                    OnCurrencyChanged();
                }
            }
        }
    }

    public override bool Equals(object obj) {
        InGameCurrency other = obj as InGameCurrency;
        if (other == null) {
            return false;
        }
        // Matches GetHashCode, which also uses only the amount.
        return currency == other.currency;
    }

    public override int GetHashCode() {
        return currency.GetHashCode();
    }

    public object Clone() {
        return new InGameCurrency(currency);
    }

    [JsonProperty]
    protected int currency;
}
