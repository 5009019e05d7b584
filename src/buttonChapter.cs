/*
 * A world-map chapter button that reads its chapter number from its hidden child label.
 * SetIsCompleted picks the sprite and, for an unfinished main chapter, moves the map to the
 * button. The click handler is wired only once; it sets the mission type and opens the chapter.
 */
using UnityEngine;
using UnityEngine.UI ;

public class buttonChapter : MonoBehaviour {

	private bool _isInited ;
	private int  _chapterID = -1 ;

	public Text  labelNumber ;
	public Image icon_new ;
	public bool isMain ;

	public Sprite m_newMission ;
	public Sprite m_noNewMission ;

	public WorldMapDragger m_map ;

	// Use this for initialization
	public void Init () {
		labelNumber = transform.Find ("Text").GetComponent<Text> () ;
		labelNumber.enabled  = false ;
		icon_new = GetComponent<Image>() ;
		_chapterID = int.Parse(labelNumber.text) ;
	}

	public void SetIsCompleted(bool value, bool isMain)
	{
		if(value == true)
		{
			icon_new.sprite = m_noNewMission ;
		}
		else
		{
			if(isMain == true)
			{
				// The map is set to the negated button x: a button at x 300 moves the map to
				// (-300, 0).
				m_map.SetPosition( new Vector2(GetComponent<RectTransform>().anchoredPosition.x * -1, 0) ) ;
			}
			icon_new.sprite = m_newMission ;
		}
	}

	public void InitButton(int id)
	{
		if(_isInited == true)
		{
			return ;
		}

		var btn = GetComponent<Button>() ;
		btn.onClick.RemoveAllListeners() ;
		// The handler reads _chapterID and the isMain field when clicked, so Init only needs to
		// run before the first click.
		btn.onClick.AddListener( () => {
				if(isMain == true)
				{
					GlobalVals.currentMissionType = Enums.MissionType.MAIN ;
				}
				else
				{
					GlobalVals.currentMissionType = Enums.MissionType.SIDE ;
				}

				menScript_mainMenu.self.SetChapter(_chapterID) ;
		 } ) ;
		_isInited = true ;
	}
}
