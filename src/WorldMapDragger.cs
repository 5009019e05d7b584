/*
 * Places the world map's RectTransform at a given anchored position, such as its default point or
 * the tutorial mission point.
 */
using UnityEngine;

public class WorldMapDragger : MonoBehaviour
{
	public Vector2 defaultPosition;
	public Vector2 tutorialMissionPoint;

	public void SetPosition(Vector2 position)
	{
		GetComponent<RectTransform>().anchoredPosition = position;
	}
}
