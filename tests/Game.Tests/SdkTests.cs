/*
 * Checks the SDK interface types without any platform SDK present. It covers the default
 * implementation's answers and the payment JSON built by the iOS implementation, which is reached
 * through reflection and parsed with System.Text.Json.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using Xunit;

[Collection("Engine")]
public class SdkTests
{
	[Fact]
	public void DefaultInterfaceReportsNothingAvailable()
	{
		J8SDKInterface sdk = new SDKInterfaceDefault();
		sdk.Pay(new J8PayParams());
		sdk.SubmitGameData(new J8ExtraGameData());
		// The default implementation completes its calls, reports channel 0, answers every support
		// query and action with false, and returns empty strings.
		Assert.Equal(0, sdk.GetChannelID());
		Assert.False(sdk.Logout());
		Assert.False(sdk.ShowAccountCenter());
		Assert.False(sdk.SDKExit());
		Assert.False(sdk.IsSupportExit());
		Assert.False(sdk.IsSupportAccountCenter());
		Assert.False(sdk.IsSupportLogout());
		Assert.Equal("", sdk.StopRecord());
		Assert.Equal("", sdk.GetSeconds("rec.amr"));
	}

	[Fact]
	public void IosPayJsonCarriesThePayParams()
	{
		J8PayParams pay = new J8PayParams
		{
			productId = "gold_60", productName = "60 金币", productDesc = "a bag of gold", price = 600, ratio = 10,
			buyNum = 1, coinNum = 60, serverId = "s7", serverName = "七区", roleId = "r42", roleName = "Ann",
			roleLevel = 31, vip = 2, guild = "Owls", balance = 15, orderID = "o-1001", extension = "{\"k\":1}",
		};
		// The method is private, so it is looked up by name with the NonPublic and Instance flags.
		// After a rename, GetMethod returns null and Invoke fails.
		MethodInfo encode = typeof(SDKInterfaceIOS).GetMethod("encodePayParams", BindingFlags.NonPublic | BindingFlags.Instance);
		string json = (string)encode.Invoke(new SDKInterfaceIOS(), new object[] { pay });

		Dictionary<string, JsonElement> got = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json);
		// Comparing the key sequence checks both the set of keys and the order in which they
		// appear.
		Assert.Equal(new[] { "productId", "productName", "productDesc", "price", "ratio", "buyNum", "coinNum", "serverId", "serverName",
			"roleId", "roleName", "roleLevel", "vip", "guild", "balance", "orderID", "extension" }, got.Keys);
		// Checks every public field: strings through GetString, all others through GetInt32.
		// Numeric fields must therefore be written as JSON numbers that fit an int.
		foreach (FieldInfo field in typeof(J8PayParams).GetFields())
		{
			JsonElement value = got[field.Name];
			object expected = field.GetValue(pay);
			if (expected is string)
			{
				Assert.Equal(expected, value.GetString());
			}
			else
			{
				Assert.Equal(expected, value.GetInt32());
			}
		}
		// The non-ASCII server name must appear as written, not as escape sequences.
		Assert.Contains("\"serverName\":\"七区\"", json);
	}
}
