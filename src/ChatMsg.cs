/*
 * Holds one chat message's sender kind, text, icon and name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMsg
{
	public int senderType = 1; //1---普通玩家 2---GM 3---系统消息
	public string msg = string.Empty;
	public string icon = string.Empty;
	public string name = string.Empty;
}
