/*
 * Represents one gem on the board. It eases toward homePosition every frame and follows the
 * pointer while dragged. On a swap it trades homePosition, Board cell and BoardPlace with the
 * dragged gem. Releasing a drag that made swaps starts BoardManager.PopGems. Break clears the
 * gem's Board cell, spawns a colored effect, plays a sound and destroys the gem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GemScript : MonoBehaviour {
	
	public bool CanManipulate = true;
	
	public GameManager GAMEmanager;
	public BoardManager BOARDmanager;
	
	public Transform myTrans;
	public Renderer myRenderer;
	public Collider myCollider;
	
	public Vector3 homePosition;
	
	public Vector3 startPosition;	
	public Vector2 BoardPlace;
	public Vector2 StartPlace;
	public gemType Type;
	
	
	void Start () {
		myTrans = transform;
		myCollider = GetComponent<Collider>();
		Reset();

		if(!ConversationManager.TutorialCompleted)
			TutorialMode();
	}
	
	void TutorialMode(){
		StartPlace = BoardPlace;
		startPosition = myTrans.position;
	}
	
	/// <summary>
	/// Gems of other types are dimmed and locked, so GameManager will not start a drag on them;
	/// gemType.all unlocks every gem.
	/// </summary>
	public void ShowType(gemType t){
		if(Type == t || t == gemType.all){
			myRenderer.material.color = Color.white;
			CanManipulate = true;
		}else{
			CanManipulate = false;
			myRenderer.material.color = new Color(0.3f, 0.3f, 0.3f, 1f);
		}
    }

	public void FlashHint () {
	}
	
	/// <summary>
	/// Call this after moving the transform directly, or Update pulls the gem back.
	/// </summary>
	public void Reset () {
		homePosition = myTrans.position;
	}
	
	public void Break (int count) {
		GameObject myBreakFX = null;
		BOARDmanager.Board[(int)BoardPlace.x, (int)BoardPlace.y] = null;
		
		if(count >= 5 && Type != gemType.heart)
		    myBreakFX = Instantiate(BOARDmanager.GemFx_chain, myTrans.position, Quaternion.identity);
		else
		    myBreakFX = Instantiate(BOARDmanager.GemFx_norm, myTrans.position, Quaternion.identity);
		
		myBreakFX.GetComponentInParent<fxGemBreak>().SetColor(BOARDmanager.GemColors[(int)Type]);


		// Sound index: chains of 3 to 7 give 4, 8 gives 3, and it falls to 0 from 11 on. A count
		// of 1 also gives 4.
		int sfx = Mathf.Clamp(8 - (count - 3), 0, 4);
		GameManager.self.PlayAudio(sfx);
		
		Destroy(gameObject);
	}
	
	public void OnTouched () {
		StartCoroutine("doDrag");
		myCollider.enabled = false;
		GAMEmanager.GemBeingDragged = this;
	}
	
	public void SwapGems(GemScript gem){
		GlobalVals.board_CheckForPops = true;
		
		GlobalVals.GAME_audio.PlayOneShot(GAMEmanager.BOARDmanager.sfx_gemMove);
		// The collider stays off until the pointer leaves or is released, so the same gem is not
		// swapped again on the following frames.
		myCollider.enabled = false;
		
		Vector3 tempPos = homePosition;
		Vector2 tempPoB = BoardPlace;
		
		// This gem slides to the dragged gem's old slot, and the dragged gem takes this slot on
		// release.
		homePosition = gem.homePosition;
		gem.homePosition = tempPos;
		
		BOARDmanager.Board[(int)gem.BoardPlace.x, (int)gem.BoardPlace.y] = this;
		BOARDmanager.Board[(int)BoardPlace.x, (int)BoardPlace.y] = gem;
		
		BoardPlace = gem.BoardPlace;
		gem.BoardPlace = tempPoB;

		StartCoroutine("WaitForGemRelease");
	}
	
	IEnumerator WaitForGemRelease(){
		yield return new WaitForSeconds(0.1f);
		
		while(Input.GetMouseButton(0) && GAMEmanager.GemHovered == this)
			yield return null;
		
		myCollider.enabled = true;
	}
	
	IEnumerator doDrag () {
		
		while (Input.GetMouseButton(0)) {
			if(!GameManager.self._CanMoveGems)
			{
				break;
			}

			if(GAMEmanager.BATTLEmanager.skillActive_Twilight <= 0f && GameManager.DragTime <= 0f)
			{
				break;
			}

			Ray buttonRay = GlobalVals.mainCamera.ScreenPointToRay (Input.mousePosition);
			Vector3 mouseScreenPos = buttonRay.GetPoint(0.4f);
			mouseScreenPos.z = 1;
			
			myTrans.position = mouseScreenPos;
			yield return null;
		}
		
		GameManager.DragTime = 0f;

		myCollider.enabled = true;
		GAMEmanager.GemBeingDragged = null;
			
		myTrans.position = homePosition;
		
		if(GlobalVals.board_CheckForPops){
			GlobalVals.board_CheckForPops = false;
			// Started on the board, so it is not stopped when the gems in a chain are destroyed.
			BOARDmanager.StartCoroutine(BOARDmanager.PopGems());
		}
	}
	
	void Update () {
		if(myTrans.position != homePosition){
			myTrans.position = Vector3.MoveTowards(myTrans.position, homePosition, Time.deltaTime * 3500);
		}
		
	}
	public void Hide(bool value)
    {
        myCollider.enabled = !value;
        myRenderer.enabled = !value;
    }
}
