/*
 * Builds Prism NavigationParameters either from alternating key/value arguments or from a
 * dictionary, and attaches a completion callback under a fixed key. ToExpectedType currently
 * passes values through unchanged.
 */
namespace BraraRen.Mobile.Core.Extensions;

public static class NavParameters
{
    public static NavigationParameters Create(params object[] args)
    {
        var p = new NavigationParameters();
            
        // Arguments are paired by index / 2, so ("id", 5, "mode", "edit") gives the pairs id→5 and
        // mode→"edit". With an odd count, the last group has one element and ElementAt(1) throws.
        var listsByGroup = args
            .Select((a, i) => new { Arg = a, Grp = i / 2 })
            .GroupBy(x => x.Grp, x => x.Arg);

        foreach (var list in listsByGroup)
        {
#pragma warning disable Ex0099
            // The key is taken from ToString of the first element, so a null key argument throws.
            p.Add(list.ElementAt(0).ToString(), list.ElementAt(1));
#pragma warning restore Ex0099
        }
#pragma warning restore Ex0011

        return p;
    }
        
    public static NavigationParameters? ToNavigationParameters(this Dictionary<string, object?>? args)
    {
        NavigationParameters? p = new();

        // A null dictionary yields empty parameters rather than null.
        if (args is null)
        {
            return p;
        }
            
        foreach(var kvp in args)
        {
#pragma warning disable Ex0099
            p.Add(kvp.Key, ToExpectedType(kvp.Key, kvp.Value));
#pragma warning restore Ex0099
        }
#pragma warning restore Ex0011

        return p;
    }
        
    public static INavigationParameters AddCompletionAction(this INavigationParameters navigationParameters, Func<Task> completionAction)
    {
        // Stored under "OnCompletedAction"; the code that reads it must use the same key.
        navigationParameters.Add("OnCompletedAction", completionAction);
        return navigationParameters;
    }        

    public static object? ToExpectedType(string key, object? value) => value; 
}
