/// <summary>
/// Scene numbers the server sends in PlayerReconnected ("scene").
/// </summary>
public enum ClientScene
{
    Init,
    CharSelect,
    Playing,
    Score
}
