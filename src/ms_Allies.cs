/*
 * Fills five ally buttons with random masters of the current master's level whose icon number does
 * not exceed its own, and starts the mission when one is chosen.
 */
using UnityEngine;

public class ms_Allies : MonoBehaviour
{
    public static User CurrentAlly;
    public uiScript_Button_Ally[] PotentialAllies;

    bool _isUsersLoaded = false;

    public void SetAlly(uiScript_Button_Ally ally)
    {
        CurrentAlly = ally.user;
        // The ally is stored before StartMission runs, which can still refuse for lack of stamina.
        menScript_mainMenu.self.StartMission();
    }

    void OnEnable()
    {
        for (int i = 0; i < PotentialAllies.Length; i++)
            PotentialAllies[i].gameObject.SetActive(false);
        CurrentAlly = null;
        OnRandomUsersLoaded();
    }

    void OnRandomUsersLoaded()
    {
        if (!_isUsersLoaded)
        {
            _isUsersLoaded = true;
            int minGemLevel = GlobalVals.Level - 2;
            if (minGemLevel < 1)
                minGemLevel = 1;

            int numberMaster = GetLevelIcon(MastersManager.Instance.currentMaster.gameIconName);

            for (int i = 0; i < 5; i++)
            {
                var potentialMasters = MastersManager.Instance.MastersDataBase.FindAll(x =>
                    x.level == MastersManager.Instance.currentMaster.level
                    && (numberMaster >= GetLevelIcon(x.gameIconName)));
                // Integer Random.Range excludes the upper bound, so the index stays in range;
                // picks may repeat across the five buttons.
                PotentialAllies[i].init(potentialMasters[Random.Range(0, potentialMasters.Count)]);
            }
        }
        _isUsersLoaded = false;
    }

    private static int GetLevelIcon(string nameIcon)
    {
        // Reads the icon name's trailing one or two digits: icon12 gives 12 and icon7 gives 7, so
        // names must end in a digit.
        char number = nameIcon[nameIcon.Length - 2];
        int level = 1;
        if (char.IsNumber(number))
            level = System.Convert.ToInt32(nameIcon.Substring(nameIcon.Length - 2, 2));
        else
            level = System.Convert.ToInt32(nameIcon.Substring(nameIcon.Length - 1, 1));
        return level;
    }
}
