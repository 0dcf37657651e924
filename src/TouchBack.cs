/*
 * Hover highlight: the attached Image turns white at 30% alpha when the pointer enters and fully
 * transparent when it leaves.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class TouchBack : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	private Image show;
	// Use this for initialization
	void Awake () {
		show = GetComponent<Image>();
	}
	
	public void OnPointerEnter(PointerEventData eventData) {
		show.color = new Color(1f, 1f, 1f, 0.3f);
	}

	public void OnPointerExit(PointerEventData eventData) {
		show.color = new Color(1f, 1f, 1f, 0f);
	}
}
