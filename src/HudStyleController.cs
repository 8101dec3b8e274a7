/*
 * Public references to four fonts, a Text and an Animation, with no logic of its own.
 */
using UnityEngine;

public class HudStyleController : MonoBehaviour 
{
	public Font NormalBitFont;

	public Font RedBitFont;

	public Font GreenBitFont;

	public Font YellowBitFont;

	public UnityEngine.UI.Text Text;

	public Animation AnimationCom;
}
