/*
 * Records matches and undos into a TrackInfo tagged with Mahjong's current code, saves it as a
 * code-named .txt under the persistent data path, and reloads it for step-by-step replay.
 */
using Newtonsoft.Json;
using UnityEngine;

public class TrackController : MonoBehaviourExSingleton<TrackController>
{

    public TrackInfo curTrack;

    int positionInCurTrack;

    public string TracksStoragePath => $"{Application.persistentDataPath}/Tracks/";

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    public void InitTrack()
    {
        // The previous track is saved first, so starting a new one does not discard it.
        if (curTrack != null)
        {
            SaveTrack();
        }

        curTrack = new TrackInfo() { Code = Mahjong.Instance.CurrentCode };
    }

    public void OnMatch(int x1, int y1, int layer1, int x2, int y2, int layer2)
    {
        curTrack.AddMatchAction(x1, y1, layer1, x2, y2, layer2);
    }

    public void OnUndo()
    {
        curTrack.AddUndoAction();
    }

    public void SaveTrack()
    {
        Serialization.Serialize(curTrack, TracksStoragePath + curTrack.Code + ".txt");
    }

    public void LoadTrack()
    {
        try
        {
            curTrack = Serialization.DeSerialize<TrackInfo>(TracksStoragePath + Mahjong.Instance.CurrentCode + ".txt");
            positionInCurTrack = 0;
        }
        catch
        {

        }
    }

    public void NextAction()
    {
        // Replays the action at the current position and then advances the position by one.
        curTrack.DoAction(positionInCurTrack++);
    }
}
