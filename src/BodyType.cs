/// <summary>
/// 断肢类型
/// </summary>
public enum BodyType
{
    NoDisconnect,
    Head,
    Body,
    Foot1,
    Foot2
}
