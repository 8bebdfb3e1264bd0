/*
 * Serializable list of recorded swipe inputs for one level id; the constructor starts the list
 * empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class InputRecordingLevelData
{
    public string LevelId;
    public List<InputMovementData> InputMovementData;

    public InputRecordingLevelData(string levelId)
    {
        InputMovementData = new List<InputMovementData>();
        LevelId = levelId;
    }
}
