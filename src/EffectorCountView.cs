/*
 * Shows one effector type as a selectable toggle with its icon and count, and lets the player drag
 * from it to place a mirror in the level. Init must run first: it fills the icon and text, joins
 * the toggle group and trims the glow effects. InitDrag then hooks the drag begin, update and end
 * handlers. Those handlers share _fx, a drag visual created once the pointer ray hits something
 * and destroyed on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class EffectorCountView : MonoBehaviour
{
	public Sprite[] EffectorTypeSprites;
	public Image Image;
	[SerializeField, FormerlySerializedAs("Text")]
	Text _text;
	public Toggle Toggle;    
	public UiMirrorData Data;
	public UnityEvent OnCountChanged = new UnityEvent();
	GestureDrag _gestureDrag;
	[SerializeField]
	GameObject[] GlowEffects;
	DraggingView _fx;
	public EffectorCountView Init(UiMirrorData data, ToggleGroup root, bool glow)
	{
		Data = data;
		// The enum value of Type indexes both the sprite array and the glow array, so their orders
		// must match.
		Image.sprite = EffectorTypeSprites[(int)Data.Type];
		_text.text = data.Count.ToString();
		Toggle.group = root;
		root.RegisterToggle(Toggle);
		if (!root.AnyTogglesOn())
		{
			Toggle.isOn = true;
		}
		int type = (int)Data.Type;
		// Destroys every glow except the one at the type's index, and all of them when glow is
		// false. For example, with glow true, type 2 and four effects, 0, 1 and 3 are destroyed.
		for (int i = 0; i < GlowEffects.Length; i++)
		{
			if (!glow || i != type)
			{
				Object.Destroy(GlowEffects[i]);				
			}
		}
		return this;
	}
	public string CountText
	{
		set
		{
			_text.text = value;
			OnCountChanged.Invoke();
		}
	}
	public void InitDrag()
	{
		_gestureDrag = gameObject.GetOrAddComponent<GestureDrag>();
		_gestureDrag.OnDragBegin.AddListener(DragBegin);
		_gestureDrag.OnDragEvent.AddListener(DragUpdate);
		_gestureDrag.OnDragEnd.AddListener(DragEnd);
	}
	void DragBegin(PointerEventData e)
	{
		Toggle.isOn = true;
		TryPlace(e);
	}
	void DragUpdate(PointerEventData e)
	{
		if (_fx)
		{
			_fx.gameObject.SetActive(Valid(e));
		}
		if (TryPlace(e))
		{
			_fx.OnDrag(e);
		}
	}
	void DragEnd(PointerEventData e)
	{
		if (_fx)
			Destroy(_fx.gameObject);
		if (TryPlace(e) && Valid(e))
		{
			OnPlace(e.pointerCurrentRaycast.worldPosition);
		}
	}
	/// <summary>
	/// A pointer raycast with no hit leaves worldPosition at Vector3.zero, which this counts as no
	/// target.
	/// </summary>
	static bool Valid(PointerEventData e)
	{
		return e.pointerCurrentRaycast.worldPosition != default(Vector3);
	}
	/// <summary>
	/// Creates the drag view only on the first valid hit. After it is destroyed, Unity's null check
	/// on _fx fails, so the next drag creates a new one.
	/// </summary>
	bool TryPlace(PointerEventData e)
	{
		if (_fx)
			return true;
		if (!Valid(e))
			return false;
		_fx = Instantiate(ResourceManager.UI.DragView);
		return true;
	}
	public void OnPlace(Vector3 t)
	{
		Level.Instance.PlaceMirror(t);
	}
}
