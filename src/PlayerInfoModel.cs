/*
 * Holds the player's persistent state: time-control settings, best times, statistics, credentials,
 * saved layout codes, revenge data, unlock flag and cosmetic choices. Only members marked
 * JsonProperty are serialized, private ones included. Compare and Clone both cover every
 * serialized member, so a new one must be added to both. Through IModelLink the model names
 * "Settings.PlayerSettings" as its linked path and keeps the model handed back in settings.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

/// <summary>
/// OptIn means fields without JsonProperty, such as settings and the event, are not saved.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PlayerInfoModel : DataNode, IModelLink
{
    /// <summary>
    /// Продолжительность партии в секундах.
    /// </summary>
    [JsonProperty]
    public long TotalTime;

    [JsonProperty]
    public bool InNewgameMenu;

    [JsonProperty]
    public int LastLayout;

    [JsonProperty]
    public bool adsWasShown;

    /// <summary>
    /// Тип контроля времени.
    /// </summary>
    [JsonProperty]
    public NewGameSettings.TimeControl TimeControl;

    /// <summary>
    /// Время на карту(режим 1)
    /// </summary>
    [JsonProperty]
    public int TimePerMove = 30;

    /// <summary>
    /// Время на игру(режим 2)
    /// </summary>
    [JsonProperty]
    public int TimePerGame = 10 * 60;

    /// <summary>
    /// Время на выбор карты(для режима 1)
    /// </summary>
    [JsonProperty]
    public int CurMoveTime;

    /// <summary>
    /// Включен ли 'легкий режим'
    /// </summary>
    [JsonProperty]
    public bool EasyMode;

    /// <summary>
    /// Лучшие времена
    /// </summary>
    [JsonProperty]
    public Dictionary<String, long> BestTimes;

    /// <summary>
    /// These private fields are saved directly and exposed through the plain properties below.
    /// </summary>
    [JsonProperty]
    private long overallTime;
    [JsonProperty]
    private int gamesPlayed;
    [JsonProperty]
    private int gamesWon;

    [JsonProperty]
    private string email = String.Empty;
    [JsonProperty]
    private string password = string.Empty;

    [JsonProperty]
    public int HintTime;

    /// <summary>
    /// Saves and SavesDates are parallel lists: the date at index i belongs to the code at index i.
    /// </summary>
    [JsonProperty]
    public List<string> Saves;

    [JsonProperty]
    public List<DateTime> SavesDates;

    #region Revenge

    [JsonProperty]
    public bool RevengeMode;

    [JsonProperty]
    public int RevengeLayout;

    [JsonProperty]
    public LeaderBoardInfo OpponentInfo;

    #endregion

    [JsonProperty]
    public long UserID;

    [JsonProperty]
    public int HintsCount;

    /// <summary>
    /// Writing the field directly skips OnUnlockedChanged; use UnlockedVersion to notify listeners.
    /// </summary>
    [JsonProperty]
    protected bool unlockedVersion;

    [JsonProperty]
    public int CurrentBackground;

    [JsonProperty]
    public int CurrentEffect;

    [JsonProperty]
    public string PlayerName = string.Empty;

    /// <summary>
    /// Not serialized; filled only by SetLinkedModel.
    /// </summary>
    protected PlayerSettingsModel settings;

    public event Action OnUnlockedChanged;

    #region Player

    #region Working flags

    /// <summary>
    /// Email пользователя.
    /// </summary>
    public string Email
    {
        get
        {
            return email;
        }

        set
        {
            email = value;
        }
    }

    /// <summary>
    /// Пароль пользователя.
    /// </summary>
    public string Password
    {
        get
        {
            return password;
        }

        set
        {
            password = value;
        }
    }

    public bool UnlockedVersion
    {
        get
        {
            return unlockedVersion;
        }

        // The event fires only on a real change, so setting the same value twice notifies nobody.
        set
        {
            if (unlockedVersion != value)
            {
                unlockedVersion = value;
                if (OnUnlockedChanged != null)
                {
                    OnUnlockedChanged();
                }
            }
        }
    }

    public PlayerSettingsModel Settings
    {
        get
        {
            return settings;
        }
    }

    #endregion

    /// <summary>
    /// Продолжительноть всех игр.
    /// </summary>
    public long OverallTime
    {
        get
        {
            return overallTime;
        }
        
        set
        {
            overallTime = value;
        }
    }

    /// <summary>
    /// Сколько игр сыграно.
    /// </summary>
    public int GamesPlayed
    {
        get
        {
            return gamesPlayed;
        }

        set
        {
            gamesPlayed = value;
        }
    }

    /// <summary>
    /// Количество побед.
    /// </summary>
    public int GamesWon
    {
        get
        {
            return gamesWon;
        }

        set
        {
            gamesWon = value;
        }
    }
    #endregion

    /// <summary>
    /// Collections start empty rather than null, so Compare and Clone can use them at once.
    /// </summary>
    public PlayerInfoModel()
        : base("PlayerInfo")
    {
        BestTimes = new Dictionary<String, long>();
        Saves = new List<string>();
        SavesDates = new List<DateTime>();
    }

    /// <summary>
    /// Checks the base node first, then type, then every serialized member; another type fails
    /// through the cast to null.
    /// </summary>
    public override bool Compare(DataNode obj)
    {
        if (!base.Compare(obj))
        {
            return false;
        }

        PlayerInfoModel player = obj as PlayerInfoModel;

        if (player == null)
        {
            return false;
        }

        // OpponentInfo counts as equal when both are null or Equals holds; the linked settings are
        // not compared.
        return (TotalTime == player.TotalTime
                && TimeControl == player.TimeControl
                && TimePerMove == player.TimePerMove
                && TimePerGame == player.TimePerGame
                && CurMoveTime == player.CurMoveTime
                && EasyMode == player.EasyMode
                && InNewgameMenu == player.InNewgameMenu
                && BestTimes.DictionaryEqual(player.BestTimes)
                && LastLayout == player.LastLayout
                && overallTime == player.overallTime
                && gamesWon == player.gamesWon
                && gamesPlayed == player.gamesPlayed
                && email == player.email
                && password == player.password
                && HintTime == player.HintTime
                && Saves.ListEqual(player.Saves)
                && SavesDates.ListEqual(player.SavesDates)
                && HintsCount == player.HintsCount
                && UserID == player.UserID
                && RevengeMode == player.RevengeMode
                && (OpponentInfo == null ? player.OpponentInfo == null : OpponentInfo.Equals(player.OpponentInfo))
                && UnlockedVersion == player.UnlockedVersion
                && CurrentBackground == player.CurrentBackground
                && CurrentEffect == player.CurrentEffect
                && PlayerName == player.PlayerName
                && RevengeLayout == player.RevengeLayout
                && adsWasShown == player.adsWasShown);
    }

    public override object Clone()
    {
        // Dictionary and lists are copied, so changing the clone's BestTimes, Saves or SavesDates
        // leaves this model unchanged.
        return InitClone(new PlayerInfoModel()
            {
                TimeControl = TimeControl,
                TimePerMove = TimePerMove,
                TimePerGame = TimePerGame,
                CurMoveTime = CurMoveTime,
                TotalTime = TotalTime,
                EasyMode = EasyMode,
                BestTimes = new Dictionary<string, long>(BestTimes),
                InNewgameMenu = InNewgameMenu,
                LastLayout = LastLayout,
                overallTime = overallTime,
                gamesPlayed = gamesPlayed,
                gamesWon = gamesWon,
                email = email,
                password = password,
                HintTime = HintTime,
                Saves = Saves.CloneList(),
                SavesDates = new List<DateTime>(SavesDates),
                HintsCount = HintsCount,
                UserID = UserID,
                RevengeMode = RevengeMode,
                OpponentInfo = new LeaderBoardInfo(OpponentInfo),
                UnlockedVersion = UnlockedVersion,
                CurrentEffect = CurrentEffect,
                CurrentBackground = CurrentBackground,
                PlayerName = PlayerName,
                RevengeLayout = RevengeLayout,
                adsWasShown = adsWasShown,
            });
    }

    /// <summary>
    /// Registers this model as its own single link, so the linker resolves GetLinkPath and calls
    /// SetLinkedModel.
    /// </summary>
    public override List<IModelLink> GetLinks()
    {
        return new List<IModelLink>()
        {
            this,
        };
    }

    public string GetLinkPath()
    {
        return "Settings.PlayerSettings";
    }

    public void SetLinkedModel(DataNode model)
    {
        // A model of another type leaves settings null.
        settings = model as PlayerSettingsModel;
    }
}
