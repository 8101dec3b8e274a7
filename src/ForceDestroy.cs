/*
 * Destroys its whole game object as soon as this component is disabled.
 */
using UnityEngine;
//隐藏模型，并且销毁
public class ForceDestroy : MonoBehaviour 
{
	void OnDisable()
	{
		GameObject.Destroy(gameObject);
	}
}
