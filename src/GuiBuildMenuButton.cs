using System;
using UnityEngine;

/// <summary>
/// Кнопка строительства
/// </summary>
public class GuiBuildMenuButton : MonoBehaviour
{
	//пользоаательские данные
	[HideInInspector]
	public UnityEngine.Object userData;
	//сигнатура обработчика
	public delegate void ClickHandler(GuiBuildMenuButton button);
	//обратные вызовы
	public event ClickHandler onClick;

	//инициализация родительских обьектов
	void Start()
	{
		// The UIButton is expected on the same object.
		UIButton button = GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		// UIButton calls the method by this name string, so renaming clickHandler would silently
		// stop the clicks.
		button.methodToInvoke = "clickHandler";
		button.whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	}

	//нажатие
	void clickHandler()
	{
		// With no subscribers, a tap does nothing.
		if (onClick != null)
			onClick(this);
	}

	//создание кнопки
	public static GuiBuildMenuButton create(string prefabPath, Vector3 position = default(Vector3), Transform parent = null)
	{
		// The prefab is loaded from Resources by path and spawned unrotated at the given position.
		GameObject go = Instantiate(Resources.Load(prefabPath), position, Quaternion.identity) as GameObject;
		GuiBuildMenuButton button = go.GetComponent<GuiBuildMenuButton>();
		
		// Parenting comes after instantiation, so the button keeps its world position under the
		// new parent.
		if (parent != null)
			button.transform.parent = parent;
		
		return button;
	}
	
	//функция отписывания от евентов
	public void clickCleaner()
	{
		// Removes every subscriber at once.
		onClick = null;
	}
}
