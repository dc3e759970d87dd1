using Call911.General;

/// <summary>
/// Which add-on content the game uses: an add-on that is bought and switched on.
/// </summary>
public class GameContent : Singleton<GameContent>
{
    public bool hasDLCELM()
    {
        return InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.everyLifeMattersDLC.id) && PreferencesEdit.instance.isEveryLifeMattersDLC;
    }

    public bool hasDLCSaR()
    {
        return InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.searchAndRescueDLC.id) && PreferencesEdit.instance.isSearchAndRescueDLC;
    }
}
