/*
 * Drives gem dragging and the move timer from one endless coroutine, started in Start after the
 * GlobalVals shortcuts are set. Each frame while the game is Playing, it raycasts from the
 * pointer: touching a gem starts that gem's drag and refills DragTime, and passing over another
 * gem swaps the two. DragTime is static and shared with GemScript.doDrag, which ends the drag when
 * it runs out. The class also opens the unit popup or fires a unit's skill, and returns to the
 * main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GameManager : MonoBehaviour {
	
	public static GameManager self = null;
    public static bool DEBUG = false;
	
	public UnitManager UNITmanager;
	public BoardManager BOARDmanager;
	public BattleManager BATTLEmanager;
	
	public GemScript GemBeingDragged;
	public GemScript GemHovered;
	
	public Camera GUIcamera;
	
	public LayerMask gameplayMask;

	public uiFader Overly_BoardFader;

	public SpriteRenderer tut_DemoScreen;

	public GameObject tut_skillMask;

	public static float DragTime = 0f;

	void Start(){
		self = this;
		UNITmanager = UnitManager.Instance;
		Popup_ViewMember.UNITmanager = UNITmanager;
		GlobalVals.mainCamera = GUIcamera;
		GlobalVals.GAME_audio = GetComponent<AudioSource>();
		
		StartCoroutine("customUpdate");
	}

    /// <summary>
    /// Index into _sfxGameplayClips; GemScript.Break passes 0 to 4.
    /// </summary>
    public void PlayAudio(int t) { 
        _audioSource.PlayOneShot(_sfxGameplayClips[t]);
    }
	
	public UnityEngine.UI.Image game_timerBar;

	public GameObject timer;
	public GameObject health;

	public ms_vu_PopUp Popup_ViewMember;
	
	public AudioSource _audioSource;
	public AudioClip[] _sfxGameplayClips;
	
	public GameObject bttnPause;
	
	public GameObject boardBlocker;
	public bool _CanMoveGems = true;

	/// <summary>
	/// A ready skill fires instead of the popup opening.
	/// </summary>
	public void ViewUnit_Member(battle_TeamUnit member){		
		if(member.Unit.Skill != null && member.SkillCooldown <= 0){
			member.ActivateSkill();
		}else{
			BOARDmanager.HideBoardBy(true);
			menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);
			
			// POP UP
			Popup_ViewMember.Unit = member.Unit;
			Popup_ViewMember.gameObject.SetActive(true);
		}
	}
	
	public void CloseUnitViewing(){
		Popup_ViewMember.gameObject.SetActive(false);
	}

	public void SendAnalyticQuit()
	{
		GoogleAnalyticsV4.instance.LogEvent("Mission", "Quit", ms_Missions.GetMissionChapterFormat(), 0);
	}
	
	public void LoadMainMenu(){
		// During the tutorial the menu only opens once rewards are being shown.
		if (!ConversationManager.TutorialCompleted && !ms_Rewards.ShowRewards)
		{
			return;
		}
        ms_Rewards.CountAds = true;
		
		// RESUME MUSIC
		menScript_mainMenu.self.ResumeMusic();
		menScript_mainMenu.self.uiObj_ChapterSelect.SetActive(true);
		
		GlobalVals.currentGameState = GameState.MainMenu;
		ms_PageController.self.ShowMenus(true);
		ms_PageController.self.StartCoroutine(ms_PageController.self.LoadLevelDelay("MainMenu"));
	}
	
	IEnumerator customUpdate(){
		while(true){
			// Nothing advances while gem moves are blocked, including the timer.
			while(!_CanMoveGems)
			{
				yield return null;
			}
			
			// FOR TIMER
			
			if(DragTime > 0){
				health.SetActive(false);
				timer.SetActive(true);

				game_timerBar.fillAmount = DragTime;

				if(BATTLEmanager.skillActive_Twilight <= 0f && DragTime > 0f)
				{
					// Drains at 0.35 per second, so a full bar lasts about 2.9 seconds. An active
					// Twilight skill stops the drain.
					DragTime = Mathf.MoveTowards(DragTime, 0f, Time.deltaTime * 0.35f);

					// Once time runs out, new touches wait until the pointer is released.
					while(DragTime <= 0f && (Input.GetMouseButton(0) || Input.touches.Length > 0) && _CanMoveGems)
					{
						yield return null;
					}
				}
			}else{
				health.SetActive(true);
				timer.SetActive(false);

			}
			
			// MOUSE INPUTS
			
			// USES FINGER / MOUSE ONE
			if(GlobalVals.currentGameState == GameState.Playing){
			if(Input.GetMouseButton(0) && _CanMoveGems){

				Ray ray = GUIcamera.ScreenPointToRay(Input.mousePosition);
				
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit, 55.0f, gameplayMask)){
					
					if(hit.collider.CompareTag("Gem")){
						GemHovered = hit.collider.GetComponent<GemScript>();

						if(GemBeingDragged == null){
							
							if(GemHovered.CanManipulate)
							{
								DragTime = 1f;
								GemHovered.OnTouched();
							}

						}else if( GemBeingDragged.GetComponent<Collider>() != hit.collider){
							// The dragged gem's collider is off during a drag, so the ray hits the
							// gem under the pointer and the two swap.
							GemHovered.SwapGems(GemBeingDragged);
						}
					}
				
				}else{
					GemHovered = null;
				}
			
			}	
			}
			
			yield return null;
		}
	}

	void OnDestroy(){
        ConversationManager.closedLeaderInfoForSetTarget = false;
	}
}
