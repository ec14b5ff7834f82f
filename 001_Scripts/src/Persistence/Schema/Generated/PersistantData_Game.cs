/// <summary>
/// Plain record of a player name (empty by default), a total time and a slot flag.
/// </summary>
public class PersistantData_Game : PersistantData_Base
    {
        public string m_PlayerName = "";
        public float m_PlayerTotalTime;
        public bool m_SlotIsOpen;
    }
