using UnityEngine;

/// <summary>
/// One weather's colours, chosen by WeatherManager and written and read as a line by DebugManager.
/// </summary>
[System.Serializable]
public struct WeatherData
{
    public string name;
    public Color ambientColor;
    public Color sunColor;
    public Color topSkyColor;
    public Color horizonSkyColor;
    public Color bottomSkyColor;
    public Color oceanColor;
    public Color buildingColor;
    public Color plantFresnelColor;
    public Color cloudColor;
}
