/*
 * Serializable record of one dirt's ID and status, with a copying constructor and one that
 * defaults status to 0.
 */
using UnityEngine;

[System.Serializable]
public class DirtData
{
    public int dirtDataId;
    public int status;

    public DirtData()
    {

    }

    public DirtData(DirtData data)
    {
        dirtDataId = data.dirtDataId;
        status = data.status;
    }

    public DirtData(int dirtDataId, int status = 0)
    {
        this.dirtDataId = dirtDataId;
        this.status = status;
    }
}
