/*
 * Holds one leaderboard entry, and every field except the avatar texture is serialized as JSON.
 * The texture arrives later through OnAvatarLoadedCallback, which passes it once to any waiting
 * subscribers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LeaderBoardInfo
{
    [Newtonsoft.Json.JsonProperty]
    public string Nickname;
    [Newtonsoft.Json.JsonProperty]
    public long Score;
    [Newtonsoft.Json.JsonProperty]
    public string AvatarUrl = "http://leaderboard.example/UserAvatars/default_avatar.png";

    [Newtonsoft.Json.JsonProperty]
    public int Position;

    /// <summary>
    /// Excluded from both XML and JSON, so it is null after deserialization until a texture is
    /// supplied.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public Texture2D Avatar;

    /// <summary>
    /// A null source leaves the defaults in place, including the default AvatarUrl. Event
    /// subscribers are not carried over.
    /// </summary>
    public LeaderBoardInfo(LeaderBoardInfo info)
    {
        if (info == null)
            return;
        Nickname = info.Nickname;
        AvatarUrl = info.AvatarUrl;
        Score = info.Score;
        Position = info.Position;
        Avatar = info.Avatar;
    }

    public LeaderBoardInfo()
    {
        
    }

    /// <summary>
    /// The texture is stored even when nobody is subscribed. Subscribers are called once and then
    /// removed, so handlers added later wait for the next call.
    /// </summary>
    public void OnAvatarLoadedCallback(Texture2D avatar)
    {
        Avatar = avatar;
        if (OnAvatarLoaded != null)
        {   
            OnAvatarLoaded(avatar);
            OnAvatarLoaded = null;
        }
    }

    public event Action<Texture2D> OnAvatarLoaded;

    /// <summary>
    /// This is an overload and not an override of object.Equals, so collections and == still
    /// compare references. It ignores Avatar and the event.
    /// </summary>
    public bool Equals(LeaderBoardInfo info)
    {
        if (info == null)
            return false;
        return (Nickname == info.Nickname) &&
            (AvatarUrl == info.AvatarUrl) &&
            (Score == info.Score) &&
            (Position == info.Position);
    }
}
