/*
 * Writes three serialized colors into the _Color property of the floor, obstacle and background
 * materials at Start and again every frame, so edits to the colors show immediately.
 */
using UnityEngine;

public class ColorLevelAtStart : MonoBehaviour
{
	[SerializeField]
	private Material _floorMaterial;
	[SerializeField]
	private Material _obstaclesMaterial;
	[SerializeField]
	private Material _backMaterial;

	[SerializeField]
	private Color _floorColor;
	[SerializeField]
	private Color _obstaclesColor;
	[SerializeField]
	private Color _backColor;

	// Use this for initialization
	void Start () {
		setColor();
	}

	void Update () {
		setColor();
	}
	public void setColor () {
		_floorMaterial.SetColor("_Color", _floorColor);
		_obstaclesMaterial.SetColor("_Color", _obstaclesColor);
		_backMaterial.SetColor("_Color", _backColor);
	}
}
