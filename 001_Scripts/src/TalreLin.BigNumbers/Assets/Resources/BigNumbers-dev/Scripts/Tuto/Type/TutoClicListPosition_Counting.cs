using TalreLin.BigNumbers.Core.Basket;

/// <summary>
/// Affiche la main a une positition clickable dans la scene
/// </summary>
public class TutoClicListPosition_Counting : TutoClicListPosition
{

    /// <summary>
    /// At least two targets, counted before base drops destroyed ones.
    /// </summary>
    public override bool IsLaunchable()
    {
        // we need two target to tuto this card...
        return (m_TargetToClic.Count >= 2 && base.IsLaunchable());
    }
}
