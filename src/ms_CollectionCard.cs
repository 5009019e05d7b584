/*
 * Start waits until game_currentBattle changes from its value at spawn, then plays a sound, spins,
 * moves and scales the card from its position, and destroys it 1.5 seconds later.
 */
using UnityEngine;
using System.Collections;

public class ms_CollectionCard : MonoBehaviour
{
    public SpinFor spin;
    public MoveTo move;
    public ScaleTo scale;

    public battle_EnemyUnit Monster;

    IEnumerator Start()
    {
        int battleStamp = Monster.BATTLEmanager.game_currentBattle;
        while(Monster.BATTLEmanager.game_currentBattle == battleStamp)
            yield return null;

        GameManager.self.PlayAudio(14);

        move.From = transform.localPosition;

        spin.enabled = true;
        move.enabled = true;
        scale.enabled = true;

        Destroy(gameObject , 1.5f);
    }
}
