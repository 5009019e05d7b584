using UnityEngine;

/// <summary>
/// The frames of one of the tutorial's gem videos (Resources/Tutorial/GemsVideo/...).
/// </summary>
public class AnimatedVideo : ScriptableObject
{
	public Sprite[] m_frames;
}
