namespace TalreLin.BigNumbers.Core.House
{
    // Ordered: the houses and the progression compare these states with < and >
    public enum HouseControllerState
    {
        Teasing,
        WaitForBuyingHouse,
        NotInCart,
        BuildingHouse,
        WaitForOpeningHouse,
        Chill,
        WaitForBuyingGift,
        BuildingGift,
        WaitForOpeningGift,
        OpeningGift
    }

    public enum HouseState
    {
        Teasing,
        WaitingForBuilding,
        Building,
        WaitingForOpening,
        Opening,
        Closed,
        Open
    }

    // Each state but None is the name of a child under the generator's "States"
    public enum HouseGeneratorState
    {
        None,
        Teasing,
        WaitingForBuilding,
        Building,
        WaitingForOpening
    }

    public enum HouseMoleState
    {
        Closed,
        Open,
        OpenPresent
    }

    public enum HouseNoomState
    {
        Idle,
        Happy,
        Loop,
        Static
    }

    public enum HouseElementState
    {
        Closed,
        Open,
        OpenMole,
        OpenNoom,
        OpenNoomMole
    }

    public enum KnockTextState
    {
        None,
        Appear,
        Fading,
        Success
    }
}
