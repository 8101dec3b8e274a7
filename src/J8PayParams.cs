/// <summary>
/// One purchase as the SDK receives it; SDKInterfaceIOS sends it to native code as JSON.
/// </summary>
public class J8PayParams
{
    public string productId;
    public string productName;
    public string productDesc;
    public int price;
    public int ratio;
    public int buyNum;
    public int coinNum;
    public string serverId;
    public string serverName;
    public string roleId;
    public string roleName;
    public int roleLevel;
    public int vip;
    public string guild;
    public int balance;
    public string orderID;
    public string extension;
}
