/*
 * Runs a 6 by 5 match-three board: it fills the grid with random gems, finds runs of three or more
 * equal gems, breaks them, drops the rest and refills, then plays out the battle turn. FindChain
 * writes the shared hintMove list that CalculateAttack, BreakGems, RemoveChain, ShowHint and
 * PopGems read, so each of them relies on a FindChain call just before it. Coroutines cycle
 * through PopGems, BreakGems and SettleBlocks until FindChain finds nothing, and PopGems then runs
 * the team and enemy updates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class BoardManager : MonoBehaviour {
	public static BoardManager self = null;

	public const int MinimumChainLength = 3;

	/// <summary>
	/// Chains broken this turn. BreakGems adds one per chain, and PopGems sets the audio pitch from
	/// it and resets it to zero when the turn ends.
	/// </summary>
	public static int comboCount = 0;
	
	/// <summary>
	/// Gems of the chain FindChain last found; empty when it found none.
	/// </summary>
	private List<GemScript> hintMove = new List<GemScript>();
	
	/// <summary>
	/// Run start cells stop this many cells before the edge, so with 1 no run starts in the last
	/// row or column.
	/// </summary>
	private int searchChainSize = 1;
	/// <summary>
	/// One entry per column. A value above zero after the first pass of SettleBlocks means that
	/// column gets one new gem this run.
	/// </summary>
	int[] ColumnsToReplenish;
	
	public int BoardGem_Yoffset = 362;
	public int boardXOffset = 25;

	public float SlotSizeX = 1.42f;
	public float SlotSizeY = 1.42f;

	/// <summary>
	/// First index is the column x (0 to 5), second the row y (0 to 4, with 0 at the top). A null
	/// cell is a gap left by a broken gem until SettleBlocks fills it.
	/// </summary>
	public GemScript[,] Board = new GemScript[6, 5];
	
	public bool isBreaking = false;
	
	public GameManager GAMEmanager;
	
	public Transform parentObj;
	
	public Color[] GemColors;
	public GameObject[] GemTypes;

	public GameObject GemFx_norm;
	public GameObject GemFx_chain;
	
	public Material[] GemMaterials;
	public Material boardMat;

	public comboScript fx_Combo;

    public AudioClip sfx_gemPop_sml;
	public AudioClip sfx_gemPop_lrg;
	public AudioClip sfx_gemMove;
	
	#region tutorial layouts
	public gemType[] tut_layout_combo_water = { gemType.light, gemType.heart, gemType.earth, gemType.fire, gemType.earth, gemType.water,
											  	gemType.fire, gemType.water, gemType.darkness, gemType.water, gemType.earth, gemType.earth,
											  	gemType.water, gemType.darkness, gemType.darkness, gemType.fire, gemType.water, gemType.darkness,
											  	gemType.heart, gemType.water, gemType.fire, gemType.water, gemType.light, gemType.heart, 
											  	gemType.darkness, gemType.earth, gemType.fire, gemType.fire, gemType.heart, gemType.earth };

	public gemType[] tut_layout_combo_earth = { gemType.light, gemType.heart, gemType.earth, gemType.fire, gemType.earth, gemType.water,
											  	gemType.fire, gemType.earth, gemType.darkness, gemType.water, gemType.water, gemType.earth,
											  	gemType.earth, gemType.darkness, gemType.darkness, gemType.fire ,gemType.earth, gemType.darkness,
											  	gemType.heart, gemType.earth, gemType.fire, gemType.water, gemType.light, gemType.heart, 
											  	gemType.darkness, gemType.earth, gemType.fire, gemType.fire, gemType.heart, gemType.earth };

	public gemType[] tut_layout_combo_dark = { gemType.water, gemType.heart, gemType.earth, gemType.fire, gemType.earth, gemType.water,
											   gemType.fire, gemType.darkness, gemType.darkness, gemType.water, gemType.earth, gemType.earth,
											  gemType.darkness, gemType.light, gemType.light, gemType.fire ,gemType.darkness, gemType.darkness,
											  gemType.heart, gemType.darkness, gemType.fire, gemType.water, gemType.light, gemType.heart, 
											  gemType.darkness, gemType.earth, gemType.fire, gemType.fire, gemType.heart, gemType.earth };

	public gemType[] tut_layout_combo_fire = { gemType.water, gemType.heart, gemType.earth, gemType.fire, gemType.earth, gemType.water,
											   gemType.heart, gemType.darkness, gemType.darkness, gemType.water, gemType.earth, gemType.earth,
											  gemType.darkness, gemType.light, gemType.light, gemType.fire, gemType.darkness, gemType.darkness,
											  gemType.heart, gemType.darkness, gemType.earth, gemType.water, gemType.light, gemType.heart, 
											  gemType.darkness, gemType.fire, gemType.fire, gemType.earth, gemType.fire, gemType.fire };

	public gemType[] tut_layout_combo_light = { gemType.water, gemType.heart, gemType.earth, gemType.fire, gemType.earth, gemType.water,
											   gemType.fire, gemType.light, gemType.darkness, gemType.water, gemType.earth, gemType.earth,
											  gemType.light, gemType.darkness, gemType.darkness, gemType.fire, gemType.light, gemType.darkness,
											  gemType.heart, gemType.light, gemType.fire, gemType.water, gemType.light, gemType.heart, 
											  gemType.darkness, gemType.earth, gemType.fire, gemType.fire, gemType.heart, gemType.earth };

	public gemType[] tut_layout_combo_heart = { gemType.water, gemType.heart, gemType.earth, gemType.fire, gemType.earth, gemType.water,
											   gemType.fire, gemType.darkness, gemType.darkness, gemType.water, gemType.water, gemType.earth,
											  gemType.darkness, gemType.light, gemType.light, gemType.fire, gemType.darkness, gemType.darkness,
											  gemType.heart, gemType.darkness, gemType.heart, gemType.heart, gemType.light, gemType.heart, 
											  gemType.darkness, gemType.earth, gemType.fire, gemType.fire, gemType.heart, gemType.earth };
	#endregion

	void Awake(){
		SlotSizeX = 80f;
		SlotSizeY = 95f;
        BoardGem_Yoffset = 625;
        boardXOffset = 8;
	}	
	
	void ScaleGems(){
		for(int i = 0;i<transform.childCount;i++){
			transform.GetChild(i).transform.localScale = new Vector3(146f, 146f, 146f);
		}
	}
	
	/// <summary>
	/// Sends damage for the gem type of the hintMove chain: the chain length, times 1.5 while the
	/// combo boost is active, so 4 gems give 6. The first gem sets the type, so hintMove must not
	/// be empty; all and air have no case and send nothing.
	/// </summary>
	void CalculateAttack(){
		float brokenMultiplier = 1f;

		if(GAMEmanager.BATTLEmanager.skillActive_ComboBoost){
			brokenMultiplier = 1.5f;
		}

		int gemsBroken = hintMove.Count;

		switch(hintMove[0].Type.ToString()){
			case "water":
				GAMEmanager.BATTLEmanager.OnGemBreak_water(gemsBroken * brokenMultiplier);
				break;
			
			case "earth":
				GAMEmanager.BATTLEmanager.OnGemBreak_earth(gemsBroken * brokenMultiplier);
				break;

			case "darkness":
				GAMEmanager.BATTLEmanager.OnGemBreak_darkness(gemsBroken * brokenMultiplier);
				break;

			case "fire":
				GAMEmanager.BATTLEmanager.OnGemBreak_fire(gemsBroken * brokenMultiplier);
				break;

			case "light":
				GAMEmanager.BATTLEmanager.OnGemBreak_light(gemsBroken * brokenMultiplier);
				break;

			case "heart":
				GAMEmanager.BATTLEmanager.OnGemBreak_heart(gemsBroken * brokenMultiplier);
				break;
		}

		if(comboCount == 1){
			GlobalVals.currentGameState = GameState.Attacking;
		}
	}
	
	/// <summary>
	/// Fills the board, then re-rolls chains until none is left, so play never opens on a
	/// ready-made match.
	/// </summary>
	IEnumerator Start () {
		self = this;

		int rowCount = Board.GetLength(0);
		int columnCount = Board.GetLength(1);

        if (!ConversationManager.TutorialCompleted){
            Random.InitState(4);
        }
        
		HideBoardBy(true);
		BlockHideButton(true);
			for (int i = 0; i < rowCount; i++) {
				for (int j = 0; j < columnCount; j++) {
					// Column i sits at boardXOffset + i × 1.04 × SlotSizeX and row j at
					// BoardGem_Yoffset - j × SlotSizeY. With the Awake values, cell (2, 3) lands
					// at x 174.4, y 340.
					GameObject myGem = Instantiate (GemTypes[Random.Range(0,GemTypes.Length)], new Vector3(boardXOffset + (i * (1.04f * SlotSizeX)), BoardGem_Yoffset - (j * SlotSizeY), 1f), Quaternion.identity);

					GemScript gemScript = myGem.GetComponent<GemScript>();
					gemScript.BoardPlace = new Vector2(i, j);
					gemScript.GAMEmanager = this.GAMEmanager;
					gemScript.BOARDmanager = this;
					
					Board[i, j] = gemScript;
					
					myGem.transform.SetParent(parentObj, true);
					HideGem(Board[i, j]);
				}
			}
		
		ScaleGems();

		// Re-rolled types can form a new chain, hence the loop; it runs one pass per frame.
		while (FindChain()){
			RemoveChain();
			yield return null;
		}
		
		GameObject[] AllGems = GameObject.FindGameObjectsWithTag("Gem");
		
		List<Vector3> AllGemPos = new List<Vector3>();
	
		GlobalVals.currentGameState = GameState.Playing;
        yield return new WaitForSeconds(2);
		BlockHideButton(false);
	}

    public bool IsOpenBoard
    {
        get { return !m_isHide; }
    }
	
	[SerializeField] protected GameObject m_boardSprite;
	[SerializeField] protected Button m_hideButton;
	private bool m_isHide = false;

	public void BlockHideButton(bool value)
	{
		m_hideButton.interactable = !value;
	}

    void HideGem(GemScript gemscript)
    {
        if (m_isHide)
        {
            gemscript.Hide(m_isHide);
        }
    }

    /// <summary>
    /// Hide on a gem turns off its collider as well as its renderer, so the drag raycast in
    /// GameManager cannot hit hidden gems.
    /// </summary>
    public void HideBoardBy(bool value)
    {
        m_isHide = value;

        m_boardSprite.SetActive(!m_isHide);

        int rowCount = Board.GetLength(0);
        int columnCount = Board.GetLength(1);

        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columnCount; j++)
            {
                if (Board[i, j] != null)
                {
                    Board[i, j].Hide(m_isHide);
                }
            }
        }
    }

    [ContextMenu("Hide Board")]
    public void HideBoard()
    {
        HideBoardBy(true);
    }

    [ContextMenu("Toggle Board")]
    public void ToggleBoard()
    {
        HideBoardBy(!m_isHide);
    }	
	
	/// <summary>
	/// Breaks the hintMove chain, then looks again. Each further chain reruns this coroutine and
	/// adds one to comboCount, and SettleBlocks runs only when no chain is left.
	/// </summary>
	IEnumerator BreakGems() {
		isBreaking = true;
		comboCount++;
		
		if(!GameManager.DEBUG)
			fx_Combo.Show(comboCount);
		
		CalculateAttack();

		GAMEmanager.CloseUnitViewing();
		
		GAMEmanager.Overly_BoardFader.Show();
		
		// Each gem gets the chain length, which picks its effect and sound. Break clears the gem's
		// Board cell, leaving the gaps that SettleBlocks fills.
		foreach (GemScript gemScript in hintMove) {
			gemScript.Break(hintMove.Count);
		}
		
		if(hintMove.Count <= 3)
			GlobalVals.GAME_audio.PlayOneShot(sfx_gemPop_sml);
		else
			GlobalVals.GAME_audio.PlayOneShot(sfx_gemPop_lrg);
			
		
		yield return new WaitForSeconds(0.9f);
		
		// Gaps are still open here, so only chains among unmoved gems are found. Chains formed by
		// falling gems are found by PopGems after settling.
		if(!FindChain())
			StartCoroutine("SettleBlocks");
		else
			StartCoroutine(BreakGems());
		
	}
	
	/// <summary>
	/// Called after a move and after each settle. With a chain on the board it starts BreakGems.
	/// Otherwise it ends the turn: it locks the board, applies per-turn skills, lets active team
	/// units attack and update, waits for their attacks, then updates living enemies.
	/// </summary>
	public IEnumerator PopGems () {
		// Pitch rises by 0.1 per chain this turn, so the third chain plays at 1.3.
		GlobalVals.GAME_audio.pitch = 1f + (comboCount * 0.1f);
		if (!FindChain()) {
			HideBoardBy(true);
			BlockHideButton(true);

			GlobalVals.currentGameState = GameState.Playing;
			GAMEmanager.Overly_BoardFader.Show();
			isBreaking = false;

			// Heals by the summed starting health of living enemies times the multiplier, once per
			// turn while the counter lasts.
			if(GAMEmanager.BATTLEmanager.skillActive_VampireThirst > 0){
				float maxHeal = 0;

				foreach(battle_EnemyUnit enemy in GAMEmanager.BATTLEmanager.battle_CurrentEnemies){
					if(enemy.currentHealth > 0){
						maxHeal += enemy.startingHealth;
					}
				}
				
				GAMEmanager.BATTLEmanager.game_HealthBar.AddHealth(maxHeal * GAMEmanager.BATTLEmanager.skillActive_VampireThirstMultiplayer);
				GAMEmanager.BATTLEmanager.skillActive_VampireThirst--;
			}
	
			if(!GameManager.DEBUG){
				GAMEmanager.BATTLEmanager.game_HealthBar.DoHealthRecover();
				
				GAMEmanager.BATTLEmanager.skillActive_RoyalGuard--;
				GAMEmanager.BATTLEmanager.skillActive_VengefulSpirit--;
				GAMEmanager.BATTLEmanager.skillActive_Invulnerability--;
				
				foreach(battle_TeamUnit unit in GAMEmanager.BATTLEmanager.battle_teamUnits){
					if(unit.gameObject.activeSelf){
						if(unit.AttackValue > 0){
							// The target check guards only DoAttack; a unit with attack value
							// still waits and updates when no target exists.
							yield return new WaitForSeconds(0.5f);
							
							if(GAMEmanager.BATTLEmanager.battle_CurrentEnemies.Count > 0 && GAMEmanager.BATTLEmanager.GetTarget() != null)

						    unit.DoAttack(GAMEmanager.BATTLEmanager.GetTarget(), 0);
						}
	
						unit.OnTurnUpdate();
					}
				}
	
				while(GlobalVals.teamActiveAttacks > 0){
					yield return null;
				}
				
				yield return new WaitForSeconds(0.4f);
	
				comboCount = 0;
				fx_Combo.Disable();
				
				if(!ConversationManager.TutorialCompleted){
					ConversationManager.Tut_GemMoved = true;
				}
	            
				for(int i = 0; i < BattleManager.self.battle_CurrentEnemies.Count; i++){
	                battle_EnemyUnit unit = BattleManager.self.battle_CurrentEnemies[i];
				
					if (unit == null || unit.currentHealth <= 0){
						continue;
					}
                    
					if(GAMEmanager.BATTLEmanager.skillActive_PoisonousParasite > 0){
						unit.takeDamage(unit.Unit.atk_points * GAMEmanager.BATTLEmanager.skillActive_PoisonousParasiteMultiplayer);
					}

					yield return new WaitForSeconds(0.25f);
					unit.OnTurnUpdate();
				}
			}

			GAMEmanager.BATTLEmanager.skillActive_PoisonousParasite = GAMEmanager.BATTLEmanager.skillActive_PoisonousParasite - 1;

			if(GAMEmanager.BATTLEmanager.battle_CurrentEnemies.Count > 0 || GameManager.DEBUG){
				GAMEmanager.Overly_BoardFader.Hide();
			}
			
			BlockHideButton(false);
		}else{
			// BreakGems runs up to its first wait before returning here, so hintMove still holds
			// the chain read below.
			StartCoroutine(BreakGems());


			if(!GameManager.DEBUG)
			if(!ConversationManager.TutorialCompleted){
				if(UnitManager.units_Current[0].Type == hintMove[0].Type){
					ConversationManager.ComboCount = hintMove.Count;
				}
			}
		}
	}

	/// <summary>
	/// Breaks every gem of one type, then settles. Each cell's Type is read without a null check,
	/// so the board must be full.
	/// </summary>
	public IEnumerator BreakGems(gemType type) {
		GemScript[,] BoardUnits = Board;
		int unitSizeX = BoardUnits.GetLength(0);
		int unitSizeY = BoardUnits.GetLength(1);

		for (int x = 0; x < unitSizeX; x++){
			for (int y = 0; y < unitSizeY; y++){
				GemScript gemScript = BoardUnits[x,y];
				if(gemScript.Type == type){
					gemScript.Break(1);
				}
			}
		}

		yield return new WaitForSeconds(0.9f);
		StartCoroutine("SettleBlocks");
	}

	/// <summary>
	/// Works like BreakGems(type), but the number of gems broken feeds the unit's attack. With no
	/// match there is no attack and no settle.
	/// </summary>
	public IEnumerator BreakAttack(battle_TeamUnit unit, gemType type) {
		float Count = 0;

		GemScript[,] BoardUnits = Board;
		int unitSizeX = BoardUnits.GetLength(0);
		int unitSizeY = BoardUnits.GetLength(1);

		for (int x = 0; x < unitSizeX; x++){
			for (int y = 0; y < unitSizeY; y++){
				GemScript gemScript = BoardUnits[x,y];
				if(gemScript.Type == type){
					gemScript.Break(1);
					Count++;
				}
			}
		}

		if(Count > 0){
			unit.PrepAttack(Count);
			yield return new WaitForSeconds(0.9f);
			StartCoroutine("SettleBlocks");
		}
	}
	
	/// <summary>
	/// Drops gems into gaps and refills from the top. Each pass moves at most one gem per column
	/// down one row and waits a frame, so falls animate step by step. When no gem sits above a gap,
	/// each column that had one gets a new gem in its top cell and the coroutine restarts. A run
	/// that adds nothing hands over to PopGems.
	/// </summary>
	public IEnumerator SettleBlocks () {
		bool Gaps = true;
		int[] BoardPlace = new int[2];
		
		int rowCount = Board.GetLength(1);
		int columnCount = Board.GetLength(0);
		
		bool FirstRun = true;
		
		ColumnsToReplenish = new int[6];
		
		while (Gaps) {
			Gaps = false;
			
			for (int i = 0; i < columnCount; i++) {
				bool firstEmpty = false;
				
				for (int j = rowCount - 1; j > -1; j--) {
					
					if (Board[i, j] == null) {
						// Counted on the first pass only. Scanning upward, a column's lowest gap
						// is met before any move, so every column with a gap gets a count above
						// zero.
						if(j < rowCount && FirstRun)
							ColumnsToReplenish[i] += 1;
					
						firstEmpty = true;
						BoardPlace[0] = i;
						BoardPlace[1] = j;
							
						continue;
					} else if (firstEmpty == true) {
						Gaps = true;

						// Moving the transform and then calling Reset sets the new home, so
						// GemScript.Update does not pull the gem back.
						Vector3 shiftPos = Board[i, j].myTrans.position - new Vector3(0, (this.SlotSizeY * 1f), 0);
						Board[i, j].myTrans.position = shiftPos;
						
						Board[BoardPlace[0], BoardPlace[1]] = Board[i, j];
						
						Board[BoardPlace[0], BoardPlace[1]].BoardPlace = new Vector2(BoardPlace[0], BoardPlace[1]);
						Board[BoardPlace[0], BoardPlace[1]].Reset();
						
						Board[i, j] = null;
						
						break;
					}
				}
			}
			
			FirstRun = false;
			
			yield return null;
		}
		
		bool didJob = false;
		// Only a count above zero matters: one gem is added per column per run, and the array is
		// rebuilt on the next run. Row 0 is free because settling has pushed every gap to the top.
		for(int x = 0; x < ColumnsToReplenish.Length; x++)
		{
			if(ColumnsToReplenish[x] > 0){
				didJob = true;
				ColumnsToReplenish[x] -= 1;
				GameObject myGem = Instantiate (GemTypes[Random.Range(0,GemTypes.Length)], new Vector3(boardXOffset + (x * (1.04f * SlotSizeX)), BoardGem_Yoffset, 1f), Quaternion.identity);
				GemScript gemScript = myGem.GetComponent<GemScript>();
				gemScript.BoardPlace = new Vector2(x, 0);
				gemScript.GAMEmanager = this.GAMEmanager;
				gemScript.BOARDmanager = this;
				Board[x, 0] = gemScript;
				myGem.transform.SetParent(parentObj, true);

				HideGem(Board[x, 0]);
			}
		}
		
		// out of blocks
		if(!didJob){
			StartCoroutine(PopGems());
		}else{
			StartCoroutine("SettleBlocks");
		}
		
		ScaleGems();
	}
	
	public void ChangeGems(gemType oldGem, gemType newGem){
		GemScript cachedGemScript;
		GemScript[,] BoardUnits = Board;

		int unitSizeX = BoardUnits.GetLength(0);
		int unitSizeY = BoardUnits.GetLength(1);
		
		for(int x = 0; x < unitSizeX; x++){
			for(int y = 0; y < unitSizeY; y++){
				cachedGemScript = BoardUnits[x, y];
				
				if(cachedGemScript != null && cachedGemScript.Type == oldGem){
					cachedGemScript.Type = newGem;
					cachedGemScript.myRenderer.material = GemMaterials[(int)newGem];
                    
				}
			}	
		}
	}
	
	/// <summary>
	/// Each layout lists 30 types row by row from the top left, so index = y × 6 + x; entry 7 goes
	/// to cell (1, 1). Unknown types use the heart layout, and every cell must hold a gem.
	/// </summary>
	public void SetTutorialBoard(gemType t){
		gemType[] layout;

		switch (t) {
			case gemType.water:
				layout = tut_layout_combo_water;
				break;
			case gemType.earth:
				layout = tut_layout_combo_earth;
				break;
			case gemType.darkness:
				layout = tut_layout_combo_dark;
				break;
			case gemType.fire:
				layout = tut_layout_combo_fire;
				break;
			case gemType.light:
				layout = tut_layout_combo_light;
				break;
			case gemType.heart:
				layout = tut_layout_combo_heart;
				break;
			default:
				layout = tut_layout_combo_heart;
				break;
		}

		int rows = Board.GetLength(0);
		int columns = Board.GetLength(1);
	
		int index = 0;
		
		for(int y = 0; y < columns; y++){
			for(int x = 0; x < rows; x++){
				Board[x, y].Type = layout[index];
				Board[x, y].myRenderer.material = GemMaterials[(int)layout[index]];
				boardMat.color = Color.grey;
				index++;
			}
		}
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes 6, so only types 0 to 5 come up. The new types can
	/// still form a chain.
	/// </summary>
	public void RemoveChain () {
		foreach (GemScript gemScript in hintMove) {
			int gem = Random.Range(0,6);
			gemScript.Type = (gemType)gem;
			gemScript.myRenderer.material = GemMaterials[gem];
		}
	}
	
	public void ShowHint () {
		if (!FindChain()) {
			return;
		}
		
		foreach (GemScript gemScript in hintMove) {
			gemScript.FlashHint();
		}
	}
	
	/// <summary>
	/// Returns whether a run of three or more equal gems exists and leaves it in hintMove. Vertical
	/// runs are tried first. If one exists, the first horizontal run in row order goes into ver and
	/// is merged into hintMove when the two share a gem, giving an L or T; no later horizontal run
	/// is tested. Example: water at (2,1), (2,2), (2,3), (1,2) and (3,2), with no other run, gives
	/// five gems.
	/// </summary>
	public bool FindChain () {
		int xSize = Board.GetLength(0);
		int ySize = Board.GetLength(1);

		List<GemScript> ver = new List<GemScript>();


		bool hasVertical = false;

		for (int xIndex = 0; xIndex < xSize; xIndex++) {
			for (int yIndex = 0; yIndex < ySize - searchChainSize; yIndex++) {
				hintMove.Clear();
				
				if(Board[xIndex, yIndex] != null)
					hintMove.Add(Board[xIndex, yIndex]);
				
				for (int nextYIndex = yIndex + 1; nextYIndex < ySize; nextYIndex++) {
					if(hintMove.Count > 0 && Board[xIndex, nextYIndex] != null && Board[xIndex, nextYIndex].Type == hintMove[0].Type)
						hintMove.Add(Board[xIndex, nextYIndex]);
					else
						break;
				}	

				if (hintMove.Count >= MinimumChainLength) {
					hasVertical = true;
					break;
				}
			}

			if(hasVertical)
				break;
		}


		bool isSame = false;
		bool checkedVert = false;

		for (int yIndex = 0; yIndex < ySize; yIndex++) {
			for (int xIndex = 0; xIndex < xSize - searchChainSize; xIndex++) {

				if(hasVertical){
					ver.Clear();
					
					if(Board[xIndex, yIndex] != null)
						ver.Add(Board[xIndex, yIndex]);
					
					for (int nextXIndex = xIndex + 1; nextXIndex < xSize; nextXIndex++) {
						if(ver.Count > 0 && Board[nextXIndex, yIndex] != null && Board[nextXIndex, yIndex].Type == ver[0].Type)
							ver.Add(Board[nextXIndex, yIndex]);
						else
							break;
					}	

					if (ver.Count >= MinimumChainLength){
						checkedVert = true;
						break;
					}
				}
				else{
					hintMove.Clear();
					
					if(Board[xIndex, yIndex] != null)
					    hintMove.Add(Board[xIndex, yIndex]);
					
					for (int nextXIndex = xIndex + 1; nextXIndex < xSize; nextXIndex++) {
						if(hintMove.Count > 0 && Board[nextXIndex, yIndex] != null && Board[nextXIndex, yIndex].Type == hintMove[0].Type)
						    hintMove.Add(Board[nextXIndex, yIndex]);
						else
							break;
					}	

					if (hintMove.Count >= MinimumChainLength) {
						return true;
					}
				}
			}

			// Returns true even when the runs share nothing; hintMove then keeps just the vertical
			// run.
			if(checkedVert){
				for(int i = 0; i < hintMove.Count; i++){
					for(int x = 0; x < ver.Count;x++){
						if(hintMove[i] == ver[x]){
							isSame = true;
							break;
						}
					}
				}
				
				if(isSame){
					for(int x = 0; x < ver.Count;x++){
						if(!hintMove.Contains(ver[x]))
							hintMove.Add(ver[x]);
					}
				}

				return true;
			}
		}

		if(!hasVertical)
			hintMove.Clear();

		
		return hasVertical;
	}
}

/// <summary>
/// Values 0 to 5 index GemMaterials and GemColors and are the only ones RemoveChain rolls. all is
/// the wildcard in GemScript.ShowType.
/// </summary>
public enum gemType {
	water, earth, darkness, fire, light, heart, all, air
}
