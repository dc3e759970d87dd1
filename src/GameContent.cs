using System.Collections.Generic;
using System.Linq;
using Call911.General;

/// <summary>
/// Which add-on content the game uses: an add-on that is bought and switched on.
/// </summary>
public class GameContent : Singleton<GameContent>
{
    /// <summary>
    /// The ids of the calls that ring only once in a city.
    /// </summary>
    public List<string> getAllGenerableOnceConversations()
    {
        return Call911.Report.ConversationType.database().Values.Where(type => type.once).Select(type => type.id).ToList();
    }

    public bool hasDLCELM()
    {
        return InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.everyLifeMattersDLC.id) && PreferencesEdit.instance.isEveryLifeMattersDLC;
    }

    public bool hasDLCSaR()
    {
        return InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.searchAndRescueDLC.id) && PreferencesEdit.instance.isSearchAndRescueDLC;
    }
}
