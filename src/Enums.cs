/*
 * Declares the enums the game shares: mission kinds, master, monster and team-slot ids, master sex
 * and element type, the master-selection steps, inventory modes, monster race and class, avatar
 * expressions and the game's states, plus an audio clip index constant.
 */
namespace Enums
{
    public enum MissionType
    {
        NONE,
        MAIN,
        SIDE
    }

    public enum MasterID
    {
        /// <summary>
        /// NONE is 0, so a field of this type that was never set reads as NONE.
        /// </summary>
        NONE = 0
    }

    public enum MonsterID
    {
        NONE = 0
    }

    public enum TeamPosition
    {
        POS_1 = 0
    }

    public enum MasterSex
    {
        MALE,
        FEMALE
    }

    public enum MasterType
    {
        FIRE,
        WATER,
        EARTH,
        DARKNESS,
        LIGHT
    }

    public enum SelectMasterScreenType
    {
        SELECT_TYPE,
        SELECT_CHARACTER
    }

    public enum AllSkills
    {
    }

    // Index into CharactersScreen.Attributes
    public enum InventoryAttributes
    {
        INVENTORY_CAPACITY = 6
    }

    // Clip indexes for menScript_mainMenu.PlayAudio
    public static class audio
    {
        public const int Menu = 0;
    }
}

public enum GameState
{
    MainMenu,
    Playing,
    Attacking,
    Failure,
    Success,
    Rewards
}

public enum inventoryMode
{
    None,
    Viewing,
    Selling,
    Editting,
    Fusing,
    Evolving
}

public enum Race
{
    Beast,
    Dragon,
    Human
}

public enum Class
{
    Special,
    Powerful,
    Elite,
    Epic,
    Legendary,
    Godlike
}

public enum avatar_state
{
    blinking,
    smiling,
    shouting,
    winking
}
