/// <summary>
/// Payment handle that UniSDKLogin keeps; purchases go through IAP and the SDK.
/// </summary>
public class Payment {
}
