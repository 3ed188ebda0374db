/// <summary>
/// A scene object that StartManager sets up once the scene has loaded, lowest Priority first.
/// </summary>
public interface IManageStart
{
    int Priority();
    void ManageStart();
}
