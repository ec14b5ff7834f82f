namespace TellaRel
{
    //Complete method is inherited by all ScreenController classes, this is just a generic grouping class, createed
    // so we don't have to have use multiple overloaded Complete methods
    public class ScreenCompletionDefault
    {
    }
}
