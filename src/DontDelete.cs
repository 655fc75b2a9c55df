using UnityEngine;

/// <summary>
/// Вешаем данный скрипт на объект, ссылка на который будет храниться при перезагрузке сцены.
/// </summary>
public class DontDelete : MonoBehaviour 
{
	private void Awake ()
	{
		// The whole GameObject, with its children, is kept when a new scene loads.
		DontDestroyOnLoad(transform.gameObject);
	}
}
