/*
 * Network message that carries a weather index and an instant flag to the behaviour passed to the
 * base constructor.
 */
using System;

[Serializable]
public class Message_WeatherManager_SetWeather : Message_NetworkBehaviour
{
    public int weatherIndex;
    public bool instant;

    public Message_WeatherManager_SetWeather(Messages type, MonoBehaviour_Network behaviour, int weatherIndex, bool instant) : base(type, behaviour)
    {
        this.weatherIndex = weatherIndex;
        this.instant = instant;
    }
}
