/// <summary>
/// The channel SDK manager under the name the scenes and popups use; it is YcoolSDKManager, and
/// both static instance fields point at the one object.
/// </summary>
public class GarletraSDKManager : YcoolSDKManager
{
}
